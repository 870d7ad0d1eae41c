/*
 * Lists the board kinds GetSystemType can return, with Unknown as 0.
 */
namespace GHIElectronics.NETMF.FEZ {
    public enum FEZ_Type : byte {
        Unknown = 0,
        Mini = 1,
        Domino = 2,
        Cobra = 3,
        Rhino = 4
    }
}
