// Stand-in for the maker's EMS common library (RaltaLia.LVDacEms.LVEmsCommon), written from the
// instrument's calls: the global enums, the DAI controller contract, and the meter functions that
// turn an acquisition's samples into values.
using System;
using System.Collections;
using System.Collections.Generic;
using RaltaLia.Acq;
using RaltaLia.Windows.Forms.Meter;

namespace RaltaLia.LVDacEms.LVEmsCommon
{
    public class LVEmsGlobal
    {
        public enum ErrorType
        {
            NoError,
            LVACQ_AmpliTypeTooManySamples,
            LVACQ_AmpliTypeMaxSampling,
            LVACQ_NotConnected
        }

        public enum ACNetwork
        {
            LK_60HZ_ACN,
            LK_50HZ_ACN,
            LK_60DELTA,
            LK_50DELTA
        }

        public enum ConnectionState
        {
            Unconnected,
            Connected
        }

        public enum SamplingWindow
        {
            SW_WHOLE_CYCLE = 0,
            SW_USER_INPUT = 1,
            SW_AUTO = 2,
            Auto = SW_AUTO
        }

        /// <summary>The DAI's inputs; an input's number is its index here.</summary>
        public static readonly string[] InputNames = { "E1", "E2", "E3", "I1", "I2", "I3" };

        /// <summary>Cycles of the fundamental in each sampling window.</summary>
        public static int Cycles(int samplingWindow)
        {
            return samplingWindow == 0 ? 16 : samplingWindow == 1 ? 8 : 2;
        }
    }

    /// <summary>Marks a saved state that the host keeps for an instrument.</summary>
    public interface IEmsSerializable
    {
    }

    /// <summary>The acquisition server's controller of one data acquisition interface.</summary>
    public interface IEmsDaiController
    {
        string GetModuleSerialNumber();
        LVEmsGlobal.ACNetwork GetACNetwork();
        void SetSCInputs(int meterIndex, ArrayList inputs);
        LVEmsGlobal.ErrorType SetStartSCAcq(bool start);
        void SetSCNbSamplePerInput(int samples);
        void SetSCNbCycles(int cycles);
        void SetBaseFrequency(int module, float frequency);
        void SetSCSampleFrequency(double frequency);
        double GetSCSampleFrequency();
        int GetNbSamplePerInput();
        bool Clipping(int input);
    }

    /// <summary>A meter's unit in one mode, with the scale from the base unit.</summary>
    public class LVMeterUnits
    {
        private readonly string unit;

        public LVMeterUnits(string unit)
        {
            this.unit = unit;
        }

        public string CurrentUnit
        {
            get { return unit; }
        }

        public string CurrentSingleUnit
        {
            get { return unit; }
        }
    }

    /// <summary>
    /// What a meter shows: AC or DC, its mode (for instance P or Q) and its unit; the units of
    /// every mode share one list of scales, chosen by UnitsIndex.
    /// </summary>
    public class LVMeterModes
    {
        private readonly string[] modes;
        private readonly string[][] units;
        private readonly double[] scales;

        public LVMeterModes(string[] modes, string[][] units, double[] scales)
        {
            this.modes = modes;
            this.units = units;
            this.scales = scales;
        }

        public DeviceType CurrentType { get; set; }
        public int ModeIndex { get; set; }
        public int UnitsIndex { get; set; }

        public string CurrentMode
        {
            get { return modes[ModeIndex]; }
        }

        public LVMeterUnits CurrentUnits
        {
            get { return new LVMeterUnits(units[ModeIndex][UnitsIndex]); }
        }

        public double Scale
        {
            get { return scales[UnitsIndex]; }
        }
    }

    /// <summary>One measure of a function, such as the power of line 1, from its inputs.</summary>
    public class LVMeterSubFunction
    {
        public LVMeterSubFunction(int id, string name, LVMeterModes modes, params int[] inputs)
        {
            ID = id;
            Name = name;
            Modes = modes;
            Inputs = inputs;
        }

        public int ID { get; private set; }
        public string Name { get; private set; }
        public LVMeterModes Modes { get; set; }
        public int[] Inputs { get; private set; }

        public int CurrentModeIndex
        {
            get { return Modes.ModeIndex; }
            set { Modes.ModeIndex = value; }
        }

        public int CurrentUnitsIndex
        {
            get { return Modes.UnitsIndex; }
            set { Modes.UnitsIndex = value; }
        }
    }

    /// <summary>A kind of measure with its sub-functions, one of which is current.</summary>
    public abstract class LVMeterFunction
    {
        protected readonly List<LVMeterSubFunction> functions = new List<LVMeterSubFunction>();

        public int CurrentFunctionIndex { get; set; }

        public int CurrentFunctionID
        {
            get { return GetCurrentFunction().ID; }
            set { CurrentFunctionIndex = functions.FindIndex(f => f.ID == value); }
        }

        public LVMeterSubFunction GetCurrentFunction()
        {
            return functions[CurrentFunctionIndex];
        }

        public ArrayList GetRequiredInputs()
        {
            return new ArrayList(GetCurrentFunction().Inputs);
        }

        /// <summary>
        /// The current sub-function's value from the meter's samples, in its unit; 0 when the
        /// acquisition holds no samples for the meter (it was inactive then).
        /// </summary>
        public double CalculateCurrentFunction(int meterIndex, LVAcqData data)
        {
            SeriesCompensationData scData = (SeriesCompensationData)data;
            LVMeterSubFunction function = GetCurrentFunction();
            if (meterIndex >= scData.Samples.Length || scData.Samples[meterIndex].Length < function.Inputs.Length)
            {
                return 0;
            }
            return Calculate(function, scData.Samples[meterIndex], scData) * function.Modes.Scale;
        }

        protected abstract double Calculate(LVMeterSubFunction function, double[][] samples, SeriesCompensationData data);

        protected static double Mean(double[] samples, int count)
        {
            double sum = 0;
            for (int n = 0; n < count; n++)
            {
                sum += samples[n];
            }
            return sum / count;
        }

        protected static double Rms(double[] samples, int count)
        {
            double sum = 0;
            for (int n = 0; n < count; n++)
            {
                sum += samples[n] * samples[n];
            }
            return Math.Sqrt(sum / count);
        }

        /// <summary>Samples used: the window's NbrPoints, or fewer when fewer came.</summary>
        protected static int Count(double[] samples, SeriesCompensationData data)
        {
            return data.NbrPoints > 0 ? Math.Min(data.NbrPoints, samples.Length) : samples.Length;
        }

        /// <summary>
        /// The fundamental's phasor (RMS magnitude; real and imaginary parts) over the window,
        /// whose samples hold the window's number of cycles.
        /// </summary>
        protected static void Phasor(double[] samples, SeriesCompensationData data, out double re, out double im)
        {
            int count = Count(samples, data);
            int cycles = LVEmsGlobal.Cycles(data.SamplingWindow);
            re = 0;
            im = 0;
            for (int n = 0; n < count; n++)
            {
                double angle = 2 * Math.PI * cycles * n / count;
                re += samples[n] * Math.Cos(angle);
                im -= samples[n] * Math.Sin(angle);
            }
            re *= Math.Sqrt(2) / count;
            im *= Math.Sqrt(2) / count;
        }
    }

    public abstract class LVMeterEmsFunction : LVMeterFunction
    {
        protected static LVMeterModes Modes(string mode, string unit)
        {
            return new LVMeterModes(new[] { mode },
                new[] { new[] { "m" + unit, unit, "k" + unit } }, new[] { 1000.0, 1.0, 0.001 });
        }
    }

    /// <summary>RMS (AC) or mean (DC) of one input.</summary>
    public abstract class LVMeterInputFunction : LVMeterEmsFunction
    {
        protected override double Calculate(LVMeterSubFunction function, double[][] samples, SeriesCompensationData data)
        {
            int count = Count(samples[0], data);
            return function.Modes.CurrentType == DeviceType.DC ? Mean(samples[0], count) : Rms(samples[0], count);
        }
    }

    public class LVMeterVoltageFunction : LVMeterInputFunction
    {
        public LVMeterVoltageFunction(int samplingWindow)
        {
            functions.Add(new LVMeterSubFunction(0, "E1", Modes("E", "V"), 0));
            functions.Add(new LVMeterSubFunction(1, "E2", Modes("E", "V"), 1));
            functions.Add(new LVMeterSubFunction(2, "E3", Modes("E", "V"), 2));
        }
    }

    public class LVMeterCurrentFunction : LVMeterInputFunction
    {
        public LVMeterCurrentFunction(int samplingWindow)
        {
            functions.Add(new LVMeterSubFunction(0, "I1", Modes("I", "A"), 3));
            functions.Add(new LVMeterSubFunction(1, "I2", Modes("I", "A"), 4));
            functions.Add(new LVMeterSubFunction(2, "I3", Modes("I", "A"), 5));
        }
    }

    /// <summary>
    /// Active (mode 0) and reactive (mode 1) power of a line from the fundamental phasors of its
    /// voltage and current; in DC, the mean of the voltage times the current.
    /// </summary>
    public class LVMeterPowerFunction : LVMeterEmsFunction
    {
        public LVMeterPowerFunction()
        {
            functions.Add(new LVMeterSubFunction(0, "PQS1", PowerModes(), 0, 3));
            functions.Add(new LVMeterSubFunction(1, "PQS2", PowerModes(), 1, 4));
            functions.Add(new LVMeterSubFunction(2, "PQS3", PowerModes(), 2, 5));
        }

        private static LVMeterModes PowerModes()
        {
            return new LVMeterModes(new[] { "P", "Q" },
                new[] { new[] { "W", "kW", "MW" }, new[] { "var", "kvar", "Mvar" } }, new[] { 1.0, 0.001, 0.000001 });
        }

        protected override double Calculate(LVMeterSubFunction function, double[][] samples, SeriesCompensationData data)
        {
            if (function.Modes.CurrentType == DeviceType.DC)
            {
                return function.CurrentModeIndex == 0
                    ? Mean(samples[0], Count(samples[0], data)) * Mean(samples[1], Count(samples[1], data)) : 0;
            }
            double eRe, eIm, iRe, iIm;
            Phasor(samples[0], data, out eRe, out eIm);
            Phasor(samples[1], data, out iRe, out iIm);
            // S = E times the conjugate of I: P its real part, Q its imaginary part.
            return function.CurrentModeIndex == 0 ? eRe * iRe + eIm * iIm : eIm * iRe - eRe * iIm;
        }
    }

    /// <summary>Phase of one voltage's fundamental against another's, in degrees.</summary>
    public class LVMeterPhaseShiftFunction : LVMeterEmsFunction
    {
        public LVMeterPhaseShiftFunction()
        {
            functions.Add(new LVMeterSubFunction(5, "E3/E1",
                new LVMeterModes(new[] { "PS" }, new[] { new[] { "deg" } }, new[] { 1.0 }), 0, 2));
        }

        protected override double Calculate(LVMeterSubFunction function, double[][] samples, SeriesCompensationData data)
        {
            double refRe, refIm, re, im;
            Phasor(samples[0], data, out refRe, out refIm);
            Phasor(samples[1], data, out re, out im);
            double degrees = (Math.Atan2(im, re) - Math.Atan2(refIm, refRe)) * 180 / Math.PI;
            return degrees > 180 ? degrees - 360 : degrees <= -180 ? degrees + 360 : degrees;
        }
    }

    /// <summary>A meter's type: its name, type id and function.</summary>
    public class LVMeterType
    {
        public LVMeterType(string name, int meterTypeID, LVMeterFunction functions)
        {
            Name = name;
            MeterTypeID = meterTypeID;
            Functions = functions;
        }

        public string Name { get; private set; }
        public int MeterTypeID { get; private set; }
        public LVMeterFunction Functions { get; private set; }
    }

    public class LVMeterEmsType : LVMeterType
    {
        public LVMeterEmsType(string name, int meterTypeID, LVMeterEmsFunction functions)
            : base(name, meterTypeID, functions)
        {
        }
    }

    public static class FunctionHelper
    {
        /// <summary>The function of a meter type id: 1 voltage, 2 current, 3 power, 14 phase shift.</summary>
        public static LVMeterEmsFunction Create(int meterTypeID, int samplingWindow)
        {
            switch (meterTypeID)
            {
                case 1: return new LVMeterVoltageFunction(samplingWindow);
                case 2: return new LVMeterCurrentFunction(samplingWindow);
                case 3: return new LVMeterPowerFunction();
                case 14: return new LVMeterPhaseShiftFunction();
                default: throw new ArgumentException("Unknown meter type " + meterTypeID);
            }
        }
    }
}

namespace RaltaLia.LVDacEms.LVEmsCommon.Resources.Translation
{
    /// <summary>The library's texts that the instrument reads: the three sampling windows.</summary>
    public static class Strings
    {
        public static string LKEY_1 { get { return "Whole Cycle"; } }
        public static string LKEY_2 { get { return "User Input"; } }
        public static string LKEY_3 { get { return "Auto"; } }
    }
}
