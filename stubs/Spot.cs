// Stand-in for the board's runtime and SDK (Microsoft.SPOT): only the members the project calls, working on the
// stand-in board in Board.cs.
using System;
using System.Collections.Generic;
using System.Resources;
using Stubs;

namespace Microsoft.SPOT
{
    public static class Debug
    {
        /// <summary>
        /// Real Debug.Print sends text to the debugger's output; this stub writes it to standard
        /// output, which is where the tests read it.
        /// </summary>
        public static void Print(string text)
        {
            Console.WriteLine(text);
        }
    }

    public static class ResourceUtility
    {
        public static object GetObject(ResourceManager rm, Enum id)
        {
            return rm.GetObject(id.ToString());
        }
    }
}

namespace Microsoft.SPOT.Hardware
{
    public static class Cpu
    {
        public enum Pin { }
    }

    public class Port
    {
        public enum ResistorMode { Disabled, PullDown }
    }

    public class InputPort : Port, IDisposable
    {
        readonly Cpu.Pin pin;

        /// <summary>
        /// The glitch filter and resistor mode are ignored here, unlike a real port, which
        /// configures the pin with them.
        /// </summary>
        public InputPort(Cpu.Pin portId, bool glitchFilter, ResistorMode resistor)
        {
            pin = portId;
        }

        public bool Read()
        {
            return Board.ReadPin((int)pin);
        }

        public void Dispose() { }
    }

    public class OutputPort : Port
    {
        public OutputPort(Cpu.Pin portId, bool initialState)
        {
            Board.SetLevel((int)portId, initialState);
        }
    }

    public class I2CDevice : IDisposable
    {
        public class Configuration
        {
            public readonly ushort Address;
            public readonly int ClockRateKhz;

            public Configuration(ushort address, int clockRateKhz)
            {
                Address = address;
                ClockRateKhz = clockRateKhz;
            }
        }

        public class I2CTransaction
        {
            public byte[] Buffer;
        }

        readonly Configuration config;

        public I2CDevice(Configuration config)
        {
            this.config = config;
        }

        public static I2CTransaction CreateWriteTransaction(byte[] buffer)
        {
            return new I2CTransaction { Buffer = buffer };
        }

        /// <summary>Carries out the writes on the bus and returns the bytes transferred, 0 when nothing answers.</summary>
        public int Execute(I2CTransaction[] transactions, int timeout)
        {
            if (config.Address != Board.EXPANDER_ADDRESS) return 0;
            int count = 0;
            foreach (I2CTransaction transaction in transactions)
            {
                foreach (byte b in transaction.Buffer) Board.Expander = b;
                count += transaction.Buffer.Length;
            }
            return count;
        }

        public void Dispose() { }
    }

    public static class Utility
    {
        public static void SetLocalTime(DateTime time)
        {
            // The stand-in's clock is the host's, so there is nothing to set.
        }
    }

    public static class SystemInfo
    {
        public static class SystemID
        {
            /// <summary>The board's model number, from FEZ_MODEL; 1 when it is unset.</summary>
            public static byte Model
            {
                // The real model number comes from the board itself; this stub reads the FEZ_MODEL
                // environment variable instead.
                get { return byte.Parse(Environment.GetEnvironmentVariable("FEZ_MODEL") ?? "1"); }
            }
        }
    }
}

namespace Microsoft.SPOT.IO
{
    public class VolumeInfo
    {
        internal static readonly List<VolumeInfo> Mounted = new List<VolumeInfo>();

        public bool IsFormatted { get; internal set; }
        public string RootDirectory { get; internal set; }

        public static VolumeInfo[] GetVolumes()
        {
            lock (Mounted) return Mounted.ToArray();
        }
    }
}
