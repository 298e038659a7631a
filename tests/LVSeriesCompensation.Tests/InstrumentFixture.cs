/*
 * Starts one instrument for a whole test collection inside the test process. It writes the inputs
 * text to a temporary file that an AcqFactory reads, serves that factory on a free TCP port, and
 * invokes the instrument's non-public static Main on its own STA thread with five arguments, the
 * second port being where the instrument serves its own factory. The constructor then reaches that
 * factory over remoting, retrying until it answers, takes the instrument and window proxy from it,
 * counts Loaded events and waits for the graphic panel to show. The static helpers run code on the
 * instrument's UI thread through Window.Invoke, read private fields by reflection, click menu
 * items, close message boxes and poll with Until.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LVDacEms;
using RaltaLia;
using RaltaLia.AcqInterfaces;
using RaltaLia.Instruments.LVSeriesCompensation;
using RaltaLia.LVDacEms.LVEmsCommon;
using Xunit;

namespace LVSeriesCompensation.Tests
{
    /// <summary>
    /// One instrument for all tests, started by its own Main with the host's five arguments against
    /// the acquisition stand-in served in this process; the host's side is reached through the
    /// instrument's factory on its client port, as the host does.
    /// </summary>
    public class InstrumentFixture : IDisposable
    {
        /// <summary>
        /// The text the acquisition factory reads from InputsPath; tests rewrite the file with one
        /// line replaced, and JobTests writes this text back after each test.
        /// </summary>
        public const string Inputs = "frequency 60\nnetwork LK_60HZ_ACN\nserial 9063-0001\ncapacity 65536\n"
            + "E1 120 0\nE2 110 -10\nE3 115 -20\nI1 2 -30\nI2 1.5 -35\nI3 1 -40\n";

        public readonly string InputsPath = Path.GetTempFileName();
        public readonly AcqFactory Acquisition;
        public readonly IEmsDaiController Dai;
        public readonly IInstrument Instrument;
        public readonly IWindowsFormProxy Proxy;
        /// <summary>
        /// Also used by JobTests to start a second instrument process against the same served
        /// acquisition.
        /// </summary>
        public readonly int AcqPort = Host.FreePort();
        public int LoadedCount;
        private readonly Thread ui;

        public InstrumentFixture()
        {
            File.WriteAllText(InputsPath, Inputs);
            int clientPort = Host.FreePort();
            Acquisition = new AcqFactory(InputsPath);
            Host.Serve(Acquisition, AcqPort);
            // Instance 0 of the acquisition's DAI controller, which tests query for the samples
            // per input and the sample frequency that the instrument set.
            Dai = (IEmsDaiController)Acquisition.GetMultiInstanceOf(typeof(IEmsDaiController), 0);

            MethodInfo main = typeof(RaltaLia.Instruments.LVSeriesCompensation.LVSeriesCompensation)
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            string[] args = { "tcp://localhost:" + AcqPort + "/LVDacEmsAcq.rem", "0", clientPort.ToString(), "0", "0" };
            // Windows Forms needs an STA thread for Main's window; as a background thread it does
            // not keep the test process alive once the tests end.
            ui = new Thread(() => main.Invoke(null, new object[] { args })) { IsBackground = true };
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();

            RaltaLia.AcqInterfaces.IFactory factory = (RaltaLia.AcqInterfaces.IFactory)Activator.GetObject(typeof(RaltaLia.AcqInterfaces.IFactory),
                "tcp://localhost:" + clientPort + "/LVSeriesCompensationFactory.rem");
            // Try turns the failure of a call made before the instrument serves its factory into
            // null, and Until retries it every 50 ms for up to 20 seconds.
            Instrument = Until(() => Try(() => (IInstrument)factory.CreateInstance(typeof(IInstrument), null)));
            Instrument.Loaded += e => Interlocked.Increment(ref LoadedCount);
            Proxy = Until(() => Try(() => (IWindowsFormProxy)factory.CreateInstance(typeof(IWindowsFormProxy), null)));
            // Until on a bool returns at the first true, since false is default(bool).
            Until(() => LoadedCount > 0 && Window.GraphicPanel.Visible);
            StartStatus = Ui(() => string.Join("|", Field<StatusStrip>(Window, "statusStrip").Items.Cast<ToolStripItem>().Select(i => i.Text)));
        }

        /// <summary>The status bar's texts as the window opened.</summary>
        public readonly string StartStatus;

        public static LVSeriesCompensationModuleForm Window
        {
            get { return (LVSeriesCompensationModuleForm)LVApp.GetApp(typeof(RaltaLia.Instruments.LVSeriesCompensation.LVSeriesCompensation)).MainForm; }
        }

        public static LVSeriesCompensationSettings Settings
        {
            get { return RaltaLia.Instruments.LVSeriesCompensation.LVSeriesCompensation.SCSettings; }
        }

        /// <summary>Runs on the instrument's UI thread.</summary>
        public static T Ui<T>(Func<T> f)
        {
            return (T)Window.Invoke(f);
        }

        public static void Ui(Action a)
        {
            Window.Invoke(a);
        }

        /// <summary>
        /// Walks up the base types because Type.GetField does not return private fields declared on
        /// a base class; throws MissingFieldException when no type in the chain has the field.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            for (Type t = owner.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        /// <summary>Clicks a menu item of the main form, without waiting for what it opens.</summary>
        public static void Click(string menuItem)
        {
            MenuItem item = Field<MenuItem>(Window, menuItem);
            // BeginInvoke returns at once, so a click that opens a modal dialog or message box
            // does not block the test thread.
            Window.BeginInvoke(new MethodInvoker(item.PerformClick));
        }

        /// <summary>Waits for a modal message box, closes it and gives its text and caption.</summary>
        public static string CloseMessageBox()
        {
            Form box = Until(() => Ui(() => Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm")));
            string text = Ui(() =>
            {
                // Joins every private string field of the box with "|" and adds the caption from
                // Text, so tests can search for the message without knowing which field holds it.
                string all = string.Join("|", box.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance)
                    .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(box)));
                box.Close();
                return all + "|" + box.Text;
            });
            return text;
        }

        /// <summary>Makes one acquisition as View > Single Refresh does, and waits until the meters show it.</summary>
        public static void Refresh()
        {
            WaitUpdate(() => Click("refreshMenuItem"));
        }

        /// <summary>Does something, then waits until the acquisition thread has handed new data to the meters.</summary>
        public static void WaitUpdate(Action action)
        {
            // The reference of the panel's acquisition object is the signal: Until polls until the
            // panel holds a different object, then 300 ms more pass; an action that starts no
            // acquisition fails here with "timed out" after 20 seconds.
            object before = Field<object>(Window.GraphicPanel, "lastAcquisition");
            action();
            Until(() => Field<object>(Window.GraphicPanel, "lastAcquisition") != before);
            Thread.Sleep(300);
        }

        /// <summary>
        /// Returns the first result that differs from default(T), that is null, false or 0, polling
        /// every 50 ms; past the deadline it fails the test with "timed out". A wait for 0 or false
        /// can't be written with it, so negate the condition instead.
        /// </summary>
        public static T Until<T>(Func<T> f, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                T value = f();
                if (!Equals(value, default(T)) || DateTime.Now > end)
                {
                    Assert.False(Equals(value, default(T)), "timed out");
                    return value;
                }
                Thread.Sleep(50);
            }
        }

        public static T Try<T>(Func<T> f) where T : class
        {
            try
            {
                return f();
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Only the inputs file is removed; the instrument's thread ends with the test process.
        /// </summary>
        public void Dispose()
        {
            File.Delete(InputsPath);
        }
    }

    /// <summary>
    /// xUnit makes one InstrumentFixture for all test classes marked [Collection("instrument")] and
    /// runs their tests one after another, so they share one instrument, its window and its
    /// settings.
    /// </summary>
    [CollectionDefinition("instrument")]
    public class InstrumentCollection : ICollectionFixture<InstrumentFixture>
    {
    }
}
