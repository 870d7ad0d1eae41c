// Stand-in for the board maker's SDK (GHIElectronics.NETMF): only the members the project calls, working on the
// stand-in board in Board.cs. The SD card is a folder named SD in the working directory.
using System;
using System.IO;
using Microsoft.SPOT.IO;
using Stubs;

namespace GHIElectronics.NETMF.Hardware
{
    public class PWM
    {
        public enum Pin { PWM3 = 3, PWM5 = 5 }

        public int Frequency;
        public byte DutyCycle;

        public PWM(Pin pin) { }

        public void Set(int frequency, byte dutyCycle)
        {
            Frequency = frequency;
            DutyCycle = dutyCycle;
        }
    }

    public class AnalogIn
    {
        public enum Pin { Ain2 = 2 }

        int min = 0;
        int max = 1023;

        public AnalogIn(Pin pin) { }

        public void SetLinearScale(int minValue, int maxValue)
        {
            min = minValue;
            max = maxValue;
        }

        /// <summary>A 10-bit reading of the pin's voltage (0..1023 for 0..3.3 V), scaled onto the linear scale.</summary>
        public int Read()
        {
            int raw = (int)Math.Round(Board.Ain2Millivolts() * 1023.0 / 3300);
            raw = Math.Max(0, Math.Min(1023, raw));
            return min + raw * (max - min) / 1023;
        }
    }

    public static class RealTimeClock
    {
        public static DateTime GetTime()
        {
            return DateTime.Now;
        }
    }
}

namespace GHIElectronics.NETMF.IO
{
    public class PersistentStorage
    {
        readonly string folder;
        VolumeInfo volume;

        public PersistentStorage(string deviceId)
        {
            folder = Path.GetFullPath(deviceId);
            if (!Directory.Exists(folder)) throw new IOException("no SD card");
        }

        public static bool DetectSDCard()
        {
            return Directory.Exists("SD");
        }

        public void MountFileSystem()
        {
            if (!Directory.Exists(folder)) throw new IOException("the SD card is gone");
            UnmountFileSystem();
            volume = new VolumeInfo { IsFormatted = true, RootDirectory = folder };
            lock (VolumeInfo.Mounted) VolumeInfo.Mounted.Insert(0, volume);
        }

        public void UnmountFileSystem()
        {
            lock (VolumeInfo.Mounted) VolumeInfo.Mounted.Remove(volume);
        }
    }
}
