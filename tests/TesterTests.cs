using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Stubs;
using Xunit;

/// <summary>The battery voltage tester (001).</summary>
public class TesterTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "tester-" + Guid.NewGuid());
    readonly string tester = new Uri(typeof(AccuTest).Assembly.CodeBase).LocalPath;

    public TesterTests() => Directory.CreateDirectory(folder);

    public void Dispose() => Directory.Delete(folder, true);

    [Fact]
    public void WholeRunWritesFilesForActiveChannels()
    {
        string card = Path.Combine(folder, "SD");
        Directory.CreateDirectory(card);
        // faketime runs the clock a thousand times faster, so the timed readings of a whole test
        // finish in real minutes.
        using (Output run = Output.Start(folder, "faketime", "-f '+0 x1000' mono \"" + tester + "\""))
        {
            run.WaitFor("Press the button to initiate a test...", 30);
            // The card is removed before the first press, so that press must end in a mount
            // failure.
            Directory.Delete(card);
            run.Press();
            run.WaitFor("SD card mounting failed", 30);
            Directory.CreateDirectory(card);
            run.Press();
            run.Press();
            run.WaitFor("SD card mounting successfully", 30);
            run.WaitFor("program terminated! Restarting after you press the button...", 300);
        }
        // The first 17 characters are the date and time, so the files sort by channel and then by
        // kind, loaded before unLoaded.
        string[] files = Directory.GetFiles(card).Select(Path.GetFileName).OrderBy(name => name.Substring(17)).ToArray();
        Assert.Equal(4, files.Length);
        foreach (string name in files)
            Assert.Matches(@"^\d{4}\.\d\d\.\d\d \d\d\.\d\d #[13] - (loaded|unLoaded)\.csv$", name);
        (string channel, string kind, int lines, int reading)[] expected =
            { ("#1", "loaded", 480, 1300), ("#1", "unLoaded", 32, 1400), ("#3", "loaded", 480, 1200), ("#3", "unLoaded", 32, 1500) };
        // Only channels 1 and 3 have a nonzero voltage in BATTERIES, so only they get files. Each
        // line holds an index and the reading in millivolts: 480 lines for loaded and 32 for
        // unloaded.
        for (int i = 0; i < 4; i++)
        {
            Assert.EndsWith(expected[i].channel + " - " + expected[i].kind + ".csv", files[i]);
            string[] lines = File.ReadAllLines(Path.Combine(card, files[i]));
            Assert.Equal(Enumerable.Range(0, expected[i].lines).Select(j => j + ";" + expected[i].reading), lines);
        }
    }

    [Fact]
    public void StartWithoutCardIsASeriousError()
    {
        using (Output run = Output.Start(folder, "mono", "\"" + tester + "\""))
            run.WaitFor("serious error! Program has to be reset....", 30);
    }

    [Fact]
    public void AccuTestLatchesLoadAndSelectorBits()
    {
        var accu = new AccuTest();
        accu.closeAllChannels();
        accu.openAccuChannel(0);
        accu.openAccuChannel(2);
        Assert.Equal(0x05, Board.Expander);
        byte[] selectors = { 0x00, 0x40, 0x20, 0x60, 0x00 };
        for (int channel = 0; channel < 5; channel++)
        {
            accu.selectMonitoredChannel(channel);
            Assert.Equal(0x05 | selectors[channel], Board.Expander);
        }
        accu.selectMonitoredChannel(3);
        for (int channel = 0; channel < 4; channel++)
        {
            accu.openAccuChannel(channel);
            // Openings add up, so the load bits become 0x01, 0x03, 0x07 and then 0x0F.
            Assert.Equal(0x60 | 0x05 | (2 << channel) - 1, Board.Expander);
        }
        for (int channel = 0; channel < 4; channel++)
        {
            accu.closeAccuChannel(channel);
            // Each close clears one more bit from the low end, giving 0x0E, 0x0C, 0x08 and then
            // 0x00, while the selector 0x60 stays.
            Assert.Equal(0x60 | 0x0F & (0x0F << channel + 1), Board.Expander);
        }
        // The expander is overwritten with 0xFF, yet an out-of-range channel leaves 0x60. AccuTest
        // therefore writes its own copy of the byte and changes no load bit for such a channel.
        Board.Expander = 0xFF;
        accu.openAccuChannel(4);
        Assert.Equal(0x60, Board.Expander);
        Board.Expander = 0xFF;
        accu.closeAccuChannel(-1);
        Assert.Equal(0x60, Board.Expander);
    }

    [Fact]
    public void TDPadsOneDigitOnly()
    {
        Assert.Equal("07", global::Program.TD(7));
        Assert.Equal("12", global::Program.TD(12));
    }

    [Fact]
    public void TestSubPrintsReadingsWithMaxAndMin()
    {
        Environment.SetEnvironmentVariable("BATTERIES", "1400/1300,0/0,1500/1200");
        try
        {
            // testSub loops, so it runs on a background thread and only its first line is checked:
            // the four channel readings, then their largest and smallest.
            using (Output output = Output.Run(global::Program.testSub))
                Assert.Equal("1400,0,1500,0 max=1500 min=0", output.Next(10000));
        }
        finally
        {
            Environment.SetEnvironmentVariable("BATTERIES", null);
        }
    }
}
