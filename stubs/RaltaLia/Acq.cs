// Stand-in for the maker's acquisition library (RaltaLia.Acq): the data batches, the provider
// that receives them in the acquisition server, and the client thread of the instrument.
using System;
using System.Collections.Generic;
using System.Threading;

namespace RaltaLia.Acq
{
    [Serializable]
    public abstract class LVAcqData
    {
    }

    /// <summary>
    /// One acquisition of the series compensation instrument: Samples[meter][k] holds the samples
    /// of the k-th input that the meter asked for (SetSCInputs), in that order.
    /// </summary>
    [Serializable]
    public class SeriesCompensationData : LVAcqData
    {
        public double[][][] Samples = new double[0][][];
        public int SamplingWindow;
        public int NbrPoints;
    }

    public interface IAcqDataProvider
    {
        /// <summary>Waits at most timeout ms for the next batch; an empty one when none came.</summary>
        LVAcqData[] WaitData(int timeout);
    }

    public delegate IAcqDataProvider InitializeAcq();
    public delegate void UpdateData(LVAcqData[] aData);

    /// <summary>
    /// Lives in the acquisition server; once InitDataReception names the data type and module index
    /// that it wants, it keeps the batches handed to it until the client takes them.
    /// </summary>
    public class LVBasicAcqDataProvider : MarshalByRefObject, IAcqDataProvider
    {
        private readonly Queue<LVAcqData[]> received = new Queue<LVAcqData[]>();

        public Type DataType { get; private set; }
        public int Index { get; private set; }

        public void InitDataReception(Type dataType, int index, int count)
        {
            DataType = dataType;
            Index = index;
        }

        public void Receive(LVAcqData[] batch)
        {
            lock (received)
            {
                received.Enqueue(batch);
                Monitor.PulseAll(received);
            }
        }

        public LVAcqData[] WaitData(int timeout)
        {
            lock (received)
            {
                if (received.Count == 0)
                {
                    Monitor.Wait(received, timeout);
                }
                return received.Count > 0 ? received.Dequeue() : new LVAcqData[0];
            }
        }

        public override object InitializeLifetimeService()
        {
            return null;
        }
    }

    /// <summary>
    /// The instrument's acquisition thread: gets its provider once, then hands every batch to
    /// UpdateData until StopThread.
    /// </summary>
    public class LVAcqClient
    {
        private readonly InitializeAcq initialize;
        private readonly UpdateData update;
        private readonly Thread thread;
        private volatile bool running;

        public LVAcqClient(InitializeAcq initialize, UpdateData update)
        {
            this.initialize = initialize;
            this.update = update;
            thread = new Thread(Run) { IsBackground = true, Name = "LVAcqClient" };
        }

        public void ResumeThread()
        {
            running = true;
            thread.Start();
        }

        public void StopThread()
        {
            running = false;
            if (thread.IsAlive && thread != Thread.CurrentThread)
            {
                thread.Join(2000);
            }
        }

        private void Run()
        {
            IAcqDataProvider provider = initialize();
            while (running)
            {
                LVAcqData[] batch = provider.WaitData(200);
                if (running && batch.Length > 0)
                {
                    update(batch);
                }
            }
        }
    }
}
