using System;
using System.Runtime.CompilerServices;
using GHIElectronics.NETMF.FEZ;
using Stubs;
using Xunit;

/// <summary>The board library (002).</summary>
public class LibraryTests : IDisposable
{
    /// <summary>
    /// Restores model 1 and a low Di49, because the environment variable and the pin levels are
    /// shared by the whole process and outlive each test.
    /// </summary>
    public void Dispose()
    {
        Environment.SetEnvironmentVariable("FEZ_MODEL", null);
        Board.SetLevel((int)FEZ_Pin.Digital.Di49, false);
    }

    [Fact]
    public void SystemTypeFollowsModelAndDi49()
    {
        (string model, bool di49, FEZ_Type type)[] boards =
        {
            ("1", false, FEZ_Type.Mini), ("2", false, FEZ_Type.Rhino), ("2", true, FEZ_Type.Domino),
            ("5", false, FEZ_Type.Cobra), ("9", false, FEZ_Type.Unknown),
        };
        foreach (var board in boards)
        {
            Environment.SetEnvironmentVariable("FEZ_MODEL", board.model);
            Board.SetLevel((int)FEZ_Pin.Digital.Di49, board.di49);
            Assert.Equal(board.type, FEZ_System.GetSystemType());
        }
    }

    [Fact]
    public void CheckerRefusesBoardOtherThanMini()
    {
        Environment.SetEnvironmentVariable("FEZ_MODEL", "5");
        Type checker = typeof(FEZ_System).Assembly.GetType("GHIElectronics.NETMF.FEZ._Checker");
        // The class constructor's exception arrives wrapped, so its message is read from
        // InnerException.
        var refused = Assert.Throws<TypeInitializationException>(() => RuntimeHelpers.RunClassConstructor(checker.TypeHandle));
        Assert.Equal("FEZ Panda II not detected!", refused.InnerException.Message);
    }
}
