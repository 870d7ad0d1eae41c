/*
 * Gives board-level pin labels the numbers used to address them, one enum per pin role. The value
 * of a label depends on its enum, so AnalogIn.An3 is 3, Digital.An3 is 22 and AnalogOut.An3 is 0.
 * Convert between enums by name, not by casting values. Every enum is byte-backed, so values must
 * stay within 0 to 255.
 */
namespace GHIElectronics.NETMF.FEZ {
    public static class FEZ_Pin {
		public enum AnalogIn : byte {
            An0 = 0,
            An1 = 1,
            An2 = 2,
            An3 = 3,
            An4 = 4,
            An5 = 5,
        }

        /// <summary>
        /// The only analog output label, An3, is numbered 0 here, not 3 as in AnalogIn.
        /// </summary>
        public enum AnalogOut : byte {
            An3 = 0,
        }

        /// <summary>
        /// These values are cast straight to Cpu.Pin. For example, GetSystemType reads Di49 as pin
        /// 63 to probe the board.
        /// </summary>
        public enum Digital : byte {
            Di0 = 20,
            Di1 = 18,
            Di2 = 33,
            Di3 = 31,
            Di4 = 19,
            Di5 = 2,
            Di6 = 7,
            Di7 = 15,
            Di8 = 23,
            Di9 = 25,
            Di10 = 35,
            Di11 = 41,
            Di12 = 40,
            Di13 = 42,
            An0 = 28,
            An1 = 26,
            An2 = 24,
            An3 = 22,
            An4 = 29,
            An5 = 32,
            Di20 = 52,
            Di21 = 51,
            Di22 = 54,
            Di23 = 53,
            Di24 = 56,
            Di25 = 55,
            Di26 = 58,
            Di27 = 57,
            Di28 = 60,
            Di29 = 59,
            Di30 = 16,
            Di31 = 17,
            Di32 = 14,
            Di33 = 13,
            Di34 = 12,
            Di35 = 10,
            Di36 = 8,
            Di37 = 3,
            Di38 = 6,
            Di39 = 5,
            Di40 = 38,
            Di41 = 1,
            Di42 = 39,
            Di43 = 11,
            Di44 = 67,
            Di45 = 66,
            Di46 = 21,
            Di47 = 65,
            Di48 = 64,
            Di49 = 63,
            Di50 = 62,
            Di51 = 61,
            Di52 = 68,
            MOD = 4,
            LED = 69,
            LDR = 0,
            SD_Detect = 43,
        }

        /// <summary>
        /// Lists only the Digital labels that can take interrupts, and each keeps the same number
        /// it has in Digital.
        /// </summary>
        public enum Interrupt : byte {
            Di0 = 20,
            Di1 = 18,
            Di2 = 33,
            Di3 = 31,
            Di4 = 19,
            Di5 = 2,
            Di6 = 7,
            Di7 = 15,
            Di11 = 41,
            Di12 = 40,
            Di13 = 42,
            An0 = 28,
            An1 = 26,
            An2 = 24,
            An3 = 22,
            Di30 = 16,
            Di32 = 14,
            Di34 = 12,
            Di35 = 10,
            Di36 = 8,
            Di37 = 3,
            Di38 = 6,
            Di39 = 5,
            Di40 = 38,
            Di41 = 1,
            Di42 = 39,
            Di43 = 11,
            MOD = 4,
            LDR = 0,
            SD_Detect = 43,
        }

        /// <summary>
        /// These numbers do not follow Digital: Di5 is 5 here but 2 in Digital.
        /// </summary>
        public enum PWM : byte {
            Di5 = 5,
            Di6 = 6,
            Di8 = 3,
            Di9 = 2,
            Di10 = 1,
            MOD = 4,
        }
	}
}
