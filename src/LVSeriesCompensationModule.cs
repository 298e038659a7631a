/*
 * Hosts the series compensation instrument as a module: the constructor gets a remote factory
 * proxy from a local TCP port, Initialize adds the module form, and StartThreads starts an
 * acquisition client. That client is handed InitializeData and UpdateData as callbacks.
 * InitializeData builds a data provider for the index given to SetModule9063Index, and UpdateData
 * passes the first received SeriesCompensationData to the form. Set the index before StartThreads,
 * since it stays -1 until then. Dispose stops the client thread when one was started.
 */
using System;
using RaltaLia;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Acq;
using RaltaLia.AcqInterfaces;

using RaltaLia.LVDacEms;
using RaltaLia.Windows.Forms.Meter;
using RaltaLia.Windows.Forms;
using RaltaLia.Settings;


namespace RaltaLia.Instruments.LVSeriesCompensation
{
    public class LVSeriesCompensationModule : LVModule, IInitializable
    {
        #region Constructor
        public LVSeriesCompensationModule(IntPtr hParent, int port)
        {
            mParentWindow = hParent;
            

            mAcqFactory = (IFactory)Activator.GetObject(typeof(IFactory), "tcp://localhost:" + port + "/LVDacEmsAcq.rem");
        }
        #endregion

        #region Destructor

        public override void Dispose()
        {
            // acqClient stays null until StartThreads runs, so disposing a module that was never
            // started skips the stop.
            if (acqClient != null)
            {
                acqClient.StopThread();
            }
            base.Dispose();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Initialize the module.
        /// </summary>
        public int Initialize()
        {
            

            this.Controls.Add(new LVSeriesCompensationModuleForm(mParentWindow));
          
            
            return 0;
        }

        /// <summary>
        /// Get Compensation settings.
        /// 
        /// </summary>
        /// <param name="serialize">Serializable LVSeriesCompensation</param>
        public void GetSettings(ref LVSeriesCompensationSerializable serialize)
        {
            // The helper's constructor does all the work on the ref argument, and the helper
            // instance itself is not kept.
            new LVSeriesCompensationHelper(ref serialize);       
        }

        /// <summary>
        /// Set Settings to the Module.
        /// </summary>
        /// <param name="deserialize">Serializable LVSeriesCompensation</param>
        public void SetSettings(LVSeriesCompensationSerializable deserialize)
        {
            new LVSeriesCompensationHelper(deserialize);
        }

        

        /// <summary>
        /// Begin acquisition for all modules.
        /// </summary>
        public void StartThreads()
        {

            acqClient = new LVAcqClient(new InitializeAcq(this.InitializeData), new UpdateData(this.UpdateData));
            acqClient.ResumeThread();
        }
        public override void StartInstrument(Type instrument)
        {
            
        }
        public void SetModule9063Index(int index)
        {
            module9063Index = index;
        }
        #endregion

        #region Protected methods
        protected IAcqDataProvider InitializeData()
        {
            //Get the LVSeriesCompensation, to get the AcqFactory
            LVSeriesCompensation curApp = (LVSeriesCompensation)LVApp.GetApp(typeof(LVSeriesCompensation));

            LVBasicAcqDataProvider acqDataProvider = null;

            IFactory factory = curApp.AcqFactory;
            // The same index picks both the provider instance and the data stream. Reception is
            // typed as SeriesCompensationData, the type UpdateData casts to.
            acqDataProvider = (LVBasicAcqDataProvider)factory.CreateMultiInstance(typeof(LVBasicAcqDataProvider), module9063Index, null);            acqDataProvider.InitDataReception(typeof(SeriesCompensationData), module9063Index, 1);
            
            return acqDataProvider;
        }

        protected void UpdateData(LVAcqData[] aData)
        {
            SeriesCompensationData data = null;
            // Null or empty batches are ignored; otherwise only the first element is used.
            if (aData == null || aData.Length == 0)
            {
                return;
            }
            data = (SeriesCompensationData)aData[0];
            // Any failure while casting ModuleForm or updating it is written to the trace and
            // swallowed, so it does not reach the acquisition client's callback.
            try
            {
                ((LVSeriesCompensationModuleForm)this.ModuleForm).UpdateData(data);
            }
            catch 
            {
                System.Diagnostics.Trace.Write("Erreur dans le refresh des données");
            }
        }
        #endregion

        #region Unused overrides
        protected override void InitializeAcq()
        {
            
        }

        protected override void InitRemotingRelationship(Type[] types, string knownInstrumentName, string channelUri)
        {
           
        }

        protected override void OnInstrumentClosing(LVInstrumentEventArgs e)
        {
            
           
        }

        protected override void OnInstrumentLoaded(LVInstrumentEventArgs e)
        {
           

        }
        #endregion


        protected IntPtr mParentWindow;

        private LVAcqClient acqClient;
        private Int32 module9063Index = -1;

    }
}
