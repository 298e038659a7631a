/*
 * Adapter for the main form that the factory hands to the host. Methods that touch the form check
 * InvokeRequired and, when called off the UI thread, re-run themselves on that thread through
 * Control.Invoke. Settings go through the module rather than the form.
 */
using System.Collections;
using System.Windows.Forms;
using RaltaLia.Localization;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
    class LVSeriesCompensationFormProxy : LVAppFormProxy
    {
        public LVSeriesCompensationFormProxy(Form f)
            : base (f)
        {
        }

		/// <summary>
		/// ReleaseParent is called on the form before LVThreadSafe closes it.
		/// </summary>
		public override void Close()
        {
            ((LVSeriesCompensationModuleForm)this.mInstrumentMainForm).ReleaseParent();
			LVThreadSafe.Close(this.mInstrumentMainForm);
        }

        public override void SetLanguage(string language)
        {
            if (this.mInstrumentMainForm.InvokeRequired)
            {
                this.mInstrumentMainForm.Invoke(new SetLanguageGoodThread(this.SetLanguage), new object[] { language });
            }
            else
            {
                // Does nothing once the instrument is closing; otherwise it switches the language
                // and stores it in the app settings under APP_LANGUAGE_NAME.
                if (!this.mInstrumentIsClosing)
                {
                    LVLanguage.SetLanguage(language);
                    LVApp app = LVSeriesCompensation.GetApp();
                    app.Settings[LVAppSettings.APP_LANGUAGE_NAME].Value = language;
                }
            }
        }

        public override void GetTableSetting(ref string instrument, ref string instrumentName, ref ArrayList setting)
        {
            if (this.mInstrumentMainForm.InvokeRequired)
            {
                // The ref values travel in an object array: Invoke runs the delegate with that
                // array as its arguments, and the ref results set on the UI thread come back in
                // the array, so they are copied out afterwards.
                object[] o = new object[3] { instrument, instrumentName, setting };
                this.mInstrumentMainForm.Invoke(new GetTableSettingThreadSafe(this.GetTableSetting), o);
                instrument = (string)o[0];
                instrumentName = (string)o[1];
                setting = (ArrayList)o[2];
            }
            else
            {
                ((LVSeriesCompensationModuleForm)this.mInstrumentMainForm).GetTableSetting(ref instrument, ref instrumentName, ref setting);
            }
        }

        public override void GetTableData(ref ArrayList data)
        {
            if (this.mInstrumentMainForm.InvokeRequired)
            {
                object[] o = new object[1] { data };
                this.mInstrumentMainForm.Invoke(new GetTableDataThreadSafe(this.GetTableData), o);
                // Same array round trip as GetTableSetting, for the single ref argument.
                data = (ArrayList)o[0];
            }
            else
            {
                ((LVSeriesCompensationModuleForm)this.mInstrumentMainForm).GetTableData(ref data);
            }
        }

        public override IEmsSerializable GetSettings()
        {
            LVSeriesCompensation app = LVSeriesCompensation.GetApp();
            LVSeriesCompensationModule m = app.Module;
            LVSeriesCompensationSerializable s = new LVSeriesCompensationSerializable();
            m.GetSettings(ref s);
            return s;
        }

        public override void SetSettings(IEmsSerializable deserialize, string daiVersion)
        {
            LVSeriesCompensation app = LVSeriesCompensation.GetApp();
            LVSeriesCompensationModule m = app.Module;
            // The cast requires an LVSeriesCompensationSerializable; any other IEmsSerializable
            // throws InvalidCastException.
            m.SetSettings((LVSeriesCompensationSerializable)deserialize);
        }

        public override void UnitsChanged(int unitsType)
        {
			if (this.mInstrumentMainForm.InvokeRequired)
			{
				this.mInstrumentMainForm.Invoke(new UnitsChangedThreadSafe(UnitsChanged), new object[] {unitsType});
			}
			else
			{
				((LVSeriesCompensationModuleForm)this.mInstrumentMainForm).UnitsChanged(unitsType);
			}
        }

        /// <summary>
        /// Unlike the methods above, these three call the form on whatever thread calls the proxy.
        /// </summary>
        public override void SetACNetwork(LVEmsGlobal.ACNetwork network)
        {
            ((LVSeriesCompensationModuleForm)this.mInstrumentMainForm).SetACNetwork(network);
        }

        public override void SetConnectionState(string serialNumber, LVEmsGlobal.ConnectionState state)
        {
            ((LVSeriesCompensationModuleForm)this.mInstrumentMainForm).SetConnectionState(serialNumber, state);
        }

        public override LVEmsGlobal.ConnectionState GetConnectionState()
        {
            return ((LVSeriesCompensationModuleForm)this.mInstrumentMainForm).GetConnectionState();
        }
    }
}
