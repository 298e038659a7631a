/*
 * Starts the series compensation instrument as a Windows Forms process and exposes it to the
 * acquisition host over .NET Remoting. Main reads the host URI, the parent window handle, the
 * ports and the indices from the command line, builds the module and this instrument, starts the
 * module threads and runs the message loop. The constructor registers a TCP server channel for the
 * factory and hooks the main form's Load and Closed events. These hooks raise the Loaded,
 * SavingState and Closing events that the host subscribes to, and closing ends in Dispose.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Remoting;

using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.AcqInterfaces;
using RaltaLia.Localization;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
	/// <summary>
	/// Series Compensation Instrument
	/// </summary>
    public class LVSeriesCompensation : LVInstrument, ISavingStateInstrument
    {
        /// <summary>
        /// Backing fields for the three custom events below; they are written only through the
        /// compare-exchange loops in the add and remove accessors and stay null while nobody
        /// subscribes.
        /// </summary>
        InstrumentLoadedHandler mInstrumentLoadedHandler = null;
        InstrumentSavingStateHandler mInstrumentSavingStateHandler = null;
        InstrumentClosingHandler mInstrumentClosingHandler = null;

		#region Instance members

		protected LVSeriesCompensationModule module;

		#endregion

		#region Static members

		/// <summary>
		/// Set by the constructor so that the static GetApp can find the running instance; it is
		/// null until the constructor has run.
		/// </summary>
		protected static Type scType;
        private static LVSeriesCompensationSettings scSettings;

		#endregion

        /// <summary>
        /// Index taken from the fifth command-line argument, or 0, and sent back in the event
        /// arguments of Loaded and Closing.
        /// </summary>
        private int instance;

        [STAThread]
        static void Main(string[] args)
        {
            LVLanguage.InitializeResourceManager();

            Application.EnableVisualStyles();
            LVSeriesCompensation app;
            LVSeriesCompensationModule m;
            // A host launch passes at least three arguments: args[0] is the host URI, whose port
            // goes to the module; args[1] is the parent window handle as a decimal integer, used
            // both as an IntPtr and as the raw string; args[2] is the port on which this process
            // serves remoting. args[3] and args[4] are optional.
            if (args.Length >= 3)
            {
                int portNumber = RaltaLia.Net.LVTcpBase.ParseURIPort(args[0]);
                int port = System.Int32.Parse(args[2]);

                m = new LVSeriesCompensationModule(new IntPtr(Convert.ToInt32(args[1])),
                    portNumber);
                m.ClientPort = port;
                app = new LVSeriesCompensation(m, args[0], args[1], args.Length > 4 ? Convert.ToInt32(args[4]) : 0);                  

            }
            else
            {
                // Standalone start without a host: no parent window, and fixed default ports for
                // the module and the host URI.
                m = new LVSeriesCompensationModule(IntPtr.Zero, 9210);
                app = new LVSeriesCompensation(m, "tcp://localhost:" + 9165.ToString() + "/LVDacEmsAcq.rem", "", 0);
            }
            // With fewer than four arguments the index is 0; the module form and the module both
            // get it, so they address the same controller.
            int moduleIndex = args.Length > 3 ? Convert.ToInt32(args[3]) : 0;
            ((LVSeriesCompensationModuleForm)m.ModuleForm).SetModule9063Index(moduleIndex);
            m.SetModule9063Index(moduleIndex);

            m.StartThreads();

			app.Run();
        }

        /// <summary>
        /// Constructor
        /// May be called by a parent to 
        /// instanciate and populate module resources. 
        ///
        /// <param name="scModule">Main Module</param>
        /// <param name="uri"></param>
        /// <param name="ahMainWnd">Parent window</param>
        /// </summary>
        public LVSeriesCompensation(LVSeriesCompensationModule scModule, 
                                    string uri, 
                                    string ahMainWnd,
                                    int index)
            : base((IFactory)Activator.GetObject(typeof(IFactory), uri), ahMainWnd)
        {
            // The base call gets a proxy for the host's IFactory with Activator.GetObject, which
            // contacts the host only when the proxy is first used. The settings are created before
            // scModule.Initialize runs, so they already exist during initialization.
            scSettings = new LVSeriesCompensationSettings();
            scModule.Initialize();

            // Serves this process on the module's ClientPort, where the host reaches the factory.
            InitRemoteService(typeof(LVSeriesCompensation), typeof(LVSeriesCompensationFactory), scModule.ClientPort);
            instance = index;

            mMainForm = scModule.ModuleForm; 
            module = scModule;
            scType = this.GetType();
            mSettings = new LVAppSettings();

            // OnMainFormClosing is wired to Closed, not Closing, so it runs after the form has
            // closed.
            this.mMainForm.Closed += new EventHandler(this.OnMainFormClosing);
            this.mMainForm.Load += new EventHandler(this.OnMainFormLoading);
            
        }

        public IFactory AcqFactory
        {
            get { return (IFactory)mAcqFactory; }
        }

        /// <summary>
        /// The -= removals work because a new EventHandler for the same target and method compares
        /// equal to the one that was added.
        /// </summary>
        public override void Dispose()
        {
            this.mMainForm.Closed -= new EventHandler(this.OnMainFormClosing);
            this.mMainForm.Load -= new EventHandler(this.OnMainFormLoading);
            module.Dispose();
            base.Dispose();

        }

        public static LVSeriesCompensationSettings SCSettings
        {
            get { return scSettings; }
        }

		/// <summary>
		/// Retrieves the Singleton instance of LVSeriesCompensation
		/// </summary>
		/// <returns></returns>
		public static new LVSeriesCompensation GetApp()
        {
			return (LVSeriesCompensation)LVApp.GetApp(scType );
        }

        public void Run()
        {
            Application.Run(mMainForm);
        }

        #region Properties

        public LVSeriesCompensationModule Module
        {
            get { return module; }
        }

        #endregion

        #region IInstrument Event Handling

        /// <summary>
        /// Waits for a Loaded subscriber for at most ten passes of 100 ms each, about one second,
        /// while still pumping messages. If nobody has subscribed by then, the event is not raised.
        /// This variant sends no instance index.
        /// </summary>
        public void OnMainFormLoaded()
        {
            int safe = 0;
            while (this.mInstrumentLoadedHandler == null && safe++ < 10)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            if (this.mInstrumentLoadedHandler != null)
            {
                this.mInstrumentLoadedHandler(new LVInstrumentEventArgs(this));
            }            
        }

        public event InstrumentLoadedHandler Loaded
        {
            // Lock-free add: it reads the delegate, builds the combined one, and swaps it in only
            // if the field still holds what was read; if another thread changed the field, the
            // loop retries. Remove and the other two events follow the same pattern.
            add { InstrumentLoadedHandler oldh, temph = mInstrumentLoadedHandler;
                do { oldh = temph; InstrumentLoadedHandler newh = (InstrumentLoadedHandler) Delegate.Combine( oldh, value ); temph = System.Threading.Interlocked.CompareExchange( ref mInstrumentLoadedHandler, newh, oldh ); } while ( temph != oldh ); }
            remove { InstrumentLoadedHandler oldh, temph = mInstrumentLoadedHandler;
                do { oldh = temph; InstrumentLoadedHandler newh = (InstrumentLoadedHandler) Delegate.Remove( oldh, value ); temph = System.Threading.Interlocked.CompareExchange( ref mInstrumentLoadedHandler, newh, oldh ); } while ( temph != oldh ); }
        }

        public event InstrumentSavingStateHandler SavingState
        {
            add { InstrumentSavingStateHandler oldh, temph = mInstrumentSavingStateHandler;
                do { oldh = temph; InstrumentSavingStateHandler newh = (InstrumentSavingStateHandler) Delegate.Combine( oldh, value ); temph = System.Threading.Interlocked.CompareExchange( ref mInstrumentSavingStateHandler, newh, oldh ); } while ( temph != oldh ); }
            remove { InstrumentSavingStateHandler oldh, temph = mInstrumentSavingStateHandler;
                do { oldh = temph; InstrumentSavingStateHandler newh = (InstrumentSavingStateHandler) Delegate.Remove( oldh, value ); temph = System.Threading.Interlocked.CompareExchange( ref mInstrumentSavingStateHandler, newh, oldh ); } while ( temph != oldh ); }
        }

        public event InstrumentClosingHandler Closing
        {
            add { InstrumentClosingHandler oldh, temph = mInstrumentClosingHandler;
                do { oldh = temph; InstrumentClosingHandler newh = (InstrumentClosingHandler) Delegate.Combine( oldh, value ); temph = System.Threading.Interlocked.CompareExchange( ref mInstrumentClosingHandler, newh, oldh ); } while ( temph != oldh ); }
            remove { InstrumentClosingHandler oldh, temph = mInstrumentClosingHandler;
                do { oldh = temph; InstrumentClosingHandler newh = (InstrumentClosingHandler) Delegate.Remove( oldh, value ); temph = System.Threading.Interlocked.CompareExchange( ref mInstrumentClosingHandler, newh, oldh ); } while ( temph != oldh ); }
        }

        /// <summary>
        /// rejectRemoteRequests makes the TCP channel refuse connections from other computers.
        /// TypeFilterLevel.Full lets the binary server formatter deserialize every serializable
        /// type the host sends, not only the low filter set.
        /// </summary>
        static void InitRemoteService(Type instrumentType, Type instrumentFactoryType, int portNumber)
        {
            // create the server channel
            string channelName = instrumentType.FullName + ".Channel";
            IDictionary props = new Hashtable();
            props["name"] = channelName;
            props["port"] = portNumber;
            props["rejectRemoteRequests"] = true;

            BinaryServerFormatterSinkProvider serverProv = new BinaryServerFormatterSinkProvider();
            serverProv.TypeFilterLevel = TypeFilterLevel.Full;

            IChannel chan = new TcpChannel(props,
                new BinaryClientFormatterSinkProvider(),
                serverProv);
            // After the channel is registered, the factory is published as a singleton at its type
            // name plus ".rem", so every host call reaches the same factory object.
            ChannelServices.RegisterChannel(chan, false);

            //	register the factory as a singleton
            RemotingConfiguration.RegisterWellKnownServiceType(instrumentFactoryType, instrumentFactoryType.Name + ".rem",
                WellKnownObjectMode.Singleton);
        }

        /// <summary>
        /// Same wait as OnMainFormLoaded, but the arguments carry the instance index.
        /// </summary>
        void OnMainFormLoading(object sender, EventArgs e)
        {
            int safe = 0;
            while (this.mInstrumentLoadedHandler == null && safe++ < 10)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(100);
            }
            if (this.mInstrumentLoadedHandler != null)
            {
                this.mInstrumentLoadedHandler(new LVInstrumentEventArgs(this, instance));
            }
        }

        /// <summary>
        /// Order matters: SaveState runs first, then the Closing subscribers are told, then Dispose
        /// unhooks these handlers and disposes the module.
        /// </summary>
        void OnMainFormClosing(object sender, EventArgs e)
        {
            SaveState();
            if (this.mInstrumentClosingHandler != null)
            {
                this.mInstrumentClosingHandler(new LVInstrumentEventArgs(this, instance));
            }
            Dispose();
        }

        /// <summary>
        /// Builds state only when a SavingState subscriber exists. The module, fetched through
        /// GetApp, copies its settings into a new serializable object, which is passed along with
        /// its type.
        /// </summary>
        private void SaveState()
        {
            if (this.mInstrumentSavingStateHandler != null)
            {
				LVSeriesCompensationModule module = GetApp().Module;
                LVSeriesCompensationSerializable stateObj = new LVSeriesCompensationSerializable();
                module.GetSettings(ref stateObj);
                this.mInstrumentSavingStateHandler(new LVSavedStateEventArgs(stateObj, typeof(LVSeriesCompensationSerializable)));
                
            }
        }
        #endregion

    }

}
