// Stand-in for the host's acquisition server: the factory that it serves as LVDacEmsAcq.rem, the
// data acquisition interface (DAI) controller of each module index, and the DAI's input signals,
// which here come from an inputs file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using RaltaLia.Acq;
using RaltaLia.LVDacEms.LVEmsCommon;

namespace LVDacEms
{
    /// <summary>The DAI's inputs as the inputs file describes them.</summary>
    public class Inputs
    {
        public double Frequency = 60;
        public LVEmsGlobal.ACNetwork Network = LVEmsGlobal.ACNetwork.LK_60HZ_ACN;
        public string Serial = "";
        public int Capacity = 65536;
        public readonly double[] Rms = new double[6];
        public readonly double[] Phase = new double[6];

        /// <summary>Reads one setting a line: a name and its value(s); blank and # lines are skipped.</summary>
        public static Inputs Read(string path)
        {
            Inputs inputs = new Inputs();
            foreach (string line in File.ReadAllLines(path))
            {
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                int input = Array.IndexOf(LVEmsGlobal.InputNames, words[0]);
                if (input >= 0)
                {
                    inputs.Rms[input] = Number(words[1]);
                    inputs.Phase[input] = words.Length > 2 ? Number(words[2]) : 0;
                }
                else if (words[0] == "frequency") inputs.Frequency = Number(words[1]);
                else if (words[0] == "network") inputs.Network = (LVEmsGlobal.ACNetwork)Enum.Parse(typeof(LVEmsGlobal.ACNetwork), words[1]);
                else if (words[0] == "serial") inputs.Serial = words[1];
                else if (words[0] == "capacity") inputs.Capacity = (int)Number(words[1]);
                else throw new FormatException(path + ": unknown setting '" + words[0] + "'");
            }
            return inputs;
        }

        private static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// The DAI controller of one module index: keeps what the instrument writes and, on
    /// SetStartSCAcq, synthesises each meter's inputs and hands them to the index's providers.
    /// </summary>
    public class DaiController : MarshalByRefObject, IEmsDaiController
    {
        /// <summary>Peak that a voltage input (E1..E3) measures before it clips, in volts.</summary>
        public const double VoltageRangePeak = 800;
        /// <summary>Peak that a current input (I1..I3) measures before it clips, in amperes.</summary>
        public const double CurrentRangePeak = 40;

        private readonly int index;
        private readonly string inputsPath;
        private readonly SortedDictionary<int, int[]> meterInputs = new SortedDictionary<int, int[]>();
        private readonly List<LVBasicAcqDataProvider> providers = new List<LVBasicAcqDataProvider>();
        private readonly bool[] clipping = new bool[6];
        private Inputs inputs;
        private int samplesPerInput = 2048;
        private int cycles = 16;
        private double baseFrequency = 60;
        private double sampleFrequency;
        private double nominalFrequency;

        public DaiController(int index, string inputsPath)
        {
            this.index = index;
            this.inputsPath = inputsPath;
            inputs = Inputs.Read(inputsPath);
            Recompute();
        }

        public void AddProvider(LVBasicAcqDataProvider provider)
        {
            lock (this)
            {
                providers.Add(provider);
                Log("new data provider");
            }
        }

        public string GetModuleSerialNumber() { Log("GetModuleSerialNumber"); return inputs.Serial; }
        public LVEmsGlobal.ACNetwork GetACNetwork() { Log("GetACNetwork"); return inputs.Network; }
        public double GetSCSampleFrequency() { return sampleFrequency; }
        public int GetNbSamplePerInput() { return samplesPerInput; }
        public bool Clipping(int input) { lock (this) return clipping[input]; }

        public void SetSCInputs(int meterIndex, ArrayList list)
        {
            int[] copy = list.Cast<object>().Select(Convert.ToInt32).ToArray();
            lock (this)
            {
                meterInputs[meterIndex] = copy;
            }
            Log("SetSCInputs " + meterIndex + " [" + string.Join(" ", copy.Select(i => LVEmsGlobal.InputNames[i])) + "]");
        }

        public void SetSCNbSamplePerInput(int samples)
        {
            samplesPerInput = samples;
            Log("SetSCNbSamplePerInput " + samples);
        }

        public void SetSCNbCycles(int cycles)
        {
            this.cycles = cycles;
            Recompute();
            Log("SetSCNbCycles " + cycles + " (sample frequency " + Text(sampleFrequency) + ")");
        }

        public void SetBaseFrequency(int module, float frequency)
        {
            baseFrequency = frequency;
            Recompute();
            Log("SetBaseFrequency " + Text(frequency) + " (sample frequency " + Text(sampleFrequency) + ")");
        }

        public void SetSCSampleFrequency(double frequency)
        {
            sampleFrequency = frequency;
            Log("SetSCSampleFrequency " + Text(frequency));
        }

        public LVEmsGlobal.ErrorType SetStartSCAcq(bool start)
        {
            LVEmsGlobal.ErrorType result;
            lock (this)
            {
                try
                {
                    inputs = Inputs.Read(inputsPath);
                }
                catch (Exception e)
                {
                    Log("inputs file kept as it was: " + e.Message);
                }
                int n = meterInputs.Values.Sum(list => list.Length);
                if ((long)n * samplesPerInput > inputs.Capacity)
                {
                    result = LVEmsGlobal.ErrorType.LVACQ_AmpliTypeTooManySamples;
                }
                else if (sampleFrequency < nominalFrequency * (1 - 1e-9) && (long)n * 2048 <= inputs.Capacity)
                {
                    result = LVEmsGlobal.ErrorType.LVACQ_AmpliTypeMaxSampling;
                }
                else
                {
                    SeriesCompensationData data = Synthesise();
                    foreach (LVBasicAcqDataProvider provider in providers.Where(p => p.DataType == typeof(SeriesCompensationData)))
                    {
                        provider.Receive(new LVAcqData[] { data });
                    }
                    result = LVEmsGlobal.ErrorType.NoError;
                }
                Log("acquisition " + result.ToString().Replace("LVACQ_AmpliType", "") + " (" + n + " inputs x "
                    + samplesPerInput + " at " + Text(sampleFrequency) + " Hz)");
            }
            return result;
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }

        /// <summary>Each meter's inputs: sqrt(2) RMS sin(2 pi f t + phase), t = i / sample frequency.</summary>
        private SeriesCompensationData Synthesise()
        {
            int meters = meterInputs.Count == 0 ? 0 : meterInputs.Keys.Max() + 1;
            SeriesCompensationData data = new SeriesCompensationData { Samples = new double[meters][][] };
            Array.Clear(clipping, 0, clipping.Length);
            for (int meter = 0; meter < meters; meter++)
            {
                int[] list;
                meterInputs.TryGetValue(meter, out list);
                data.Samples[meter] = new double[list == null ? 0 : list.Length][];
                for (int k = 0; list != null && k < list.Length; k++)
                {
                    int input = list[k];
                    double peak = Math.Sqrt(2) * inputs.Rms[input];
                    double phase = inputs.Phase[input] * Math.PI / 180;
                    double[] samples = new double[samplesPerInput];
                    for (int i = 0; i < samplesPerInput; i++)
                    {
                        samples[i] = peak * Math.Sin(2 * Math.PI * inputs.Frequency * i / sampleFrequency + phase);
                    }
                    data.Samples[meter][k] = samples;
                    clipping[input] = peak > (input < 3 ? VoltageRangePeak : CurrentRangePeak);
                }
            }
            return data;
        }

        private void Recompute()
        {
            sampleFrequency = nominalFrequency = baseFrequency * samplesPerInput / cycles;
        }

        private void Log(string text)
        {
            Console.WriteLine("DAI " + index + ": " + text);
        }

        private static string Text(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>The acquisition server's factory, served as LVDacEmsAcq.rem.</summary>
    public class AcqFactory : MarshalByRefObject, RaltaLia.IFactory
    {
        private readonly Dictionary<int, DaiController> controllers = new Dictionary<int, DaiController>();
        private readonly string inputsPath;

        public AcqFactory(string inputsPath)
        {
            this.inputsPath = inputsPath;
        }

        public object CreateInstance(Type interfaceType, object[] args)
        {
            throw new NotSupportedException("LVDacEmsAcq makes no single-instance object");
        }

        public object CreateMultiInstance(Type type, int index, object[] args)
        {
            if (type != typeof(LVBasicAcqDataProvider))
            {
                throw new NotSupportedException("LVDacEmsAcq makes no " + type.FullName);
            }
            LVBasicAcqDataProvider provider = new LVBasicAcqDataProvider();
            ((DaiController)GetMultiInstanceOf(typeof(IEmsDaiController), index)).AddProvider(provider);
            return provider;
        }

        public object GetMultiInstanceOf(Type type, int index)
        {
            if (type != typeof(IEmsDaiController))
            {
                throw new NotSupportedException("LVDacEmsAcq keeps no " + type.FullName);
            }
            lock (controllers)
            {
                if (!controllers.ContainsKey(index))
                {
                    controllers[index] = new DaiController(index, inputsPath);
                }
                return controllers[index];
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }
}
