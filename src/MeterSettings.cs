/*
 * Holds one meter's settings: its LVMeterEmsType, name, description, grid position, active flag
 * and analog range. Functions reads straight through the current MeterType, so assigning a new
 * type also changes the functions that the settings class configures and queries. A new meter is
 * active, has an empty name and description, sits at position (0, 0) and uses Range._50.
 */
using System;
using System.Drawing;
using RaltaLia.Windows.Forms.Meter;
using RaltaLia.Settings;
using RaltaLia.Localization;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
    public class MeterSettings : ExpandableSetting
    {
        #region  Constructor
        public MeterSettings(LVMeterEmsType meterType, string meterName)
        {
            this.meterType = meterType;
            this.meterName = meterName;
        }

        #endregion

        #region Properties

        public string MeterName
        {
            get
            {
                return meterName;
            }

            set
            {
                meterName = value;
            }
        }

        #region FunctionsGS

        public LVMeterFunction Functions
        {
            get
            {
                // There is no null check, so a null meterType makes this throw
                // NullReferenceException.
                return meterType.Functions;
            }

           
        }
        #endregion

        #region MeterType
        public LVMeterEmsType MeterType
        {
            get
            {
                return meterType;
            }

            set
            {
                this.meterType = value;
            }
        }
        #endregion

        #region PositionSetting
        public Point Position
        {
            get
            {
                return position;
            }

            set
            {
                position = value;
            }
        }
        #endregion

        #region Active Settting
        /// <summary>
        /// WriteMeterSetting reads this flag to choose between the functions' required inputs and
        /// an empty input list. It starts true, so a new meter counts as active.
        /// </summary>
        public Boolean Active
        {
            get
            {
                return active;
            }

            set
            {
                active = value;
            }
        }
        #endregion

        #region  AnalogRange

        public Range AnalogRange
        {
            get
            {
                return this.analogRange;
            }

            set
            {
                this.analogRange = value;
            }
        }
        #endregion

        public string MeterDescription
        {
            get
            {
                return meterDescription;
            }

            set
            {
                meterDescription = value;
            }
        }

        #endregion Public Properties

        #region Attributes;
        private LVMeterEmsType meterType;
        private String meterName = "";
        private String meterDescription = "";
        /// <summary>
        /// new Point() is (0, 0).
        /// </summary>
        private Point position = new Point();
        private Boolean active = true;
        private Range analogRange = Range._50;



        #endregion  Attribites

    }
}
