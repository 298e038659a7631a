// Stand-in for the maker's application framework (root namespace RaltaLia and RaltaLia.Net),
// written from the instrument's calls: one app per type, its module holding the module form, the
// factory and form proxy that the host reaches over remoting.
using System;
using System.Collections;
using System.Windows.Forms;
using RaltaLia.AcqInterfaces;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Settings;

namespace RaltaLia
{
    /// <summary>
    /// The app framework's name for the remoting factory, which the instrument's files that import
    /// no RaltaLia.AcqInterfaces find here.
    /// </summary>
    public interface IFactory : RaltaLia.AcqInterfaces.IFactory
    {
    }

    public abstract class LVApp : MarshalByRefObject
    {
        private static readonly Hashtable apps = new Hashtable();

        protected object mAcqFactory;
        protected Form mMainForm;
        protected LVAppSettings mSettings;
        private readonly string wndParent;

        protected LVApp(IFactory acqFactory, string ahMainWnd)
        {
            mAcqFactory = acqFactory;
            wndParent = ahMainWnd;
            lock (apps)
            {
                apps[GetType()] = this;
            }
        }

        public static LVApp GetApp(Type type)
        {
            lock (apps)
            {
                return (LVApp)apps[type];
            }
        }

        public Form MainForm
        {
            get { return mMainForm; }
        }

        public LVAppSettings Settings
        {
            get { return mSettings; }
        }

        /// <summary>The host's window given on the command line, zero when none.</summary>
        public IntPtr GetWndParent()
        {
            long handle;
            return long.TryParse(wndParent, out handle) ? new IntPtr(handle) : IntPtr.Zero;
        }

        public virtual void Dispose()
        {
            lock (apps)
            {
                apps.Remove(GetType());
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    public abstract class LVInstrument : LVApp
    {
        protected LVInstrument(IFactory acqFactory, string ahMainWnd) : base(acqFactory, ahMainWnd)
        {
        }
    }

    public class LVAppSettings : Setting
    {
        public const string APP_LANGUAGE_NAME = "Language";

        public string Language { get; set; } = "en";
    }

    /// <summary>A module of an app: its forms (the first is the module form) and the acquisition factory.</summary>
    public abstract class LVModule
    {
        protected IFactory mAcqFactory;
        private readonly ArrayList controls = new ArrayList();

        public IFactory AcqFactory
        {
            get { return mAcqFactory; }
        }

        public int ClientPort { get; set; }

        public ArrayList Controls
        {
            get { return controls; }
        }

        public Form ModuleForm
        {
            get { return controls.Count > 0 ? (Form)controls[0] : null; }
        }

        public virtual void Dispose()
        {
            controls.Clear();
        }

        public abstract void StartInstrument(Type instrument);
        protected abstract void InitializeAcq();
        protected abstract void InitRemotingRelationship(Type[] types, string knownInstrumentName, string channelUri);
        protected abstract void OnInstrumentClosing(LVInstrumentEventArgs e);
        protected abstract void OnInstrumentLoaded(LVInstrumentEventArgs e);
    }

    /// <summary>The instrument's factory, served over remoting on the client port.</summary>
    public abstract class LVAppFactory : MarshalByRefObject, RaltaLia.IFactory
    {
        public abstract object CreateInstance(Type interfaceType, object[] args);

        public object CreateMultiInstance(Type type, int index, object[] args)
        {
            throw new NotSupportedException(GetType().Name + " makes no multi-instance object");
        }

        public object GetMultiInstanceOf(Type type, int index)
        {
            throw new NotSupportedException(GetType().Name + " keeps no multi-instance object");
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>The host's handle on an instrument's main form.</summary>
    public abstract class LVAppFormProxy : MarshalByRefObject, IWindowsFormProxy
    {
        protected Form mInstrumentMainForm;
        protected bool mInstrumentIsClosing;

        protected delegate void SetLanguageGoodThread(string language);
        protected delegate void GetTableSettingThreadSafe(ref string instrument, ref string instrumentName, ref ArrayList setting);
        protected delegate void GetTableDataThreadSafe(ref ArrayList data);
        protected delegate void UnitsChangedThreadSafe(int unitsType);

        protected LVAppFormProxy(Form f)
        {
            mInstrumentMainForm = f;
            f.FormClosing += (sender, e) => mInstrumentIsClosing = true;
        }

        public abstract void Close();
        public abstract void SetLanguage(string language);
        public abstract void GetTableSetting(ref string instrument, ref string instrumentName, ref ArrayList setting);
        public abstract void GetTableData(ref ArrayList data);
        public abstract IEmsSerializable GetSettings();
        public abstract void SetSettings(IEmsSerializable deserialize, string daiVersion);
        public abstract void UnitsChanged(int unitsType);
        public abstract void SetACNetwork(LVEmsGlobal.ACNetwork network);
        public abstract void SetConnectionState(string serialNumber, LVEmsGlobal.ConnectionState state);
        public abstract LVEmsGlobal.ConnectionState GetConnectionState();

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}

namespace RaltaLia.Net
{
    public static class LVTcpBase
    {
        /// <summary>The port of a tcp://host:port/name URI.</summary>
        public static int ParseURIPort(string uri)
        {
            return new Uri(uri).Port;
        }
    }
}
