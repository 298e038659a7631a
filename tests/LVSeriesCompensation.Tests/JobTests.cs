/*
 * Drives the instrument that InstrumentFixture started through its menus, its meters' context
 * menus, its dialogs and the host's window proxy, and checks the meters, the settings, the DAI
 * controller and the status bar. All tests share one instrument: a test that rewrites the inputs
 * file relies on Dispose to write the fixture's Inputs back, and a test that changes a setting
 * puts it back itself. Control access goes through Ui on the instrument's thread, menu clicks go
 * through Click so that a modal dialog they open does not block the test, and Refresh waits until
 * a new acquisition object has reached the graphic panel.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using RaltaLia;
using RaltaLia.Acq;
using RaltaLia.AcqInterfaces;
using RaltaLia.Instruments.LVSeriesCompensation;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms;
using Xunit;
using static LVSeriesCompensation.Tests.InstrumentFixture;

namespace LVSeriesCompensation.Tests
{
    /// <summary>The jobs of the instrument, each through the instrument's own code as Main joins it.</summary>
    [Collection("instrument")]
    public class JobTests : IDisposable
    {
        private readonly InstrumentFixture fixture;

        public JobTests(InstrumentFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// xUnit makes a new JobTests for each test and disposes it afterwards, so every test ends
        /// with the fixture's Inputs back in the file, whatever line it replaced.
        /// </summary>
        public void Dispose()
        {
            File.WriteAllText(fixture.InputsPath, Inputs);
        }

        /// <summary>
        /// The meters form a grid of four columns and three rows; the tests pair M(column, row)
        /// with Settings.MetersCollection[row * 4 + column], for example M(1, 1) with index 5 and
        /// M(3, 2), named M12, with index 11.
        /// </summary>
        private static Meter M(int column, int row)
        {
            return Window.GraphicPanel.Meter(new Point(column, row));
        }

        /// <summary>
        /// Bounds are inclusive: with the default 0.05, an expected 207.85 accepts 207.80 to
        /// 207.90.
        /// </summary>
        private static void Near(double expected, double actual, double tolerance = 0.05)
        {
            Assert.InRange(actual, expected - tolerance, expected + tolerance);
        }

        /// <summary>
        /// If from is not in Inputs, Replace leaves the text whole and the file gets the plain
        /// inputs.
        /// </summary>
        private void SetInputs(string from, string to)
        {
            File.WriteAllText(fixture.InputsPath, Inputs.Replace(from, to));
        }

        [Fact]
        public void Start_ShowsTheTwelveDescribedMetersAndTellsTheHost()
        {
            Assert.True(fixture.LoadedCount >= 1);
            Ui(() =>
            {
                Assert.Equal("Series Compensation", Window.Text);
                Assert.Equal(4, Window.Menu.MenuItems.Count);
                Assert.Equal("M1", M(0, 0).MeterName);
                Assert.Equal("Line 1 P", M(0, 0).Description);
                Assert.Equal("Phase", M(3, 1).Description);
                Assert.Equal("M12", M(3, 2).MeterName);
                Assert.Equal("Receiver E", M(3, 2).Description);
            });
            // StartStatus was read once, when the window opened, with the status items joined by
            // "|".
            Assert.Equal("S/N: 9063-0001|Unconnected|Sampling Window Whole Cycle|Fundamental Frequency 60.00", fixture.StartStatus);
        }

        /// <summary>
        /// Starts the instrument as its own process with only three arguments, against the
        /// fixture's acquisition; the Loaded event reaches this process through LoadedSink, and a
        /// close through the proxy must end the process with exit code 0 within 30 seconds.
        /// </summary>
        [Fact]
        public void Start_WithThreeArgumentsServesTheFactoryAndCloses()
        {
            int clientPort = LVDacEms.Host.FreePort();
            string folder = Path.GetDirectoryName(new Uri(typeof(JobTests).Assembly.CodeBase).LocalPath);
            ProcessStartInfo start = new ProcessStartInfo("mono", "LVSeriesCompensation.exe tcp://localhost:" + fixture.AcqPort
                + "/LVDacEmsAcq.rem 0 " + clientPort) { WorkingDirectory = folder, UseShellExecute = false };
            using (Process instrument = Process.Start(start))
            {
                RaltaLia.AcqInterfaces.IFactory factory = (RaltaLia.AcqInterfaces.IFactory)Activator.GetObject(typeof(RaltaLia.AcqInterfaces.IFactory),
                    "tcp://localhost:" + clientPort + "/LVSeriesCompensationFactory.rem");
                IInstrument app = Until(() => Try(() => (IInstrument)factory.CreateInstance(typeof(IInstrument), null)));
                // The handler belongs to a MarshalByRefObject, so the instrument in the other
                // process calls back into this one through a proxy.
                LoadedSink sink = new LoadedSink();
                app.Loaded += sink.OnLoaded;
                Until(() => sink.Count > 0);
                ((IWindowsFormProxy)factory.CreateInstance(typeof(IWindowsFormProxy), null)).Close();
                Assert.True(instrument.WaitForExit(30000));
                Assert.Equal(0, instrument.ExitCode);
            }
        }

        /// <summary>
        /// 207.85 matches 120 × 2 × cos 30° from the E1 and I1 lines of the inputs.
        /// </summary>
        [Fact]
        public void SingleRefresh_ShowsTheValuesOfTheInputs()
        {
            Refresh();
            Near(207.85, M(0, 0).Value);
            Near(120, M(1, 0).Value);
            Near(2, M(2, 0).Value, 0.001);
            Near(120, M(3, 0).Value);
            Near(-20, M(3, 1).Value);
            Assert.Equal("W", M(0, 0).Modes.CurrentUnits.CurrentUnit);
            Assert.Equal("#0.0", M(0, 0).Precision);
            Assert.Equal("#0.000", M(2, 0).Precision);
            Assert.False(M(0, 0).Clipping);
        }

        /// <summary>
        /// With E1 at 8000 and I1 turned to 180°, 8000 × 2 × cos 180° gives -16000, which the power
        /// meter shows as -9999 with no decimals; the voltage meter still shows 8000 but is marked
        /// clipping, while the current meter is not.
        /// </summary>
        [Fact]
        public void SingleRefresh_ClampsAtTheDisplayLimitAndMarksClipping()
        {
            File.WriteAllText(fixture.InputsPath, Inputs.Replace("E1 120 0", "E1 8000 0").Replace("I1 2 -30", "I1 2 180"));
            Refresh();
            Assert.Equal(-9999, M(0, 0).Value);
            Assert.Equal("#0", M(0, 0).Precision);
            Near(8000, M(3, 0).Value, 0.5);
            Assert.True(M(3, 0).Clipping);
            Assert.False(M(2, 0).Clipping);
        }

        /// <summary>
        /// Calls the module's private UpdateData directly with an empty array; Assert.Same checks
        /// that the panel still holds the very same acquisition object, not just equal values.
        /// </summary>
        [Fact]
        public void AnEmptyBatchChangesNothing()
        {
            Refresh();
            double before = M(0, 0).Value;
            object last = Field<object>(Window.GraphicPanel, "lastAcquisition");
            MethodInfo update = typeof(LVSeriesCompensationModule).GetMethod("UpdateData", BindingFlags.NonPublic | BindingFlags.Instance);
            update.Invoke(RaltaLia.Instruments.LVSeriesCompensation.LVSeriesCompensation.GetApp().Module, new object[] { new LVAcqData[0] });
            Assert.Same(last, Field<object>(Window.GraphicPanel, "lastAcquisition"));
            Assert.Equal(before, M(0, 0).Value);
        }

        /// <summary>
        /// The 3-second limit makes the meter follow the changed file with no Refresh at all; after
        /// the toggle off, 1.2 seconds with E1 at 90 must leave 100 showing.
        /// </summary>
        [Fact]
        public void ContinuousRefresh_FollowsTheInputsUntilToggledOff()
        {
            Click("continuousRefreshMenuItem");
            Until(() => Settings.RefreshMode == LVSeriesCompensationSettings.RefreshEnum.ContinuousRefresh);
            SetInputs("E1 120 0", "E1 100 0");
            Until(() => Math.Abs(M(3, 0).Value - 100) < 0.1, 3);
            Click("continuousRefreshMenuItem");
            Until(() => Settings.RefreshMode == LVSeriesCompensationSettings.RefreshEnum.Stopped);
            Assert.False(Ui(() => Field<MenuItem>(Window, "continuousRefreshMenuItem").Checked));
            SetInputs("E1 120 0", "E1 90 0");
            System.Threading.Thread.Sleep(1200);
            Near(100, M(3, 0).Value);
        }

        /// <summary>
        /// With the capacity cut to 30000, turning continuous refresh on gives a warning, a retry
        /// at 1024 samples per input and half the frequency, and leaves both the menu item and the
        /// toolbar button unchecked.
        /// </summary>
        [Fact]
        public void TooManySamples_StopsContinuousRefreshWarnsAndRetriesAtHalfTheSampling()
        {
            double frequency = fixture.Dai.GetSCSampleFrequency();
            SetInputs("capacity 65536", "capacity 30000");
            Click("continuousRefreshMenuItem");
            Assert.Contains("Too many inputs on the same meter.", CloseMessageBox());
            Until(() => fixture.Dai.GetNbSamplePerInput() == 1024);
            Assert.Equal(frequency / 2, fixture.Dai.GetSCSampleFrequency());
            // NbrPoints of the newest acquisition shows that the retry did acquire at 1024 points,
            // not only that the DAI was told to.
            Until(() => ((SeriesCompensationData)Field<object>(Window.GraphicPanel, "lastAcquisition")).NbrPoints == 1024);
            Near(120, M(3, 0).Value);
            Assert.False(Ui(() => Field<MenuItem>(Window, "continuousRefreshMenuItem").Checked));
            Assert.False(Ui(() => Field<ToolStripButton>(Window, "tsBtnContinuousRefresh").Checked));
            Ui(() => Settings["RefreshMode"].Value = LVSeriesCompensationSettings.RefreshEnum.Stopped);

            // MaxSampling: the request fits again at 2048 samples, so the frequency doubles back.
            File.WriteAllText(fixture.InputsPath, Inputs);
            Refresh();
            Assert.Equal(2048, fixture.Dai.GetNbSamplePerInput());
            Assert.Equal(frequency, fixture.Dai.GetSCSampleFrequency());
        }

        /// <summary>
        /// Meter's context menu holds Active at index 0, a separator at 1, AC at 2 and DC at 3. An
        /// inactive meter gets an empty sample array in the next acquisition and keeps its last
        /// value; switching the voltage meter to DC and back to AC changes its value with no new
        /// Refresh.
        /// </summary>
        [Fact]
        public void MeterMenu_InactiveAsksForNoInputsAndDcRedrawsFromTheLastAcquisition()
        {
            Refresh();
            Meter current = M(2, 0);
            double value = current.Value;
            Ui(() => current.ContextMenu.MenuItems[0].PerformClick());
            Assert.False(Settings.MetersCollection[2].Active);
            Refresh();
            Assert.Empty(((SeriesCompensationData)Field<object>(Window.GraphicPanel, "lastAcquisition")).Samples[2]);
            Assert.Equal(value, current.Value);
            Ui(() => current.ContextMenu.MenuItems[0].PerformClick());
            Assert.True(Settings.MetersCollection[2].Active);

            Meter voltage = M(3, 0);
            Ui(() => voltage.ContextMenu.MenuItems[3].PerformClick());
            Assert.Equal(RaltaLia.Windows.Forms.Meter.DeviceType.DC, Settings.MetersCollection[3].Functions.GetCurrentFunction().Modes.CurrentType);
            Near(0, voltage.Value, 0.5);
            Ui(() => voltage.ContextMenu.MenuItems[2].PerformClick());
            Near(120, voltage.Value);
        }

        /// <summary>
        /// Index 1 of the sampling window at 50 Hz gives 1024 samples per input at 50 × 1024 / 8 =
        /// 6400 Hz; back at index 0, the whole-cycle window, the DAI gets 2048 samples per input.
        /// </summary>
        [Fact]
        public void AcquisitionSettings_OkWritesTheWindowAndFrequencyToTheDaiAndStatusBar()
        {
            // The dialog is read from the form's field before the menu opens it, and the test
            // expects the same instance to become visible at each opening.
            LVSeriesCompensationAcqSettingsForm dialog = Field<LVSeriesCompensationAcqSettingsForm>(Window, "acqSettingsForm");
            Click("acqSettingsMenuItem");
            Until(() => Ui(() => dialog.Visible));
            Assert.Equal("60.00", Ui(() => dialog.FundamentalFreqText));
            Ui(() =>
            {
                dialog.SamplingWindowComboBox.SelectedIndex = 1;
                dialog.FundamentalFreqText = "50";
                Field<Button>(dialog, "okButton").PerformClick();
            });
            // Closed once ShowDialog has returned: a menu click that comes while the hidden dialog's
            // modal loop still runs is lost.
            Until(() => !Ui(() => dialog.Modal));
            Assert.Equal(1024, fixture.Dai.GetNbSamplePerInput());
            Assert.Equal(50 * 1024 / 8.0, fixture.Dai.GetSCSampleFrequency());
            Assert.Contains(RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation.Strings.LKEY_2, Ui(() => Field<ToolStripStatusLabel>(Window, "tslSamplingWindow").Text));
            Assert.Contains("50.00", Ui(() => Field<ToolStripStatusLabel>(Window, "tslFundFreq").Text));

            // The whole-cycle window takes 60 Hz from the AC network and locks the field.
            Click("acqSettingsMenuItem");
            Until(() => Ui(() => dialog.Visible));
            Ui(() => dialog.SamplingWindowComboBox.SelectedIndex = 0);
            Assert.Equal("60.00", Ui(() => dialog.FundamentalFreqText));
            Assert.False(Ui(() => dialog.FundamentalFTextBox.Enabled));
            Ui(() => Field<Button>(dialog, "okButton").PerformClick());
            Until(() => !Ui(() => dialog.Modal));
            Assert.Equal(2048, fixture.Dai.GetNbSamplePerInput());
        }

        /// <summary>
        /// OK is clicked through BeginInvoke because the rejection opens a modal message box that
        /// would block Invoke; both a text that is not a number and 200 get a message holding 9.77,
        /// keep the dialog visible and leave FundamentalFreq at 60.
        /// </summary>
        [Fact]
        public void AcquisitionSettings_AFrequencyNotANumberOrOutOfBoundsKeepsTheDialogOpen()
        {
            LVSeriesCompensationAcqSettingsForm dialog = Field<LVSeriesCompensationAcqSettingsForm>(Window, "acqSettingsForm");
            Click("acqSettingsMenuItem");
            Until(() => Ui(() => dialog.Visible));
            Ui(() => dialog.SamplingWindowComboBox.SelectedIndex = 1);
            foreach (string frequency in new[] { "abc", "200" })
            {
                Ui(() => dialog.FundamentalFreqText = frequency);
                dialog.BeginInvoke(new MethodInvoker(Field<Button>(dialog, "okButton").PerformClick));
                Assert.Contains("9.77", CloseMessageBox());
                Assert.True(Ui(() => dialog.Visible));
                Assert.Equal(60f, Settings.FundamentalFreq);
            }
            // Cancel puts back what the settings hold.
            Ui(() => dialog.SamplingWindowComboBox.SelectedIndex = 2);
            Ui(() => Field<Button>(dialog, "cancelButton").PerformClick());
            Until(() => !Ui(() => dialog.Modal));
            Assert.Equal(Settings.SamplingWindow, Ui(() => dialog.SamplingWindowComboBox.SelectedIndex));
            Assert.Equal("60.00", Ui(() => dialog.FundamentalFreqText));
            // Writes 0, the whole-cycle window, to the setting itself, so the next test starts
            // from it.
            Ui(() => Settings["SamplingWindow"].Value = 0);
        }

        /// <summary>
        /// With the network line set to 50 Hz, cancelling after picking index 1 leaves the field at
        /// 50.00, and OK on the whole-cycle window sets 50 × 2048 / 16 = 6400 Hz; the finally block
        /// puts back the inputs, takes a fresh acquisition and writes 60 Hz even when an assert
        /// fails.
        /// </summary>
        [Fact]
        public void AcquisitionSettings_WholeCycleOnA50HzNetworkKeeps50AfterCancelAndOk()
        {
            LVSeriesCompensationAcqSettingsForm dialog = Field<LVSeriesCompensationAcqSettingsForm>(Window, "acqSettingsForm");
            SetInputs("LK_60HZ_ACN", "LK_50HZ_ACN");
            Refresh();
            try
            {
                Click("acqSettingsMenuItem");
                Until(() => Ui(() => dialog.Visible));
                Ui(() => dialog.SamplingWindowComboBox.SelectedIndex = 1);
                Ui(() => Field<Button>(dialog, "cancelButton").PerformClick());
                Until(() => !Ui(() => dialog.Modal));
                Assert.Equal("50.00", Ui(() => dialog.FundamentalFreqText));
                Click("acqSettingsMenuItem");
                Until(() => Ui(() => dialog.Visible));
                Ui(() => Field<Button>(dialog, "okButton").PerformClick());
                Until(() => !Ui(() => dialog.Modal));
                Assert.Equal(50 * 2048 / 16.0, fixture.Dai.GetSCSampleFrequency());
            }
            finally
            {
                File.WriteAllText(fixture.InputsPath, Inputs);
                Refresh();
                Ui(() => Settings["FundamentalFreq"].Value = 60f);
            }
        }

        /// <summary>
        /// PrintData draws on a white 700 × 600 bitmap; the test expects black at x = 240 on each
        /// of the 14 rows y = 33, 66, … 462, white at y = 495, and some pixel darker than
        /// brightness 0.5 between x 400 and 479 in the band from y 68 to 96, between the second and
        /// third lines.
        /// </summary>
        [Fact]
        public void Print_DrawsTheTableOfMeters()
        {
            Refresh();
            using (Bitmap page = new Bitmap(700, 600))
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                Ui(() => Window.GraphicPanel.PrintData(g, new Point(0, 0)));
                for (int line = 1; line <= 14; line++)
                {
                    Assert.Equal(Color.Black.ToArgb(), page.GetPixel(240, line * 33).ToArgb());
                }
                Assert.Equal(Color.White.ToArgb(), page.GetPixel(240, 15 * 33).ToArgb());
                bool valueDrawn = false;
                for (int x = 400; x < 480 && !valueDrawn; x++)
                {
                    for (int y = 2 * 33 + 2; y < 3 * 33 - 2 && !valueDrawn; y++)
                    {
                        valueDrawn = page.GetPixel(x, y).GetBrightness() < 0.5;
                    }
                }
                Assert.True(valueDrawn);
            }
        }

        [Fact]
        public void Help_SaysItIsNotYetAvailable()
        {
            // Click returns before the box opens, and CloseMessageBox waits for it.
            Click("contentsAndIndexMenuItem");
            Assert.Contains("Help is not yet available for this module.", CloseMessageBox());
        }

        /// <summary>
        /// Meter 3 is made inactive before the language change to check that this survives the
        /// change. Afterwards meter 2 is made inactive and refreshed to show that the rebuilt
        /// meters still drop their inputs from the next acquisition; both meters are turned back
        /// on.
        /// </summary>
        [Fact]
        public void Language_ReadsTheTextsAgainAndKeepsTheSetting()
        {
            Ui(() => M(3, 0).ContextMenu.MenuItems[0].PerformClick());
            fixture.Proxy.SetLanguage("fr");
            Assert.Equal("File", Ui(() => Field<MenuItem>(Window, "fileMenuItem").Text));
            Assert.Equal("fr", LVApp.GetApp(typeof(RaltaLia.Instruments.LVSeriesCompensation.LVSeriesCompensation)).Settings[LVAppSettings.APP_LANGUAGE_NAME].Value);
            Assert.Equal("S/N: 9063-0001", Ui(() => Field<ToolStripStatusLabel>(Window, "tslSerialNumber").Text));
            fixture.Proxy.SetLanguage("en");

            // A meter made inactive before the change stays so.
            Assert.False(Settings.MetersCollection[3].Active);
            Assert.False(Ui(() => M(3, 0).Active));
            Ui(() => M(3, 0).ContextMenu.MenuItems[0].PerformClick());

            // The rebuilt meters still write their inputs when made inactive.
            Ui(() => M(2, 0).ContextMenu.MenuItems[0].PerformClick());
            Refresh();
            Assert.Empty(((SeriesCompensationData)Field<object>(Window.GraphicPanel, "lastAcquisition")).Samples[2]);
            Ui(() => M(2, 0).ContextMenu.MenuItems[0].PerformClick());
        }

        /// <summary>
        /// The table value is the meter's value formatted with its precision and parsed back, so it
        /// holds only the shown digits: about 207.846 with "#0.0" becomes 207.8.
        /// </summary>
        [Fact]
        public void DataTable_GivesTwelveHeadingsAndTheValuesAsShown()
        {
            Refresh();
            string instrument = null, name = null;
            ArrayList headings = new ArrayList(), values = new ArrayList();
            fixture.Proxy.GetTableSetting(ref instrument, ref name, ref headings);
            fixture.Proxy.GetTableData(ref values);
            Assert.Equal("Series Compensation", name);
            Assert.Equal(12, headings.Count);
            LVRecordSetting first = (LVRecordSetting)headings[0];
            Assert.Equal("M1 Line 1 P", first.Name);
            Assert.Equal("P", first.Mode);
            Assert.Equal("W", first.Unit);
            Assert.Equal(12, values.Count);
            Assert.Equal(float.Parse(M(0, 0).Value.ToString(M(0, 0).Precision)), ((LVRecordData)values[0]).Value);
        }

        /// <summary>
        /// M(1, 1) is meter 5. The smaller snapshot turns meter 0 off and drops the last function;
        /// meter 11, made inactive just before, stays inactive because the snapshot no longer holds
        /// it, and the full snapshot restored at the end turns both back on.
        /// </summary>
        [Fact]
        public void SaveAndRestore_BringsTheMetersBackAsSaved()
        {
            IEmsSerializable saved = fixture.Proxy.GetSettings();
            Ui(() => M(1, 1).ContextMenu.MenuItems[0].PerformClick());
            Assert.False(Settings.MetersCollection[5].Active);
            fixture.Proxy.SetSettings(saved, "");
            Until(() => Settings.MetersCollection[5].Active && M(1, 1).Active);
            Assert.Equal(12, ((LVSeriesCompensationSerializable)saved).Functions.Count);
            Assert.Equal(1, Settings.MetersCollection[5].Functions.GetCurrentFunction().CurrentModeIndex);
            Assert.Equal("Line 2 Q", Ui(() => M(1, 1).Description));

            // A snapshot of fewer meters restores those it holds and leaves the others as they are.
            LVSeriesCompensationSerializable fewer = (LVSeriesCompensationSerializable)fixture.Proxy.GetSettings();
            fewer.Functions[0].Active = false;
            fewer.Functions.RemoveAt(11);
            Ui(() => M(3, 2).ContextMenu.MenuItems[0].PerformClick());
            fixture.Proxy.SetSettings(fewer, "");
            Until(() => !M(0, 0).Active);
            Assert.False(Settings.MetersCollection[11].Active);
            Assert.Equal("Receiver E", Ui(() => M(3, 2).Description));
            fixture.Proxy.SetSettings(saved, "");
            Until(() => M(0, 0).Active && M(3, 2).Active);
        }

        /// <summary>
        /// A connection notice for another serial number leaves the state Unconnected; only
        /// 9063-0001, the serial of the inputs, changes it. The test sets it back to Unconnected at
        /// the end.
        /// </summary>
        [Fact]
        public void HostNotices_KeepUnitsAndShowOnlyTheirOwnConnectionState()
        {
            fixture.Proxy.UnitsChanged(1);
            Assert.Equal(1, Window.UnitsType);
            fixture.Proxy.SetConnectionState("9063-9999", LVEmsGlobal.ConnectionState.Connected);
            Assert.Equal(LVEmsGlobal.ConnectionState.Unconnected, fixture.Proxy.GetConnectionState());
            fixture.Proxy.SetConnectionState("9063-0001", LVEmsGlobal.ConnectionState.Connected);
            Assert.Equal(LVEmsGlobal.ConnectionState.Connected, fixture.Proxy.GetConnectionState());
            Assert.Equal("Connected", Ui(() => Field<ToolStripStatusLabel>(Window, "tslConnectionState").Text));
            fixture.Proxy.SetConnectionState("9063-0001", LVEmsGlobal.ConnectionState.Unconnected);
        }
    }

    /// <summary>Counts the Loaded events that an instrument in another process raises.</summary>
    public class LoadedSink : MarshalByRefObject
    {
        /// <summary>
        /// Incremented by OnLoaded and polled by the test through Until.
        /// </summary>
        public int Count;

        public void OnLoaded(LVInstrumentEventArgs e)
        {
            Count++;
        }
    }
}
