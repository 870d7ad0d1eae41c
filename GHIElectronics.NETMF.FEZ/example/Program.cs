using System;
using System.Runtime.CompilerServices;
using Microsoft.SPOT;
using GHIElectronics.NETMF.FEZ;

public class Program
{
    public static void Main()
    {
        // On the board the runtime runs every class constructor of a deployed assembly before Main.
        foreach (Type type in typeof(FEZ_System).Assembly.GetTypes())
            RuntimeHelpers.RunClassConstructor(type.TypeHandle);

        Debug.Print("Board type: " + FEZ_System.GetSystemType());
        Debug.Print("FEZ_Pin.Digital.Di0 is pin " + (int)FEZ_Pin.Digital.Di0);
    }
}
