/*
 * Holds the series compensation settings: twelve meters laid out on a four-by-three grid, the
 * sampling window, the fundamental frequency and a refresh mode. The constructor builds the meters
 * and hooks each meter's Active setting, plus SamplingWindow and FundamentalFreq, to
 * OnSettingsChanged. That handler turns each change into a write on an IEmsDaiController. Every
 * write looks the controller up afresh through the application module's AcqFactory using
 * module9063Index, so SetModule9063Index should be called before any setting changes.
 * WriteAllSettings pushes the whole state at once, and RefreshMode is only stored, never written.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Design;
using RaltaLia.Settings;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms.Meter;
using RaltaLia.AcqInterfaces;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
    /// <summary>
    /// Derives from Setting and implements WriteSetting and WriteAllSettings by pushing the stored
    /// values to the controller.
    /// </summary>
    public class LVSeriesCompensationSettings : Setting
    {
        #region Constructor
       
        public LVSeriesCompensationSettings()
        {
            // Builds the meters and subscribes to them.
            InitSettings();

            // Only these two general settings raise writes; RefreshMode has no handler.
            this["SamplingWindow"].SettingsChanged += new SettingsHandler(OnSettingsChanged);
            this["FundamentalFreq"].SettingsChanged += new SettingsHandler(OnSettingsChanged);
        }

      
        #endregion



        #region PublicMethods

      
        /// <summary>
        /// Translate METEROBJECTS By updating the DESCRIPTION Property.
        /// </summary>
        public void TranslateMeters()
        {
            // Builds a fresh set of MeterSettings from the current resource strings and gives their
            // descriptions to the current meters, which keep their other settings.
            MeterSettings[] meters = metersCollection.ToArray();
            // The loop pairs old and new meters by their place in the list, not by Id, so the kept
            // meters must be in the order InitSettings creates them. For example, index 2 receives
            // the Line1I string. The freshly built meters, which InitSettings subscribed, are
            // dropped in favour of the kept ones.
            InitSettings();
            for (int i = 0; i < meters.Length; i++)
            {
                meters[i].MeterDescription = metersCollection[i].MeterDescription;
                metersCollection[i] = meters[i];
            }
        }
        #endregion

#region Public Properties
       

        #region MetersCollection
        public SettingCollection<MeterSettings> MetersCollection
        {
            get
            {
                return metersCollection;
            }

            // Assigning a collection wires the Active setting of each of its meters, so toggling
            // Active on any of them writes to the controller.
            set
            {
                metersCollection = value;
                SubscribeMeters();
            }
        }

        /// <summary>
        /// Returns the first meter whose Position equals p, or null. With the InitSettings layout
        /// the index is y * 4 + x, so Point(3, 1) finds M8 at index 7.
        /// </summary>
        public MeterSettings Meter(Point p)
        {
            foreach (MeterSettings m in metersCollection)
            {
                if (m.Position == p)
                {
                    return m;
                }
            }

            return null;
        }
        #endregion
        #region GeneralSettings

    
        #region SamplingWindow GS
        /// <summary>
        /// Stored as a raw int and compared with LVEmsGlobal.SamplingWindow values in WriteSetting;
        /// a value that matches none of the three cases writes nothing. Changing it does not
        /// rebuild the meters, whose current and voltage functions got the value in force when
        /// InitSettings ran.
        /// </summary>
        public int SamplingWindow
        {
            get
            {
                return samplingWindow;
            }

            set
            {
                samplingWindow = value;
            }
        }
        #endregion

        #region FuncdamentalFrq GS
        /// <summary>
        /// The attribute carries the span 9.77 to 175.0 and the format 0.00. The setter does not
        /// check it, so a direct assignment outside that span is stored as is.
        /// </summary>
        [Validation(typeof(float), 9.77f, 175.0f, "0.00", false)]
        public float FundamentalFreq
        {
            get
            {
                return fundamentalFreq;
            }

            set
            {
                fundamentalFreq = value;
            }
        }
        #endregion

        #region Refreshmode GS
        public RefreshEnum RefreshMode
        {
            get
            {
                return refreshMode;
            }

            set
            {
                refreshMode = value;
            }
        }
        #endregion

        #endregion

    #endregion

        #region public COMMANDS

        #region Refrsh
        /// <summary>
        /// Calls SetStartSCAcq(true) on the controller for module9063Index and returns its
        /// ErrorType unchanged; no other state changes.
        /// </summary>
        public LVEmsGlobal.ErrorType Refresh()
        {
            LVModule m = LVSeriesCompensation.GetApp().Module;
            IFactory factory = m.AcqFactory;
            
            IEmsDaiController EmsDaiController = (IEmsDaiController)
            factory.GetMultiInstanceOf(typeof(IEmsDaiController), module9063Index);

            LVEmsGlobal.ErrorType ret = EmsDaiController.SetStartSCAcq(true);

            return ret;
        }
        

       
        #endregion

        #region WriteMeterSetting

        /// <summary>
        /// Sends one meter's input selection to the controller, addressed by the meter's place in
        /// the collection. An active meter sends the inputs its functions require and an inactive
        /// one sends an empty list; for example, deactivating M8 calls SetSCInputs(7, empty list).
        /// Only the Active name is handled, and any other name does nothing.
        /// </summary>
        public void WriteMeterSetting(int meterIndex, string settingName)
        {
            ArrayList inputs = new ArrayList();
            IFactory factory = LVSeriesCompensation.GetApp().Module.AcqFactory;
            IEmsDaiController EmsDaiController = (IEmsDaiController)
                factory.GetMultiInstanceOf(typeof(IEmsDaiController), module9063Index);

            // An unknown meter Id maps to -1 in MeterIndex and ends here without a write, although
            // the controller lookup above has already run.
            if (meterIndex < 0 || meterIndex >= metersCollection.Count)
            {
                return;
            }
            switch (settingName)
            {
                case "Active":


                    if (metersCollection[meterIndex].Active)
                        inputs = metersCollection[meterIndex].Functions.GetRequiredInputs(); 
                    else
                        inputs = new ArrayList();
                    EmsDaiController.SetSCInputs(meterIndex, inputs);

                    break;

                default:
                    break;
            }
        }
        #endregion

        #region WriteSetting
        public override void WriteSetting(string name)
        {
            IFactory factory = LVSeriesCompensation.GetApp().Module.AcqFactory;
            IEmsDaiController EmsDaiController = (IEmsDaiController)
                factory.GetMultiInstanceOf(typeof(IEmsDaiController), module9063Index);

           

            switch (name)
            {
                case "SamplingWindow":

                    // Each choice keeps 128 samples per cycle: 256 over 2 cycles, 1024 over 8, and
                    // 2048 over 16.
                    switch (samplingWindow)
                    {
                        case (int)LVEmsGlobal.SamplingWindow.SW_AUTO:
                            EmsDaiController.SetSCNbSamplePerInput(256);   
                            EmsDaiController.SetSCNbCycles(2);
                            break;
                        case (int)LVEmsGlobal.SamplingWindow.SW_USER_INPUT:
                            EmsDaiController.SetSCNbSamplePerInput(1024);                       
                            EmsDaiController.SetSCNbCycles(8);                           
                            break;
                        case (int)LVEmsGlobal.SamplingWindow.SW_WHOLE_CYCLE:
                            EmsDaiController.SetSCNbSamplePerInput(2048);                          
                            EmsDaiController.SetSCNbCycles(16);                           
                            break;
                        default:
                            break;
                    }
                    
                    break;
                case "FundamentalFreq":
                    // Sends the stored frequency, 60 unless changed, with the first argument fixed
                    // at 8.
                    EmsDaiController.SetBaseFrequency(8, fundamentalFreq);
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region WriteAllSettings

        /// <summary>
        /// Writes the general settings first, then the Active state of every meter in collection
        /// order; each call looks the controller up again.
        /// </summary>
        public override void WriteAllSettings()
        {
            WriteSetting("SamplingWindow");
            WriteSetting("FundamentalFreq");
            for (int i = 0; i < metersCollection.Count; i++)
            {
                WriteMeterSetting(i,"Active");
            }
        }
        #endregion

        #region SetModule9063Index
        public void SetModule9063Index(int index)
        {
            module9063Index = index;
        }
        #endregion

        #endregion

        #region Private Methods

        private void SubscribeMeters()
        {
            for (int i = 0; i < metersCollection.Count; i++)
            {
                // Only each meter's Active setting is wired; no other meter property is written to
                // the controller from this class. A meter kept from an earlier collection is wired once.
                metersCollection[i]["Active"].SettingsChanged -= new SettingsHandler(OnSettingsChanged);
                metersCollection[i]["Active"].SettingsChanged += new SettingsHandler(OnSettingsChanged);
            }
        }

        /// <summary>
        /// Init Settings of all the meters contained in the instrument
        /// </summary>
        private void InitSettings()
        {
            // Clearing first means every call leaves exactly the twelve meters built below,
            // whatever the collection held before.
            metersCollection.Clear();
            MeterSettings meterSettings;
            LVMeterEmsType emsMeterType;


            #region InitMeters
            #region Meter 1
            // Each meter is placed at Position (x, y), and its index is y * 4 + x: rows 0, 1 and 2
            // hold M1 to M4, M5 to M8 and M9 to M12.
            emsMeterType = new LVMeterEmsType("Line 1 P", 3, new LVMeterPowerFunction());
            meterSettings = new MeterSettings(emsMeterType, "M1");
            // The function ID is set before the GetCurrentFunction calls that follow, so the type,
            // mode and unit settings are made after the function choice.
            meterSettings.Functions.CurrentFunctionID = 0;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 0;
            meterSettings.MeterDescription = Resources.Translation.Strings.Line1P;
            meterSettings.Position = new Point(0, 0);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 2
            emsMeterType = new LVMeterEmsType("Line 1 Q", 3, new LVMeterPowerFunction());
            meterSettings = new MeterSettings(emsMeterType, "M2");
            meterSettings.Functions.CurrentFunctionID = 0;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 1;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 0;
            meterSettings.MeterDescription = Resources.Translation.Strings.Line1Q;
            meterSettings.Position = new Point(1, 0);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 3
            // Current and voltage functions get samplingWindow as it is when this runs. When
            // called from the constructor, that is the int default 0, since no setter has run yet.
            emsMeterType = new LVMeterEmsType("Line 1 I", 2, new LVMeterCurrentFunction(samplingWindow));
            meterSettings = new MeterSettings(emsMeterType, "M3");
            meterSettings.Functions.CurrentFunctionID = 0;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 1;
            meterSettings.MeterDescription = Resources.Translation.Strings.Line1I;
            meterSettings.Position = new Point(2, 0);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 4
            emsMeterType = new LVMeterEmsType("Sender E", 1, new LVMeterVoltageFunction(samplingWindow));
            meterSettings = new MeterSettings(emsMeterType, "M4");
            meterSettings.Functions.CurrentFunctionID = 0;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 1;
            meterSettings.MeterDescription = Resources.Translation.Strings.SenderE;
            meterSettings.Position = new Point(3, 0);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 5
            emsMeterType = new LVMeterEmsType("Line 2 P", 3, new LVMeterPowerFunction());
            meterSettings = new MeterSettings(emsMeterType, "M5");
            meterSettings.Functions.CurrentFunctionID = 1;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 0;
            meterSettings.MeterDescription = Resources.Translation.Strings.Line2P;
            meterSettings.Position = new Point(0, 1);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 6
            emsMeterType = new LVMeterEmsType("Line 2 Q", 3, new LVMeterPowerFunction());
            meterSettings = new MeterSettings(emsMeterType, "M6");
            meterSettings.Functions.CurrentFunctionID = 1;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 1;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 0;
            meterSettings.MeterDescription = Resources.Translation.Strings.Line2Q;
            meterSettings.Position = new Point(1, 1);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 7
            emsMeterType = new LVMeterEmsType("Line 2 I", 2, new LVMeterCurrentFunction(samplingWindow));
            meterSettings = new MeterSettings(emsMeterType, "M7");
            meterSettings.Functions.CurrentFunctionID = 1;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 1;
            meterSettings.MeterDescription = Resources.Translation.Strings.Line2I;
            meterSettings.Position = new Point(2, 1);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 8
            // Unlike the other meters, the phase meter sets no CurrentModeIndex and keeps whatever
            // its function starts with.
            emsMeterType = new LVMeterEmsType("Phase", 14, new LVMeterPhaseShiftFunction());
            meterSettings = new MeterSettings(emsMeterType, "M8");
            meterSettings.Functions.CurrentFunctionID = 5;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 0;
            meterSettings.MeterDescription = Resources.Translation.Strings.Phase;
            meterSettings.Position = new Point(3, 1);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 9
            emsMeterType = new LVMeterEmsType("Receiver P", 3, new LVMeterPowerFunction());
            meterSettings = new MeterSettings(emsMeterType, "M9");
            meterSettings.Functions.CurrentFunctionID = 2;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 1;
            meterSettings.MeterDescription = Resources.Translation.Strings.ReceiverP;
            meterSettings.Position = new Point(0, 2);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 10
            emsMeterType = new LVMeterEmsType("Receiver Q", 3, new LVMeterPowerFunction());
            meterSettings = new MeterSettings(emsMeterType, "M10");
            meterSettings.Functions.CurrentFunctionID = 2;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 1;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 0;
            meterSettings.MeterDescription = Resources.Translation.Strings.ReceiverQ;
            meterSettings.Position = new Point(1, 2);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 11
            emsMeterType = new LVMeterEmsType("Receiver I", 2, new LVMeterCurrentFunction(samplingWindow));
            meterSettings = new MeterSettings(emsMeterType, "M11");
            meterSettings.Functions.CurrentFunctionID = 2;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 2;
            meterSettings.MeterDescription = Resources.Translation.Strings.ReceiverI;
            meterSettings.Position = new Point(2, 2);
            metersCollection.Add(meterSettings);
            #endregion
            #region Meter 12
            emsMeterType = new LVMeterEmsType("Receiver E", 1, new LVMeterVoltageFunction(samplingWindow));
            meterSettings = new MeterSettings(emsMeterType, "M12");
            meterSettings.Functions.CurrentFunctionID = 2;
            meterSettings.Functions.GetCurrentFunction().Modes.CurrentType = DeviceType.AC;
            meterSettings.Functions.GetCurrentFunction().CurrentModeIndex = 0;
            meterSettings.Functions.GetCurrentFunction().CurrentUnitsIndex = 1;
            meterSettings.MeterDescription = Resources.Translation.Strings.ReceiverE;
            meterSettings.Position = new Point(3, 2);
            metersCollection.Add(meterSettings);
            #endregion
            #endregion
            // Wiring after all twelve meters are added covers the whole rebuilt collection in one
            // pass.
            SubscribeMeters();
        }
        #endregion
        /// <summary>
        /// Defaults to 0 here, unlike the module's -1; every controller lookup in this class uses
        /// it.
        /// </summary>
        private int module9063Index;

        #region OnSettingsChanged
        /// <summary>
        /// Writes the changed setting to the acquisition device.
        /// </summary>
        private void OnSettingsChanged(object obj, SettingEventArgs args)
        {
            MeterSettings setting = null;
            // IsAssignableFrom is called on the sender's type. It is true when the sender is
            // exactly a MeterSettings or one of its base types; otherwise setting stays null.
            if (obj.GetType().IsAssignableFrom(typeof(MeterSettings)))
            {
                setting = (MeterSettings)obj;
            }
            switch (args.Setting.Name)
            {
               
                case "Active":
                    // The Active case reads setting.Id, so it relies on the sender being the
                    // meter. MeterIndex turns that Id into the collection position
                    // WriteMeterSetting expects.
                    WriteMeterSetting(this.MeterIndex(setting.Id), args.Setting.Name);
                    break;
                case "SamplingWindow":
                // Both general settings share one write path, keyed by name.
                case "FundamentalFreq":

                    WriteSetting(args.Setting.Name);
                    break;

                default:
                    break;
            }
        }
        #endregion

        #region MeterIndex
        /// <summary>
        /// A linear search that returns the first meter with a matching Id, or -1 when none
        /// matches.
        /// </summary>
        int MeterIndex(string id)
        {
            for (int i = 0; i < metersCollection.Count; i++)
            {
                if (metersCollection[i].Id == id)
                {
                    return i;
                }
            }

            return -1;
        }
        #endregion

        #region attributes

        #region RefreshModeEnum
        public enum RefreshEnum
        {
            Stopped,
            ContinuousRefresh
        };
        #endregion

        #region float settings
        /// <summary>
        /// 60 lies inside the 9.77 to 175.0 span carried by the FundamentalFreq attribute.
        /// </summary>
        private Single fundamentalFreq = 60.0f;
        #endregion

        #region int settings
        private Int32 samplingWindow;
        #endregion

        #region RefreshMode Setting

        /// <summary>
        /// Stopped is the enum's first value, so refreshMode starts as Stopped.
        /// </summary>
        private RefreshEnum refreshMode;

        #endregion


        #region SettingCollections
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so the first
        /// InitSettings call can Clear it.
        /// </summary>
        private SettingCollection<MeterSettings> metersCollection = new SettingCollection<MeterSettings>();
        #endregion

        #endregion
    }
}
