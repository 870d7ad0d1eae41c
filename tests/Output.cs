/*
 * Gathers a program's printed lines into a blocking queue, either by replacing Console.Out in this
 * process while the program loops on a background thread, or by reading the standard output and
 * error of a child process. Tests take lines with Next or skip ahead with WaitFor, press the
 * tester's button through standard input, and dispose the object to stop the program.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Collects the lines a program prints, from a process or from Console.Out in this one.</summary>
class Output : TextWriter
{
    readonly BlockingCollection<string> lines = new BlockingCollection<string>();
    TextWriter console;
    Thread thread;
    Process process;

    public override Encoding Encoding => Encoding.UTF8;

    public override void WriteLine(string value) => lines.Add(value);

    /// <summary>Runs a program's endless loop on a background thread, with Console.Out read here.</summary>
    public static Output Run(ThreadStart loop)
    {
        var output = new Output { console = Console.Out, thread = new Thread(loop) { IsBackground = true } };
        // Console.Out must point here before the thread starts, or the first lines would reach the
        // real console.
        Console.SetOut(output);
        output.thread.Start();
        return output;
    }

    /// <summary>Starts a program in its own process, its standard output read here.</summary>
    public static Output Start(string folder, string program, string arguments)
    {
        var info = new ProcessStartInfo(program, arguments)
        {
            WorkingDirectory = folder, UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
        };
        info.EnvironmentVariables["MONO_IOMAP"] = "all";
        info.EnvironmentVariables["FAKETIME_DONT_FAKE_MONOTONIC"] = "0";
        // Channel 1 reads 1400 mV unloaded and 1300 loaded, channel 2 reads 0, and channel 3 reads
        // 1500 and 1200; channel 4 is absent and reads 0.
        info.EnvironmentVariables["BATTERIES"] = "1400/1300,0/0,1500/1200";
        var output = new Output { process = new Process { StartInfo = info } };
        output.process.OutputDataReceived += (sender, e) => { if (e.Data != null) output.lines.Add(e.Data); };
        output.process.Start();
        output.process.BeginOutputReadLine();
        // Standard error lines are queued with an ERR prefix, which sets them apart from printed
        // lines.
        output.process.ErrorDataReceived += (sender, e) => { if (e.Data != null) output.lines.Add("ERR " + e.Data); };
        output.process.BeginErrorReadLine();
        return output;
    }

    public string Next(int milliseconds)
    {
        Assert.True(lines.TryTake(out string line, milliseconds), "nothing printed in time");
        return line;
    }

    public void WaitFor(string text, int seconds)
    {
        DateTime end = DateTime.UtcNow.AddSeconds(seconds);
        while (!Next((int)Math.Max(1, (end - DateTime.UtcNow).TotalMilliseconds)).Contains(text)) ;
    }

    /// <summary>A line on standard input is a press of the tester's button.</summary>
    public void Press()
    {
        Thread.Sleep(300);
        process.StandardInput.WriteLine();
    }

    protected override void Dispose(bool disposing)
    {
        if (thread != null)
        {
            thread.Abort();
            Console.SetOut(console);
        }
        if (process != null && !process.HasExited)
        {
            // The program can run as a child of the started process, as it does under faketime, so
            // the children listed in Linux's /proc are killed first; a child that has already
            // exited raises ArgumentException.
            string children = File.ReadAllText($"/proc/{process.Id}/task/{process.Id}/children");
            foreach (string child in children.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                try { Process.GetProcessById(int.Parse(child)).Kill(); } catch (ArgumentException) { }
            try { process.Kill(); } catch (InvalidOperationException) { }
        }
        base.Dispose(disposing);
    }
}
