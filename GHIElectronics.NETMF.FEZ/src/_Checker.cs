/*
 * On first use of _Checker, its static constructor throws InvalidOperationException unless
 * GetSystemType returns Mini.
 */
using System;

namespace GHIElectronics.NETMF.FEZ {
    internal static class _Checker {
        static _Checker() {

            if (FEZ_System.GetSystemType() != FEZ_Type.Mini)
                throw new InvalidOperationException("FEZ Panda II not detected!");

        }
    }
}
