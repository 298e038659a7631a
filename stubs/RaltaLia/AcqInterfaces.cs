// Stand-in for the maker's remoting contracts (RaltaLia.AcqInterfaces), written from the
// instrument's calls: the factory, the instrument and its form proxy, and their events.
using System;
using System.Collections;
using RaltaLia.LVDacEms.LVEmsCommon;

namespace RaltaLia.AcqInterfaces
{
    /// <summary>Creates objects of a remote program by interface or class.</summary>
    public interface IFactory
    {
        object CreateInstance(Type interfaceType, object[] args);
        object CreateMultiInstance(Type type, int index, object[] args);
        object GetMultiInstanceOf(Type type, int index);
    }

    public interface IInitializable
    {
        int Initialize();
    }

    public delegate void InstrumentLoadedHandler(LVInstrumentEventArgs e);
    public delegate void InstrumentClosingHandler(LVInstrumentEventArgs e);
    public delegate void InstrumentSavingStateHandler(LVSavedStateEventArgs e);

    public interface IInstrument
    {
        event InstrumentLoadedHandler Loaded;
        event InstrumentClosingHandler Closing;
    }

    public interface ISavingStateInstrument : IInstrument
    {
        event InstrumentSavingStateHandler SavingState;
    }

    /// <summary>The host's handle on the instrument's main window.</summary>
    public interface IWindowsFormProxy
    {
        void Close();
        void SetLanguage(string language);
        void GetTableSetting(ref string instrument, ref string instrumentName, ref ArrayList setting);
        void GetTableData(ref ArrayList data);
        IEmsSerializable GetSettings();
        void SetSettings(IEmsSerializable deserialize, string daiVersion);
        void UnitsChanged(int unitsType);
        void SetACNetwork(LVEmsGlobal.ACNetwork network);
        void SetConnectionState(string serialNumber, LVEmsGlobal.ConnectionState state);
        LVEmsGlobal.ConnectionState GetConnectionState();
    }

    [Serializable]
    public class LVInstrumentEventArgs : EventArgs
    {
        public LVInstrumentEventArgs(object instrument) : this(instrument, 0) { }

        public LVInstrumentEventArgs(object instrument, int instance)
        {
            Instrument = instrument;
            Instance = instance;
        }

        public object Instrument { get; private set; }
        public int Instance { get; private set; }
    }

    [Serializable]
    public class LVSavedStateEventArgs : EventArgs
    {
        public LVSavedStateEventArgs(object state, Type stateType)
        {
            State = state;
            StateType = stateType;
        }

        public object State { get; private set; }
        public Type StateType { get; private set; }
    }
}
