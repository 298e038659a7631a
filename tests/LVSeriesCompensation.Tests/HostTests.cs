/*
 * Runs the host LVDacEms.exe under mono as a child process, with a temporary file of the fixture's
 * inputs, and drives it through its standard input as a user at the console would. Output lines
 * are added to one builder as they arrive; the test waits for "Loaded", sends "table" then
 * "close", and checks the first heading, the order of the saving and closing messages and the end
 * message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace LVSeriesCompensation.Tests
{
    /// <summary>The start and close as the user runs them: the host stand-in launching the instrument.</summary>
    public class HostTests
    {
        [Fact]
        public void HostLaunch_LoadsGivesTheTableAndClosesWithSavedState()
        {
            string folder = Path.GetDirectoryName(new Uri(typeof(HostTests).Assembly.CodeBase).LocalPath);
            string inputs = Path.GetTempFileName();
            File.WriteAllText(inputs, InstrumentFixture.Inputs);
            ProcessStartInfo start = new ProcessStartInfo("mono", "LVDacEms.exe " + inputs)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            StringBuilder output = new StringBuilder();
            using (Process host = Process.Start(start))
            {
                host.OutputDataReceived += (sender, e) => { lock (output) output.AppendLine(e.Data); };
                host.BeginOutputReadLine();
                // Polls every 100 ms, at most 600 times, so the host has about 60 seconds to print
                // Loaded before the assert fails and shows the output so far.
                for (int wait = 0; wait < 600 && !output.ToString().Contains("Loaded"); wait++)
                {
                    System.Threading.Thread.Sleep(100);
                }
                Assert.True(output.ToString().Contains("Loaded"), output.ToString());
                host.StandardInput.WriteLine("table");
                host.StandardInput.WriteLine("close");
                Assert.True(host.WaitForExit(60000));
            }
            File.Delete(inputs);
            string text = output.ToString();
            Assert.Contains("M1 Line 1 P", text);
            int saving = text.IndexOf("SavingState");
            // The second search starts at "SavingState", so this passes only when "Closing" is
            // printed after it.
            Assert.True(saving >= 0 && text.IndexOf("Closing", saving) > saving, text);
            Assert.Contains("Instrument ended", text);
        }
    }
}
