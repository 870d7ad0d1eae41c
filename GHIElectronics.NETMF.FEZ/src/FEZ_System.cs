/*
 * Identifies the board from SystemInfo.SystemID.Model, and for model 2 reads a pin to tell two
 * boards apart.
 */
using Microsoft.SPOT.Hardware;

namespace GHIElectronics.NETMF.FEZ {
    public static class FEZ_System {
        public static FEZ_Type GetSystemType() {
            switch (SystemInfo.SystemID.Model) {
                case 1:
                    return FEZ_Type.Mini;
                case 2:
                    // Di49 is read with no pull resistor. Low gives Rhino. High, or any exception
                    // while opening or reading it, gives Domino.
                    try {
                        using (var port = new InputPort((Cpu.Pin)FEZ_Pin.Digital.Di49, false, Port.ResistorMode.Disabled)) {
                            if (port.Read() == false)
                                return FEZ_Type.Rhino;
                        }
                    } catch {
                    }
                    return FEZ_Type.Domino;
                case 5:
                    return FEZ_Type.Cobra;
            }

            // Models other than 1, 2 and 5 give Unknown.
            return FEZ_Type.Unknown;
        }
    }
}
