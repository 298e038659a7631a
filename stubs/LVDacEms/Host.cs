// Stand-in for the host application: serves the acquisition factory, launches the instrument with
// its five arguments, prints the instrument's events and relays typed commands to its form proxy.
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using RaltaLia.AcqInterfaces;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms;

namespace LVDacEms
{
    /// <summary>Receives the instrument's events (in this process) and prints them.</summary>
    public class EventSink : MarshalByRefObject
    {
        public void OnLoaded(LVInstrumentEventArgs e)
        {
            Console.WriteLine("Loaded (instance " + e.Instance + ")");
        }

        public void OnClosing(LVInstrumentEventArgs e)
        {
            Console.WriteLine("Closing");
        }

        /// <summary>Prints the state by reflection: the host knows the instrument's assembly only at run time.</summary>
        public void OnSavingState(LVSavedStateEventArgs e)
        {
            object state = e.State;
            Type type = state.GetType();
            Func<string, object> field = name => type.GetField(name).GetValue(state);
            Console.WriteLine("SavingState: " + e.StateType.Name + ": sampling window " + field("SamplingWindow")
                + ", fundamental frequency " + field("FundamentalFreq") + ", " + ((ICollection)field("Functions")).Count + " meters");
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public static class Host
    {
        private static readonly string exeFolder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
        private static IWindowsFormProxy proxy;
        private static volatile bool quit;
        private static DateTime endOfInput = DateTime.MaxValue;

        /// <summary>LVDacEms.exe [inputs file] [--serve]; the inputs file defaults to inputs.txt beside the exe.</summary>
        public static int Main(string[] args)
        {
            bool serve = Array.IndexOf(args, "--serve") >= 0;
            string inputsPath = Path.Combine(exeFolder, "inputs.txt");
            foreach (string arg in args)
            {
                if (!arg.StartsWith("--"))
                {
                    inputsPath = Path.GetFullPath(arg);
                }
            }
            AcqFactory factory = new AcqFactory(inputsPath);
            Console.WriteLine("Inputs file " + inputsPath + ": serial " + Inputs.Read(inputsPath).Serial);
            Serve(factory, 9165, 9210);
            Console.WriteLine("Serving tcp://localhost:9165/LVDacEmsAcq.rem and tcp://localhost:9210/LVDacEmsAcq.rem");
            if (serve)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            int code = RunInstrument();
            // Mono's shutdown can hang on the threads of an open channel: close the channels first.
            foreach (IChannel channel in ChannelServices.RegisteredChannels)
            {
                ((IChannelReceiver)channel).StopListening(null);
                ChannelServices.UnregisterChannel(channel);
            }
            return code;
        }

        /// <summary>Serves the factory as LVDacEmsAcq.rem on these loopback ports.</summary>
        public static void Serve(AcqFactory factory, params int[] ports)
        {
            foreach (int port in ports)
            {
                Hashtable props = new Hashtable { { "name", "LVDacEms." + port }, { "port", port }, { "bindTo", "127.0.0.1" } };
                BinaryServerFormatterSinkProvider server = new BinaryServerFormatterSinkProvider { TypeFilterLevel = TypeFilterLevel.Full };
                ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), server), false);
            }
            RemotingServices.Marshal(factory, "LVDacEmsAcq.rem");
        }

        /// <summary>A loopback port that nothing listens on.</summary>
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static int RunInstrument()
        {
            int clientPort = FreePort();
            string exe = Path.Combine(exeFolder, "LVSeriesCompensation.exe");
            string arguments = "tcp://localhost:9165/LVDacEmsAcq.rem 0 " + clientPort + " 0 0";
            bool mono = Type.GetType("Mono.Runtime") != null;
            ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : exe, mono ? "--debug \"" + exe + "\" " + arguments : arguments)
            {
                UseShellExecute = false,
                WorkingDirectory = exeFolder
            };
            Process instrument = Process.Start(start);
            Console.WriteLine("Started LVSeriesCompensation.exe " + arguments + " (pid " + instrument.Id + ")");
            bool connected = Connect(clientPort, instrument);
            if (connected)
            {
                new Thread(ReadCommands) { IsBackground = true }.Start();
            }
            else if (!instrument.HasExited)
            {
                Console.WriteLine("The instrument did not answer on port " + clientPort + " within 30 s");
                Stop(instrument);
            }
            while (!instrument.WaitForExit(100))
            {
                if (quit || DateTime.Now - endOfInput > TimeSpan.FromSeconds(30))
                {
                    Console.WriteLine(quit ? "Quitting" : "No input for 30 s and the instrument still runs: stopping it");
                    Stop(instrument);
                    break;
                }
            }
            instrument.WaitForExit();
            Console.WriteLine("Instrument ended (exit code " + instrument.ExitCode + ")");
            return connected ? 0 : 1;
        }

        /// <summary>Polls the instrument's factory until the instrument and its form proxy answer, then subscribes.</summary>
        private static bool Connect(int clientPort, Process instrument)
        {
            string uri = "tcp://localhost:" + clientPort + "/LVSeriesCompensationFactory.rem";
            IFactory factory = (IFactory)Activator.GetObject(typeof(IFactory), uri);
            EventSink sink = new EventSink();
            IInstrument app = null;
            string lastError = "none";
            for (DateTime end = DateTime.Now.AddSeconds(30); DateTime.Now < end && !instrument.HasExited; Thread.Sleep(100))
            {
                try
                {
                    if (app == null && (app = (IInstrument)factory.CreateInstance(typeof(IInstrument), null)) != null)
                    {
                        app.Loaded += sink.OnLoaded;
                        app.Closing += sink.OnClosing;
                        ((ISavingStateInstrument)app).SavingState += sink.OnSavingState;
                    }
                    proxy = app == null ? null : (IWindowsFormProxy)factory.CreateInstance(typeof(IWindowsFormProxy), null);
                    if (proxy != null)
                    {
                        Console.WriteLine("Connected to " + uri);
                        return true;
                    }
                }
                catch (Exception e)
                {
                    lastError = e.GetType().Name + ": " + e.Message;
                }
            }
            Console.WriteLine("No connection; last answer: " + lastError);
            return false;
        }

        private static void ReadCommands()
        {
            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                try
                {
                    if (words.Length > 0)
                    {
                        Execute(words);
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(words[0] + " failed: " + e.GetType().Name + ": " + e.Message);
                }
            }
            endOfInput = DateTime.Now;
        }

        private static void Execute(string[] words)
        {
            string argument = words.Length > 1 ? words[1] : null;
            switch (words[0])
            {
                case "language":
                    proxy.SetLanguage(argument);
                    break;
                case "table":
                    string instrument = "", name = "";
                    ArrayList settings = new ArrayList(), data = new ArrayList();
                    proxy.GetTableSetting(ref instrument, ref name, ref settings);
                    Console.WriteLine("instrument " + instrument + ", name " + name);
                    foreach (LVRecordSetting s in settings)
                    {
                        Console.WriteLine("  " + s.Name + " | " + s.Mode + " | " + s.Unit + " | " + s.Function);
                    }
                    proxy.GetTableData(ref data);
                    foreach (LVRecordData d in data)
                    {
                        Console.WriteLine("  " + d.Name + " = " + d.Value);
                    }
                    return;
                case "save":
                    IEmsSerializable state = proxy.GetSettings();
                    using (FileStream file = File.Create(argument))
                    {
                        new BinaryFormatter().Serialize(file, state);
                    }
                    Console.WriteLine("saved " + state.GetType().Name + " to " + argument);
                    return;
                case "load":
                    using (FileStream file = File.OpenRead(argument))
                    {
                        proxy.SetSettings((IEmsSerializable)new BinaryFormatter().Deserialize(file), "");
                    }
                    break;
                case "units":
                    proxy.UnitsChanged(int.Parse(argument));
                    break;
                case "network":
                    proxy.SetACNetwork((LVEmsGlobal.ACNetwork)Enum.Parse(typeof(LVEmsGlobal.ACNetwork), argument));
                    break;
                case "connect":
                    proxy.SetConnectionState(argument, (LVEmsGlobal.ConnectionState)Enum.Parse(typeof(LVEmsGlobal.ConnectionState), words[2]));
                    break;
                case "state":
                    Console.WriteLine("connection state " + proxy.GetConnectionState());
                    return;
                case "close":
                    proxy.Close();
                    break;
                case "quit":
                    quit = true;
                    return;
                case "help":
                    Console.WriteLine("commands: language CODE | table | save FILE | load FILE | units N | network NAME"
                        + " | connect SERIAL Connected|Unconnected | state | close | quit | help");
                    return;
                default:
                    Console.WriteLine("unknown command " + words[0] + " (try help)");
                    return;
            }
            Console.WriteLine(words[0] + ": done");
        }

        private static void Stop(Process instrument)
        {
            if (!instrument.HasExited)
            {
                instrument.Kill();
            }
        }
    }
}
