// Stand-in for the acquisition settings form of the maker's metering instrument
// (RaltaLia.Instruments.LVMetering), written from the steps that the series compensation's form
// overrides: a sampling window combo box, a fundamental frequency field, OK and Cancel.
using System;
using System.Drawing;
using System.Windows.Forms;
using RaltaLia.Windows.Forms;

namespace RaltaLia.Instruments.LVMetering
{
    public class LVMeteringAcqSettingsForm : Form
    {
        protected HelpProvider mHelpProvider = new HelpProvider();
        protected Button okButton = new Button();
        protected Button cancelButton = new Button();
        private readonly LVComboBox samplingWindowComboBox = new LVComboBox();
        private readonly TextBox fundamentalFTextBox = new TextBox();

        public LVMeteringAcqSettingsForm()
        {
            Text = "Acquisition Settings";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Controls.Add(new Label { Text = "Sampling Window", Location = new Point(12, 15), AutoSize = true });
            samplingWindowComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            samplingWindowComboBox.SetBounds(12, 35, 268, 21);
            Controls.Add(samplingWindowComboBox);
            Controls.Add(new Label { Text = "Fundamental Frequency (Hz)", Location = new Point(12, 68), AutoSize = true });
            fundamentalFTextBox.SetBounds(12, 88, 100, 20);
            Controls.Add(fundamentalFTextBox);
            okButton.Text = "OK";
            okButton.SetBounds(124, 124, 75, 23);
            okButton.Click += OnOk;
            Controls.Add(okButton);
            cancelButton.Text = "Cancel";
            cancelButton.SetBounds(205, 124, 75, 23);
            cancelButton.Click += OnCancel;
            Controls.Add(cancelButton);
            samplingWindowComboBox.SelectedIndexChanged += (sender, e) => samplingWindowComboBox_SelectedIndexChanged(sender, e);
            Initialize();
        }

        public LVComboBox SamplingWindowComboBox
        {
            get { return samplingWindowComboBox; }
        }

        public TextBox FundamentalFTextBox
        {
            get { return fundamentalFTextBox; }
        }

        public string FundamentalFreqText
        {
            get { return fundamentalFTextBox.Text; }
            set { fundamentalFTextBox.Text = value; }
        }

        /// <summary>Fills the form once, when it is built.</summary>
        protected virtual void Initialize()
        {
        }

        /// <summary>Keeps the form's values; false keeps the form open.</summary>
        protected virtual bool StoreSettings()
        {
            return true;
        }

        /// <summary>Puts back the values that the settings hold.</summary>
        protected virtual void ResetForm()
        {
        }

        protected virtual void samplingWindowComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        protected virtual void UpdateStatusBarModuleForm()
        {
        }

        private void OnOk(object sender, EventArgs e)
        {
            if (StoreSettings())
            {
                DialogResult = DialogResult.OK;
                Close();
                UpdateStatusBarModuleForm();
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            ResetForm();
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}

namespace RaltaLia.Instruments.LVMetering.Resources.Translation
{
    /// <summary>The metering library's text that the instrument reads.</summary>
    public static class Strings
    {
        public static string AcqSettingsMsgText
        {
            get { return "The fundamental frequency must be a number from 9.77 to 175.00 Hz."; }
        }
    }
}
