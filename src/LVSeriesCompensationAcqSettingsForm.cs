/*
 * Acquisition settings dialog that edits the sampling window and the fundamental frequency held in
 * the shared LVSeriesCompensation.SCSettings. Initialize fills the combo box, subscribes to
 * changes of both settings and loads their values. StoreSettings writes the dialog back, and
 * OnSettingChanged keeps it in step when a setting changes elsewhere. Choosing whole-cycle
 * sampling derives the frequency from the AC network of a DAI controller chosen by the module
 * index.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using RaltaLia.Localization;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms;
using RaltaLia.Instruments.LVMetering;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
	public class LVSeriesCompensationAcqSettingsForm : LVMeteringAcqSettingsForm
	{
        /// <summary>
        /// Selects which IEmsDaiController instance the factory returns; it is 0 until
        /// SetModule9063Index is called.
        /// </summary>
        private int module9063Index;

        #region Constructeurs et destructeur

        public LVSeriesCompensationAcqSettingsForm()
        {
            InitializeComponent();
        }

        public void SetModule9063Index(int index)
        {
            module9063Index = index;
        }
        #endregion

        #region Methods redefinition for 'AcqDAI.Settings' form

        protected override void Initialize()
        {
            LVSeriesCompensationSettings settings;

            settings = LVSeriesCompensation.SCSettings;

			// These three items must stay in the order of the SamplingWindow enum values, because
			// the combo index is converted to and from that enum by cast.
			this.SamplingWindowComboBox.Items.Clear();
			this.SamplingWindowComboBox.Items.Add(RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation.Strings.LKEY_1);
			this.SamplingWindowComboBox.Items.Add(RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation.Strings.LKEY_2);
			this.SamplingWindowComboBox.Items.Add(RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation.Strings.LKEY_3);

			settings["FundamentalFreq"].SettingsChanged += new RaltaLia.Settings.SettingsHandler(this.OnSettingChanged);
			settings["SamplingWindow"].SettingsChanged += new RaltaLia.Settings.SettingsHandler(this.OnSettingChanged);

            this.ResetForm();
        }

        protected override bool StoreSettings()
        {
            LVSeriesCompensationSettings settings;
			LVEmsGlobal.SamplingWindow window = LVEmsGlobal.SamplingWindow.SW_WHOLE_CYCLE;
            bool returnValue = true;

            settings = LVSeriesCompensation.SCSettings;

            // An index that matches no case, such as -1 with nothing selected, keeps the
            // whole-cycle default.
            switch (this.SamplingWindowComboBox.SelectedIndex)
            {
                case (int)LVEmsGlobal.SamplingWindow.SW_AUTO:
					window = LVEmsGlobal.SamplingWindow.SW_AUTO;
                    break;

                case (int)LVEmsGlobal.SamplingWindow.SW_USER_INPUT:
					window = LVEmsGlobal.SamplingWindow.SW_USER_INPUT;
                    break;

                case (int)LVEmsGlobal.SamplingWindow.SW_WHOLE_CYCLE:
					window = LVEmsGlobal.SamplingWindow.SW_WHOLE_CYCLE;
                    break;
            }
			// The sampling window is stored before the frequency is checked, so it is kept even
			// when this method returns false.
			settings["SamplingWindow"].Value = window;
			

            try
            {
                // Parsing uses the invariant culture, so "12.5" reads as 12.5 whatever the user's
                // locale. The value is stored only if it lies between Bottom and Up inclusive;
                // otherwise, or on a parse error, the message is shown and false is returned.
                float freq = float.Parse(this.FundamentalFreqText, System.Globalization.CultureInfo.InvariantCulture);
				if(freq >= (float)settings["FundamentalFreq"].Bottom && 
					freq <= (float)settings["FundamentalFreq"].Up)
				{
					settings["FundamentalFreq"].Value = float.Parse(this.FundamentalFreqText, 
						System.Globalization.CultureInfo.InvariantCulture);
				}
				else
				{
					System.Windows.Forms.MessageBox.Show(RaltaLia.Instruments.LVMetering.Resources.Translation.Strings.AcqSettingsMsgText, "LVDAC-EMS", 
						System.Windows.Forms.MessageBoxButtons.OK);
					returnValue = false;
				}
            }
			catch(Exception )
			{
				System.Windows.Forms.MessageBox.Show(RaltaLia.Instruments.LVMetering.Resources.Translation.Strings.AcqSettingsMsgText, "LVDAC-EMS", 
					System.Windows.Forms.MessageBoxButtons.OK);
				returnValue = false;
			}
			return returnValue;
        }

        protected override void ResetForm()
        {
            LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;

			this.SamplingWindowComboBox.SelectedIndex = settings.SamplingWindow;
			// "#.00" gives two decimals and no leading zero below one: 60 becomes "60.00" and 0.5
			// becomes ".50".
			this.FundamentalFreqText = settings.FundamentalFreq.ToString("#.00", System.Globalization.CultureInfo.InvariantCulture);
			this.Refresh();
        }

		protected override void samplingWindowComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			LVSeriesCompensation app = LVSeriesCompensation.GetApp();
			LVModule module = app.Module;
			IFactory factory = module.AcqFactory;
			// The controller is fetched on every selection change, but only the whole-cycle case
			// uses it.
			IEmsDaiController daiController = (IEmsDaiController)factory.GetMultiInstanceOf(typeof(IEmsDaiController), this.module9063Index);
            LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;

            switch (((LVComboBox)sender).SelectedIndex)
            {
				case (int)LVEmsGlobal.SamplingWindow.SW_USER_INPUT:
				case (int)LVEmsGlobal.SamplingWindow.SW_AUTO:
                    this.FundamentalFTextBox.Enabled = true;
                    break;

				case (int)LVEmsGlobal.SamplingWindow.SW_WHOLE_CYCLE:
					float freq;
					// Whole cycle fixes the frequency at 60 for LK_60HZ_ACN or LK_60DELTA and at
					// 50 otherwise, then raises it to Bottom if it is below. Only the lower bound
					// is applied: with a Bottom of 55 on a 50 Hz network, 55 is stored. The text
					// box is then disabled.
					if(daiController.GetACNetwork() == LVEmsGlobal.ACNetwork.LK_60HZ_ACN ||
						daiController.GetACNetwork() == LVEmsGlobal.ACNetwork.LK_60DELTA)
						freq = 60;
					else
						freq = 50;
					if(freq < (float)settings["FundamentalFreq"].Bottom)
						freq = (float)settings["FundamentalFreq"].Bottom;

					settings["FundamentalFreq"].Value = freq;
					this.FundamentalFreqText = freq.ToString("#.00", System.Globalization.CultureInfo.InvariantCulture);
                    this.FundamentalFTextBox.Enabled = false;
                    break;
            }
        }

		protected override void UpdateStatusBarModuleForm()
		{
			LVSeriesCompensation app = LVSeriesCompensation.GetApp();
            LVModule m = app.Module;
            LVSeriesCompensationModuleForm form = (LVSeriesCompensationModuleForm)m.ModuleForm;
            form.UpdateStatusBar();
		}

		private void OnSettingChanged(Object obj, RaltaLia.Settings.SettingEventArgs args)
		{
			LVSeriesCompensation app = LVSeriesCompensation.GetApp();
			LVModule m = app.Module;
			LVSeriesCompensationModuleForm form = (LVSeriesCompensationModuleForm)m.ModuleForm;
			// Each known setting name updates its control and the module form's status bar; other
			// names are ignored.
			switch(args.Setting.Name)
			{
				case "FundamentalFreq":
					this.FundamentalFreqText = ((float)args.Setting.Value).ToString("#.00", System.Globalization.CultureInfo.InvariantCulture);
					form.UpdateStatusBar();
					break;

				case "SamplingWindow":
					this.SamplingWindowComboBox.SelectedIndex = (int)args.Setting.Value;
					form.UpdateStatusBar();
					break;
			}
		}

        #endregion

		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// LVSeriesCompensationAcqSettingsForm
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(292, 159);
			this.Name = "LVSeriesCompensationAcqSettingsForm";
			this.mHelpProvider.SetShowHelp(this, true);
			this.ResumeLayout(false);

		}
	}
}
