using System;
using System.Collections.Generic;
using System.Drawing;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Windows.Forms.Meter;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
    /// <summary>
    /// The instrument's saved state, kept by the host: each meter's function and display, the
    /// sampling window, the fundamental frequency and the window location.
    /// </summary>
    [Serializable]
    public class LVSeriesCompensationSerializable : IEmsSerializable
    {
        public List<FunctionSerializable> Functions = new List<FunctionSerializable>();
        public int SamplingWindow;
        public float FundamentalFreq;
        public Point WindowLocation;
    }

    /// <summary>One meter's saved state.</summary>
    [Serializable]
    public class FunctionSerializable
    {
        public int MeterType;
        public DeviceType DeviceType;
        public int CurrentFunctionIndex;
        public int CurrentModeIndex;
        public int CurrentUnitIndex;
        public string Name;
        public Point Position;
        public bool Active;
        public int AnalogRange;
    }
}
