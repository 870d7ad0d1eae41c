// Stand-in for the board, not its SDK: the state of the battery tester that the SDK stand-ins read and write.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Stubs
{
    public static class Board
    {
        /// <summary>The tester's button; each line on standard input is one press and release of it.</summary>
        public const int BUTTON_PIN = 20;

        /// <summary>The port expander answers at this I2C address and latches the last byte written.</summary>
        public const int EXPANDER_ADDRESS = 0x20;

        public static byte Expander;

        /// <summary>Pin levels; a pin reads low unless something sets it.</summary>
        public static readonly Dictionary<int, bool> Levels = new Dictionary<int, bool>();

        static int pressesWaiting;
        static bool pressed;
        static Thread reader;

        public static bool ReadPin(int pin)
        {
            if (pin != BUTTON_PIN)
            {
                lock (Levels) return Levels.TryGetValue(pin, out bool level) && level;
            }
            Thread.Sleep(1);
            lock (Levels)
            {
                if (reader == null)
                {
                    reader = new Thread(() => { while (Console.ReadLine() != null) Interlocked.Increment(ref pressesWaiting); });
                    reader.IsBackground = true;
                    reader.Start();
                }
                if (pressed) return pressed = false;
                if (pressesWaiting == 0) return false;
                Interlocked.Decrement(ref pressesWaiting);
                return pressed = true;
            }
        }

        public static void SetLevel(int pin, bool level)
        {
            lock (Levels) Levels[pin] = level;
        }

        /// <summary>
        /// The voltage in millivolts at the analog input Ain2. The expander's bits 0x40 and 0x20 pick the
        /// battery (0x00 channel 1, 0x40 channel 2, 0x20 channel 3, 0x60 channel 4), and bits 0x01 to 0x08
        /// switch the load on channels 1 to 4. BATTERIES gives each channel as "unloaded/loaded", channel 1 first.
        /// </summary>
        public static int Ain2Millivolts()
        {
            int word = Expander;
            int channel = ((word & 0x40) != 0 ? 1 : 0) + ((word & 0x20) != 0 ? 2 : 0);
            string[] batteries = (Environment.GetEnvironmentVariable("BATTERIES") ?? "").Split(',');
            if (channel >= batteries.Length || batteries[channel].Trim() == "") return 0;
            string[] volts = batteries[channel].Split('/');
            bool loaded = (word & (1 << channel)) != 0;
            return int.Parse(volts[loaded ? 1 : 0].Trim());
        }
    }
}
