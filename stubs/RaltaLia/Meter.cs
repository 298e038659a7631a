// Stand-in for the maker's meter control, written from the instrument's calls: a meter's face
// (name, description, value with its precision and unit, mode, AC/DC, analog bar, clipping mark,
// dimmed when inactive) and its right-click menu for Active, AC/DC and the analog range.
using System;
using System.Drawing;
using System.Windows.Forms;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms;
using RaltaLia.Windows.Forms.Meter;

namespace RaltaLia.Windows.Forms.Meter
{
    public enum DeviceType
    {
        AC,
        DC
    }

    /// <summary>Full scale of a meter's analog bar.</summary>
    public enum Range
    {
        _1 = 1,
        _5 = 5,
        _10 = 10,
        _50 = 50,
        _100 = 100,
        _500 = 500,
        _1000 = 1000,
        _5000 = 5000
    }

    public delegate void MeterSettingChangedHandler(object sender, MeterEventArgs e);
}

namespace RaltaLia
{
    public class Meter : UserControl
    {
        private double value;
        private string precision = "#0.000";
        private bool clipping;
        private bool active = true;
        private Range analogRange = Range._50;
        private LVMeterType meterType;
        private readonly MenuItem activeItem;
        private readonly MenuItem acItem;
        private readonly MenuItem dcItem;
        private readonly MenuItem rangeItem;

        public event MeterSettingChangedHandler MeterSettingChanged;

        public Meter()
        {
            Size = new Size(115, 115);
            Margin = new Padding(0);
            BackColor = Color.Black;
            DoubleBuffered = true;
            activeItem = new MenuItem("Active", (sender, e) => Change(() => Active = !Active));
            acItem = new MenuItem("AC", (sender, e) => Change(() => SetType(DeviceType.AC)));
            dcItem = new MenuItem("DC", (sender, e) => Change(() => SetType(DeviceType.DC)));
            rangeItem = new MenuItem("Analog Range");
            foreach (Range range in Enum.GetValues(typeof(Range)))
            {
                Range r = range;
                rangeItem.MenuItems.Add(new MenuItem(((int)r).ToString(), (sender, e) => Change(() => AnalogRange = r)));
            }
            ContextMenu = new ContextMenu(new[] { activeItem, new MenuItem("-"), acItem, dcItem, new MenuItem("-"), rangeItem });
            ContextMenu.Popup += (sender, e) =>
            {
                activeItem.Checked = Active;
                acItem.Checked = DisplayType == DeviceType.AC;
                dcItem.Checked = DisplayType == DeviceType.DC;
                foreach (MenuItem item in rangeItem.MenuItems)
                {
                    item.Checked = item.Text == ((int)AnalogRange).ToString();
                }
            };
        }

        public string MeterName { get; set; }
        public string Description { get; set; }
        public DeviceType DisplayType { get; set; }

        /// <summary>False keeps the measured function fixed: the menu offers no function to pick.</summary>
        public bool IsEditable { get; set; }

        public LVMeterType MeterType
        {
            get { return meterType; }
            set { meterType = value; Redraw(); }
        }

        /// <summary>The modes of the meter's current function.</summary>
        public LVMeterModes Modes
        {
            get { return meterType == null ? null : meterType.Functions.GetCurrentFunction().Modes; }
        }

        public bool Active
        {
            get { return active; }
            set { active = value; Redraw(); }
        }

        public Range AnalogRange
        {
            get { return analogRange; }
            set { analogRange = value; Redraw(); }
        }

        public double Value
        {
            get { return value; }
            set { this.value = value; Redraw(); }
        }

        /// <summary>The format of the value shown, such as "#0.00".</summary>
        public string Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        public bool Clipping
        {
            get { return clipping; }
            set { clipping = value; }
        }

        private void SetType(DeviceType type)
        {
            DisplayType = type;
            if (Modes != null)
            {
                Modes.CurrentType = type;
            }
        }

        private void Change(Action change)
        {
            change();
            Redraw();
            MeterSettingChanged?.Invoke(this, new MeterEventArgs());
        }

        /// <summary>Repaints from any thread.</summary>
        private void Redraw()
        {
            if (IsHandleCreated && InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(Invalidate));
            }
            else
            {
                Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Color face = active ? Color.Lime : Color.DimGray;
            using (Font small = new Font(FontFamily.GenericSansSerif, 7.5f))
            using (Font big = new Font(FontFamily.GenericSansSerif, 15f, FontStyle.Bold))
            using (Brush brush = new SolidBrush(face))
            using (Pen pen = new Pen(face))
            {
                g.DrawRectangle(pen, 1, 1, Width - 3, Height - 3);
                g.DrawString(MeterName, small, brush, 4, 4);
                g.DrawString(Description, small, brush, 4, 17);
                LVMeterModes modes = Modes;
                string unit = modes == null ? "" : modes.CurrentUnits.CurrentUnit;
                g.DrawString(value.ToString(precision) + " " + unit, big, brush, 4, 38);
                if (modes != null)
                {
                    g.DrawString(modes.CurrentMode, small, brush, 4, 68);
                }
                g.DrawString(DisplayType.ToString(), small, brush, Width - 26, 68);
                if (clipping)
                {
                    using (Brush red = new SolidBrush(Color.Red))
                    {
                        g.DrawString("CLIP", small, red, Width - 32, 4);
                    }
                }
                // Analog bar: the share of the range that the value fills, left to right.
                int barWidth = Width - 10;
                double share = Math.Min(1, Math.Abs(value) / (int)analogRange);
                g.DrawRectangle(pen, 4, Height - 22, barWidth, 12);
                g.FillRectangle(brush, 4, Height - 22, (float)(barWidth * share), 12);
            }
        }
    }
}
