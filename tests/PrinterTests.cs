/*
 * Runs the second program's Main on a background thread and expects the same line at once, then
 * again within 1.4 seconds.
 */
using Xunit;

/// <summary>The second program (003).</summary>
public class PrinterTests
{
    [Fact]
    public void MainPrintsTwiceASecond()
    {
        using (Output output = Output.Run(MFConsoleApplication1.Program.Main))
        {
            Assert.Equal("klootzakkerij!", output.Next(100));
            Assert.Equal("klootzakkerij!", output.Next(1400));
        }
    }
}
