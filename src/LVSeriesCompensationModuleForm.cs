/*
 * Shows the series-compensation meters in a docked window and routes menu, toolbar and timer
 * actions to one command dispatcher. The constructor builds the designer controls, registers the
 * language provider, gives the window an owner via SetWindowLong, prepares the print document and
 * graphic panel, and sets up a 500 ms timer. OnLoad then runs the Initialize override: it creates
 * the acquisition settings form, docks the graphic panel, writes the settings and builds the
 * status bar. UpdateStatusBar reads that settings form, so it must not run before Initialize. The
 * timer and the single-refresh command both call AskData. AskData refreshes the shared settings
 * and, on two sampling errors, retunes the controller and retries.
 */
#region Using directives

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Reflection;
using System.Drawing.Printing;
using System.Resources;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Diagnostics;

using WeifenLuo.WinFormsUI.Docking;

using RaltaLia.Windows.Forms;
using RaltaLia.Localization;
using RaltaLia.Instruments.LVSeriesCompensation.Resources.Translation;

using AcqInterfaces = RaltaLia.AcqInterfaces;
using Acq = RaltaLia.Acq;
using LVDac = RaltaLia.LVDacEms;
using LVEmsCommon = RaltaLia.LVDacEms.LVEmsCommon;

#endregion

namespace RaltaLia.Instruments.LVSeriesCompensation
{
	/// <summary>
	/// Acts as a translatable container: Translate switches the culture, and OnTranslate pushes the
	/// new strings into the caption, tooltips, meters and status bar.
	/// </summary>
	public class LVSeriesCompensationModuleForm : RaltaLia.Windows.GuiComponents.LVModuleForm, ITranslatableContainer
	{
		#region Constructors & Destructor

		/// <summary>
		/// hParent becomes the window's owner. InitializeComponent must run first because it
		/// creates languageProvider and mainMenu, which the next lines use.
		/// </summary>
		public LVSeriesCompensationModuleForm( IntPtr hParent )
        {
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

            #region Internationalization

            // Association du provider de langue
            LVLanguage.LanguagePropertyProviderHashtable.Add( this, this.languageProvider );

            // Enabling MENU item events
            this.mainMenu.EnableItemEvents();

            #endregion

            // Calls the base-class Initialize, not the override in this class. The override needs
            // graphicPanel and acqSettingsForm, which are created later, so it runs from OnLoad
            // instead.
            base.Initialize();

            // These assignments replace the designer's tab-status values set in
            // InitializeComponent.
            this.dockPanel.DockTabStatusDocument = false;
            this.dockPanel.DockTabStatusToolWindow = true;

            // Change parent
            Win32.SetWindowLong( this.Handle, Win32.GWW_HWNDPARENT, hParent );

            // Printed document
            this.printDocument = new PrintDocument();
            // Zero margins make MarginBounds start at the page corner. OnPrintPage builds its
            // print area from MarginBounds, and the page setup dialog does not let the user change
            // margins.
            this.printDocument.DefaultPageSettings.Margins = new System.Drawing.Printing.Margins( 0, 0, 0, 0 );
            this.printDocument.PrintPage += new PrintPageEventHandler( this.OnPrintPage );

            // The panel must exist before OnLoad's Initialize docks it and before
            // SetModule9063Index forwards the index to it.
            this.InitGraphicPanel();

            // Init timer
            this.timer = new Timer();
            // Continuous refresh asks for data every 500 ms. The timer stays idle until
            // View.ContinuousRefresh starts it.
            this.timer.Interval = 500;
            this.timer.Tick += new EventHandler( OnTick );

            // Handlers
            this.Activated += new EventHandler( this.OnActivated );
            this.Deactivate += new EventHandler( this.OnDeactivate );
		}

        /// <summary>
        /// Returns the translation resource manager that LVLanguage keeps for this assembly.
        /// </summary>
        public ResourceManager GetRessMgr()
        {
            return LVLanguage.GetTranslateResManager( Assembly.GetExecutingAssembly() );
        }

        #endregion

        #region properties
        
        /// <summary>
        /// Holds the last value passed to UnitsChanged, and 0 until that is called.
        /// </summary>
        public int UnitsType
        {
            get { return unitsType; }
        }

        /// <summary>
        /// Replaces the graphicPanel field with a new, not yet docked panel.
        /// </summary>
        public void InitGraphicPanel()
        {
            this.graphicPanel = new LVSeriesCompensationGraphicPanel();
        }

        public LVSeriesCompensationGraphicPanel GraphicPanel
        {
            get { return graphicPanel; }
        }

        /// <summary>
        /// From another thread, this queues itself on the UI thread with BeginInvoke and returns at
        /// once, without waiting. Passing IntPtr.Zero removes the owner that the constructor set.
        /// </summary>
        public void ReleaseParent()
        {
            if ( this.InvokeRequired )
            {
                this.BeginInvoke( new ReleaseParentHandler( ReleaseParent ) );
                return;
            }
            Win32.SetWindowLong( this.Handle, Win32.GWW_HWNDPARENT, IntPtr.Zero );
        }

        /// <summary>
        /// Rebuilds setting from scratch, with one LVRecordSetting per meter in MetersCollection
        /// order. instrument receives the runtime type name of the application object. The ref
        /// strings are overwritten; the list is only cleared and refilled.
        /// </summary>
        public void GetTableSetting( ref string instrument, ref string instrumentName, ref ArrayList setting )
        {
            // Get data
            LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;

            // Get settings
            LVRecordSetting recordSetting;

            // Instrument
            instrument = LVSeriesCompensation.GetApp().GetType().Name;
            instrumentName = Strings.AppName;

            // Clear setting
            setting.Clear();

            // An empty MetersCollection leaves setting empty after the Clear.
            foreach( MeterSettings meterSettings in settings.MetersCollection )
            {
                // Mode, single unit and function name all come from the meter's current function,
                // so they reflect the settings at the time of the call.
                recordSetting = new LVRecordSetting(
                    instrument,
                    meterSettings.MeterName + " " + meterSettings.MeterDescription,
                    meterSettings.Functions.GetCurrentFunction().Modes.CurrentMode,
                    meterSettings.Functions.GetCurrentFunction().Modes.CurrentUnits.CurrentSingleUnit,
                    "",
                    meterSettings.Functions.GetCurrentFunction().Name );

                setting.Add( recordSetting );
            }
        }

        /// <summary>
        /// Unlike GetTableSetting, this does not clear data, so each call appends one LVRecordData
        /// per meter after any entries already present.
        /// </summary>
        public void GetTableData( ref ArrayList data )
        {
            // Get data
            LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;

            // Get recordData
            LVRecordData recordData;

            // Get ampli
            string module = LVSeriesCompensation.GetApp().GetType().Name;
            Meter meter;
            float value;

            // Loop meters
            foreach( MeterSettings meterSettings in settings.MetersCollection )
            {
                // Get meter
                meter = graphicPanel.Meter( meterSettings.Position );
                // Rounds by formatting with the meter's precision and parsing back. For example,
                // Value 12.3456 with a Precision of "F2" gives "12.35" and then 12.35f. Both steps
                // use the current culture.
                value = float.Parse( meter.Value.ToString( meter.Precision ) );

                // Set record data
                recordData = new LVRecordData(
                    module,
                    meterSettings.MeterName + " " + meterSettings.MeterDescription,
                    value );

                // Add to array list
                data.Add( recordData );
            }
        }

        public void SetACNetwork( LVEmsCommon::LVEmsGlobal.ACNetwork network )
        {
        }

        /// <summary>
        /// Resolves the controller instance at index and stores the index. It then pushes the index
        /// to the settings and the graphic panel and caches the controller's serial number, which
        /// SetConnectionState compares against. acqSettingsForm receives the index only when
        /// InitAcqSettingsForm creates it.
        /// </summary>
        public void SetModule9063Index( int index )
        {
            LVModule module = LVSeriesCompensation.GetApp().Module;
            AcqInterfaces::IFactory factory = module.AcqFactory;
            // The controller is fetched before any field changes, so an exception here leaves the
            // previous index and serial number in place.
            LVEmsCommon::IEmsDaiController module9063 = (LVEmsCommon::IEmsDaiController)factory.GetMultiInstanceOf( typeof( LVEmsCommon::IEmsDaiController ), index );

            // Get settings
            LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;

            this.module9063Index = index;
            
            // Set it to settings
            settings.SetModule9063Index( this.module9063Index );

            // Set it to graphic panel
            this.graphicPanel.SetModule9063Index( this.module9063Index );

            // Get serial number
            this.serialNumber = module9063.GetModuleSerialNumber();
        }

        /// <summary>
        /// Rebuilds the strip each time: it clears it, then re-adds serial number, connection state
        /// and sampling window, followed by either the fundamental frequency or the sample count.
        /// From another thread it runs synchronously through Invoke.
        /// </summary>
        public void UpdateStatusBar()
        {
            if ( this.InvokeRequired )
            {
                this.Invoke( new UpdateStatusBarThreadSafe( this.UpdateStatusBar ) );
                return;
            }

            // Get settings
            LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;
            LVModule module = LVSeriesCompensation.GetApp().Module;

            // Get sampling window
            LVEmsCommon::LVEmsGlobal.SamplingWindow samplingWindow =
                (LVEmsCommon::LVEmsGlobal.SamplingWindow)settings["SamplingWindow"].Value;
            
            // The controller lookup is outside the try, so a failure here propagates to the caller
            // instead of being traced.
            AcqInterfaces::IFactory factory = module.AcqFactory;
            LVEmsCommon::IEmsDaiController module9063 = (LVEmsCommon::IEmsDaiController)factory.GetMultiInstanceOf( typeof( LVEmsCommon::IEmsDaiController ), this.module9063Index );

            // An exception inside this block is only traced, which can leave the strip with only
            // the labels added before the failure.
            try
            {
                this.statusStrip.Items.Clear();

                // Update the serial number progress bar panel
                this.tslSamplingWindow.BorderSides = ToolStripStatusLabelBorderSides.Left;
                // The etched left border separates the last two labels from the ones before them.
                this.tslSamplingWindow.BorderStyle = Border3DStyle.Etched;
                this.tslFundFreq.BorderSides = ToolStripStatusLabelBorderSides.Left;
                this.tslFundFreq.BorderStyle = Border3DStyle.Etched;
                // SerialNumberPrefix is used as a composite format string, with the cached serial
                // number as its argument.
                this.tslSerialNumber.Text = string.Format( Strings.SerialNumberPrefix, this.serialNumber );
                this.statusStrip.Items.Add( this.tslSerialNumber );

                // Update the online status progress bar panel
                if ( this.connectionState == LVEmsCommon::LVEmsGlobal.ConnectionState.Connected )
                {
                    this.tslConnectionState.Text = Strings.StateConnected;
                    this.tslConnectionState.ForeColor = System.Drawing.Color.Black;
                }
                else
                {
                    this.tslConnectionState.Text = Strings.StateUnconnected;
                    this.tslConnectionState.ForeColor = System.Drawing.Color.Red;
                }
                this.statusStrip.Items.Add( this.tslConnectionState );

                // Update the sampling window progress bar panel
                this.tslSamplingWindow.Text = Strings.SamplingWindow + " ";
                // Appends the selected combo item's text; a null selection appends nothing.
                this.tslSamplingWindow.Text += this.acqSettingsForm.SamplingWindowComboBox.SelectedItem;
                this.statusStrip.Items.Add( this.tslSamplingWindow );

                // Update the sampling frequency
                if ( samplingWindow != LVEmsCommon::LVEmsGlobal.SamplingWindow.Auto )
                {
                    this.tslFundFreq.Text = Strings.FundamentalFreq + " ";
                    this.tslFundFreq.Text += this.acqSettingsForm.FundamentalFreqText;
                    this.statusStrip.Items.Add( this.tslFundFreq );
                }
                else
                {
                    // Ajouter ici la fenetre d ssampling window
                    if ( (float)settings["FundamentalFreq"].Value == 60f )
                    {
                        this.tslSamplingWindow.Text += " (266.7 ms)";
                    }
                    else
                    {
                        this.tslSamplingWindow.Text += " (320.0 ms)";
                    }

                    this.tslFundFreq.Text = Strings.NumberOfSamples + " ";
                    // The sample count is read from the controller on every rebuild, so it
                    // reflects any change AskData made.
                    this.tslFundFreq.Text += module9063.GetNbSamplePerInput().ToString();
                    
                    this.statusStrip.Items.Add( this.tslFundFreq );

                }
            }
            catch( Exception e )
            {
                // Trace.Write adds no line break, so consecutive messages run together.
                Trace.Write( e.Message );
            }
        }
        #endregion

        #region Internationalization

        /// <summary>
        /// CreateSpecificCulture turns a neutral name such as "fr" into a specific culture. Strings
        /// lookups and the LVLanguage setting are both switched.
        /// </summary>
        public void Translate( string language )
        {
            Strings.Culture = CultureInfo.CreateSpecificCulture( language );

            // must also change current thread
            LVLanguage.SetLanguage( language );
        }

        /// <summary>
        /// The base pass handles controls inside the hierarchy. Toolstrip tooltips and the caption
        /// are set here.
        /// </summary>
        public override void OnTranslate( object sender, EventArgs e )
        {
            // Call parent OnTranslate which will Travers the Control-Hierarchy
            // and assign resources to all localizable controls of Controls with containsTranslatableControl==false 
            base.OnTranslate( sender, e );

            // now update the components that are not childs of a control
            this.Text = Strings.AppName;

            this.tsBtnPrint.ToolTipText = Strings.Print;
            this.tsBtnRefresh.ToolTipText = Strings.Refresh;
            this.tsBtnContinuousRefresh.ToolTipText = Strings.ContinuousRefresh;

            // Translate meters
            if ( LVSeriesCompensation.SCSettings != null ) {
                LVSeriesCompensation.SCSettings.TranslateMeters();

                // The status bar texts come from Strings, so they must be rebuilt after the
                // culture changes.
                this.UpdateStatusBar();
            }
        }

        #endregion

        #region Instrument settings

        /// <summary>
        /// Forwards the acquisition data unchanged to the graphic panel, which draws the meters.
        /// </summary>
        public void UpdateData( Acq::LVAcqData inputData )
        {
            this.graphicPanel.UpdateData( inputData );
        }

        //change the units
        public void UnitsChanged( int units )
        {
            this.unitsType = units;
        }

        /// <summary>
        /// Runs synchronously on the UI thread. Notifications for other serial numbers are ignored,
        /// and a matching one updates the state and rebuilds the status bar.
        /// </summary>
        public void SetConnectionState( string sn, LVEmsCommon::LVEmsGlobal.ConnectionState state )
        {
            if ( this.InvokeRequired ) {
                this.Invoke( new SetConnectionStateThreadSafe( this.SetConnectionState ), new object[] { sn, state } );
                return;
            }

            // Update the connection state only if the serial number matches ours
            if ( this.serialNumber == sn ) {
                this.connectionState = state;
                this.UpdateStatusBar();
            }
        }

        public LVEmsCommon::LVEmsGlobal.ConnectionState GetConnectionState()
        {
            if ( this.InvokeRequired )
            {
                // Invoke returns the result as object, so it is cast back to the enum.
                return (LVEmsCommon::LVEmsGlobal.ConnectionState)this.Invoke( new GetConnectionStateThreadSafe( this.GetConnectionState ) );
            }
            return this.connectionState;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// The settings form is created first because UpdateStatusBar reads its combo box and
        /// frequency text.
        /// </summary>
        protected override void Initialize()
        {
            // set acquisition settings default values
            this.InitAcqSettingsForm();

            // add module panels
            this.graphicPanel.DockAreas = DockAreas.Document;
            // The docking panel is in DockingSdi style, so the graphic panel fills the window as
            // its single document.
            this.graphicPanel.Show( this.dockPanel, DockState.Document );

            // write settings
            LVSeriesCompensation.SCSettings.WriteAllSettings();

            // the settings form now exists, so the whole status bar can be built
            this.UpdateStatusBar();
        }

        /// <summary>
        /// Creates the settings form with the controller index current at load time.
        /// </summary>
        protected virtual void InitAcqSettingsForm()
        {
            this.acqSettingsForm = new LVSeriesCompensationAcqSettingsForm();
            this.acqSettingsForm.SetModule9063Index( this.module9063Index );
        }

        #endregion

        #region Protected Members

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The timer is not added to components, so it is disposed explicitly.
            if( disposing )
            {
                if ( components != null )
                {
                    components.Dispose();
                }
                this.timer.Dispose();
            }

            base.Dispose( disposing );
        }

        /// <summary>
        /// Runs the base load first, then Initialize, then tells the application the main form is
        /// ready.
        /// </summary>
        protected override void OnLoad( EventArgs e )
        {
            base.OnLoad( e );

            this.Initialize();

            LVSeriesCompensation.GetApp().OnMainFormLoaded();
        }

        /// <summary>
        /// The id is the string given to the menu item through idProvider.SetId in
        /// InitializeComponent. It matches the toolbar button Tags, so both paths reach the same
        /// command.
        /// </summary>
        protected override void OnMenuItemClick( object sender, EventArgs e )
        {
            // Id du menu
            string id = ((LVModuleMenuEventArgs)e).Id;

            ProcessCommand( id );
        }

        protected override void OnMenuPopUp( object sender, EventArgs e )
        {
        }

        #endregion

        #region Private Members

        #region Private attributes

		private System.ComponentModel.IContainer components;
		private LVModuleMenu mainMenu;
		private MenuItem fileMenuItem;
		private MenuItem printMenuItem;
        private MenuItem printPreviewMenuItem;
        private MenuItem printSetupMenuItem;
		private MenuItem menuItem1;
		private MenuItem closeMenuItem;
        private MenuItem viewMenuItem;
        private MenuItem refreshMenuItem;
        private MenuItem continuousRefreshMenuItem;
		private MenuItem helpMenuItem;
		private MenuItem contentsAndIndexMenuItem;
		private System.Windows.Forms.ImageList tbBtnImageList;
		private LVIdPropertyProvider idProvider;
        private LVToolStrip toolStrip;
        private ToolStripButton tsBtnPrint;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton tsBtnRefresh;
        private ToolStripButton tsBtnContinuousRefresh;
        private WeifenLuo.WinFormsUI.Docking.DockPanel dockPanel;
        private MenuItem optionsMenuItem;
        private MenuItem acqSettingsMenuItem;
        private LVSeriesCompensationGraphicPanel graphicPanel;
        /// <summary>
        /// Created in InitAcqSettingsForm; UpdateStatusBar and Options.AcqSettings depend on it.
        /// </summary>
        protected LVSeriesCompensationAcqSettingsForm acqSettingsForm;
        private PrintDocument printDocument;
        private Timer timer;
        protected bool printedPanel = false;
        private int unitsType;
        private LVDac::LVEmsCommon.LVEmsGlobal.ConnectionState connectionState;
        /// <summary>
        /// Filled by SetModule9063Index; SetConnectionState compares incoming serial numbers
        /// against it.
        /// </summary>
        private string serialNumber = "";
        /// <summary>
        /// Controller instance index, 0 until SetModule9063Index sets it.
        /// </summary>
        private int module9063Index;
        private LVLanguagePropertyProvider languageProvider;
        private StatusStrip statusStrip;
        private ToolStripStatusLabel tslSerialNumber;
        private ToolStripStatusLabel tslConnectionState;
        private ToolStripStatusLabel tslSamplingWindow;
        private ToolStripStatusLabel tslFundFreq;
        #endregion

        #region Delegates & Events

        /// <summary>
        /// Delegate types that let the matching methods re-enter themselves on the UI thread.
        /// </summary>
        private delegate void ReleaseParentHandler();
        public delegate void SetConnectionStateThreadSafe( string sn, LVEmsCommon::LVEmsGlobal.ConnectionState state );
        public delegate LVEmsCommon::LVEmsGlobal.ConnectionState GetConnectionStateThreadSafe();
        public delegate void UpdateStatusBarThreadSafe();
        #endregion

        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( LVSeriesCompensationModuleForm ) );
            WeifenLuo.WinFormsUI.Docking.DockPanelSkin dockPanelSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPanelSkin();
            WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin autoHideStripSkin1 = new WeifenLuo.WinFormsUI.Docking.AutoHideStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient1 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin dockPaneStripSkin1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripSkin();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient dockPaneStripGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient2 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient2 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient3 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient dockPaneStripToolWindowGradient1 = new WeifenLuo.WinFormsUI.Docking.DockPaneStripToolWindowGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient4 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient5 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.DockPanelGradient dockPanelGradient3 = new WeifenLuo.WinFormsUI.Docking.DockPanelGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient6 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            WeifenLuo.WinFormsUI.Docking.TabGradient tabGradient7 = new WeifenLuo.WinFormsUI.Docking.TabGradient();
            this.idProvider = new LVIdPropertyProvider( this.components );
            this.acqSettingsMenuItem = new MenuItem();
            this.printMenuItem = new MenuItem();
            this.printPreviewMenuItem = new MenuItem();
            this.printSetupMenuItem = new MenuItem();
            this.closeMenuItem = new MenuItem();
            this.refreshMenuItem = new MenuItem();
            this.continuousRefreshMenuItem = new MenuItem();
            this.contentsAndIndexMenuItem = new MenuItem();
            this.fileMenuItem = new MenuItem();
            this.menuItem1 = new MenuItem();
            this.viewMenuItem = new MenuItem();
            this.optionsMenuItem = new MenuItem();
            this.helpMenuItem = new MenuItem();
            this.mainMenu = new LVModuleMenu();
            this.tbBtnImageList = new System.Windows.Forms.ImageList( this.components );
            this.toolStrip = new LVToolStrip();
            this.tsBtnPrint = new ToolStripButton();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsBtnRefresh = new ToolStripButton();
            this.tsBtnContinuousRefresh = new ToolStripButton();
            this.dockPanel = new WeifenLuo.WinFormsUI.Docking.DockPanel();
            this.languageProvider = new LVLanguagePropertyProvider( this.components );
            this.statusStrip = new StatusStrip();
            this.tslSerialNumber = new ToolStripStatusLabel();
            this.tslConnectionState = new ToolStripStatusLabel();
            this.tslSamplingWindow = new ToolStripStatusLabel();
            this.tslFundFreq = new ToolStripStatusLabel();
            this.toolStrip.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            this.mHelpProvider.HelpNamespace = "C:\\Program Files\\RaltaLia\\Helps\\LVSeriesCompensation0.chm";
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.acqSettingsMenuItem, "Options.AcqSettings" );
            // 
            // acqSettingsMenuItem
            // 
            this.acqSettingsMenuItem.Index = 0;
            this.acqSettingsMenuItem.Text = "&Acquisition Settings...";
            this.languageProvider.SetTranslationID( this.acqSettingsMenuItem, "MenuAcqSettings" );
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.printMenuItem, "File.Print" );
            // 
            // printMenuItem
            // 
            this.printMenuItem.Index = 0;
            this.printMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlP;
            this.printMenuItem.Text = "&Print...";
            this.languageProvider.SetTranslationID( this.printMenuItem, "MenuPrint" );
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.printPreviewMenuItem, "File.PrintPreview" );
            // 
            // printPreviewMenuItem
            // 
            this.printPreviewMenuItem.Index = 1;
            this.printPreviewMenuItem.Text = "Print Pre&view...";
            this.languageProvider.SetTranslationID( this.printPreviewMenuItem, "MenuPrintPreview" );
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.printSetupMenuItem, "File.PrintSetup" );
            // 
            // printSetupMenuItem
            // 
            this.printSetupMenuItem.Index = 2;
            this.printSetupMenuItem.Text = "Print &Setup...";
            this.languageProvider.SetTranslationID( this.printSetupMenuItem, "MenuPrintSetup" );
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.closeMenuItem, "File.Close" );
            // 
            // closeMenuItem
            // 
            this.closeMenuItem.Index = 4;
            this.closeMenuItem.Text = "&Close";
            this.languageProvider.SetTranslationID( this.closeMenuItem, "MenuClose" );
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.refreshMenuItem, "View.Refresh" );
            // 
            // refreshMenuItem
            // 
            this.refreshMenuItem.Index = 0;
            this.refreshMenuItem.Shortcut = System.Windows.Forms.Shortcut.F5;
            this.refreshMenuItem.Text = "&Single Refresh";
            this.languageProvider.SetTranslationID( this.refreshMenuItem, "MenuSingleRefresh" );
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.continuousRefreshMenuItem, "View.ContinuousRefresh" );
            // 
            // continuousRefreshMenuItem
            // 
            this.continuousRefreshMenuItem.Index = 1;
            this.continuousRefreshMenuItem.Shortcut = System.Windows.Forms.Shortcut.F6;
            this.continuousRefreshMenuItem.Text = "&Continuous Refresh";
            this.languageProvider.SetTranslationID( this.continuousRefreshMenuItem, "MenuContinuousRefresh" );
            // 
            // idProvider
            // 
            this.idProvider.SetId( this.contentsAndIndexMenuItem, "Help.Contents" );
            // 
            // contentsAndIndexMenuItem
            // 
            this.contentsAndIndexMenuItem.Index = 0;
            this.contentsAndIndexMenuItem.Text = "&Contents and Index...";
            this.languageProvider.SetTranslationID( this.contentsAndIndexMenuItem, "MenuContents" );
            // 
            // fileMenuItem
            // 
            this.fileMenuItem.Index = 0;
            this.fileMenuItem.MenuItems.AddRange( new MenuItem[] {
            this.printMenuItem,
            this.printPreviewMenuItem,
            this.printSetupMenuItem,
            this.menuItem1,
            this.closeMenuItem} );
            this.fileMenuItem.Text = "&File";
            this.languageProvider.SetTranslationID( this.fileMenuItem, "MenuFile" );
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 3;
            this.menuItem1.Text = "-";
            // 
            // viewMenuItem
            // 
            this.viewMenuItem.Index = 1;
            this.viewMenuItem.MenuItems.AddRange( new MenuItem[] {
            this.refreshMenuItem,
            this.continuousRefreshMenuItem} );
            this.viewMenuItem.Text = "&View";
            this.languageProvider.SetTranslationID( this.viewMenuItem, "MenuView" );
            // 
            // optionsMenuItem
            // 
            this.optionsMenuItem.Index = 2;
            this.optionsMenuItem.MenuItems.AddRange( new MenuItem[] {
            this.acqSettingsMenuItem} );
            this.optionsMenuItem.Text = "&Options";
            this.languageProvider.SetTranslationID( this.optionsMenuItem, "MenuOptions" );
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.Index = 3;
            this.helpMenuItem.MenuItems.AddRange( new MenuItem[] {
            this.contentsAndIndexMenuItem} );
            this.helpMenuItem.Text = "&Help";
            this.languageProvider.SetTranslationID( this.helpMenuItem, "MenuHelp" );
            // 
            // mainMenu
            // 
            this.mainMenu.IdProvider = this.idProvider;
            this.mainMenu.MenuItems.AddRange( new MenuItem[] {
            this.fileMenuItem,
            this.viewMenuItem,
            this.optionsMenuItem,
            this.helpMenuItem} );
            this.mainMenu.ItemPopup += new System.EventHandler( this.OnMenuPopUp );
            // 
            // tbBtnImageList
            // 
            this.tbBtnImageList.ImageStream = ( (System.Windows.Forms.ImageListStreamer)( resources.GetObject( "tbBtnImageList.ImageStream" ) ) );
            this.tbBtnImageList.TransparentColor = System.Drawing.Color.Magenta;
            this.tbBtnImageList.Images.SetKeyName( 0, "" );
            this.tbBtnImageList.Images.SetKeyName( 1, "" );
            this.tbBtnImageList.Images.SetKeyName( 2, "" );
            // 
            // toolStrip
            // 
            this.toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.tsBtnPrint,
            this.toolStripSeparator1,
            this.tsBtnRefresh,
            this.tsBtnContinuousRefresh} );
            this.toolStrip.Location = new System.Drawing.Point( 0, 0 );
            this.toolStrip.Name = "toolStrip";
            this.toolStrip.Size = new System.Drawing.Size( 486, 25 );
            this.toolStrip.Stretch = true;
            this.toolStrip.TabIndex = 6;
            this.toolStrip.Text = "toolStrip";
            // 
            // tsBtnPrint
            // 
            this.tsBtnPrint.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnPrint.Image = ( (System.Drawing.Image)( resources.GetObject( "tsBtnPrint.Image" ) ) );
            this.tsBtnPrint.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnPrint.Name = "tsBtnPrint";
            this.tsBtnPrint.Size = new System.Drawing.Size( 23, 22 );
            this.tsBtnPrint.Tag = "File.Print";
            this.tsBtnPrint.Text = "Print";
            this.tsBtnPrint.Click += new System.EventHandler( this.OnToolstripButtonClick );
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size( 6, 25 );
            // 
            // tsBtnRefresh
            // 
            this.tsBtnRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnRefresh.Image = ( (System.Drawing.Image)( resources.GetObject( "tsBtnRefresh.Image" ) ) );
            this.tsBtnRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnRefresh.Name = "tsBtnRefresh";
            this.tsBtnRefresh.Size = new System.Drawing.Size( 23, 22 );
            this.tsBtnRefresh.Tag = "View.Refresh";
            this.tsBtnRefresh.Text = "Refresh";
            this.tsBtnRefresh.Click += new System.EventHandler( this.OnToolstripButtonClick );
            // 
            // tsBtnContinuousRefresh
            // 
            this.tsBtnContinuousRefresh.CheckOnClick = true;
            this.tsBtnContinuousRefresh.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.tsBtnContinuousRefresh.Image = ( (System.Drawing.Image)( resources.GetObject( "tsBtnContinuousRefresh.Image" ) ) );
            this.tsBtnContinuousRefresh.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsBtnContinuousRefresh.Name = "tsBtnContinuousRefresh";
            this.tsBtnContinuousRefresh.Size = new System.Drawing.Size( 23, 22 );
            this.tsBtnContinuousRefresh.Tag = "View.ContinuousRefresh";
            this.tsBtnContinuousRefresh.Text = "continuous Refresh";
            this.tsBtnContinuousRefresh.Click += new System.EventHandler( this.OnToolstripButtonClick );
            // 
            // dockPanel
            // 
            this.dockPanel.ActiveAutoHideContent = null;
            this.dockPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dockPanel.DockBackColor = System.Drawing.SystemColors.Control;
            this.dockPanel.DockTabStatusDocument = false;
            this.dockPanel.DockTabStatusToolWindow = false;
            this.dockPanel.DocumentStyle = WeifenLuo.WinFormsUI.Docking.DocumentStyle.DockingSdi;
            this.dockPanel.Font = new System.Drawing.Font( "Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ( (byte)( 0 ) ) );
            this.dockPanel.Location = new System.Drawing.Point( 0, 25 );
            this.dockPanel.Name = "dockPanel";
            this.dockPanel.Size = new System.Drawing.Size( 486, 387 );
            dockPanelGradient1.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient1.StartColor = System.Drawing.SystemColors.ControlLight;
            autoHideStripSkin1.DockStripGradient = dockPanelGradient1;
            tabGradient1.EndColor = System.Drawing.SystemColors.Control;
            tabGradient1.StartColor = System.Drawing.SystemColors.Control;
            tabGradient1.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            autoHideStripSkin1.TabGradient = tabGradient1;
            dockPanelSkin1.AutoHideStripSkin = autoHideStripSkin1;
            tabGradient2.EndColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.StartColor = System.Drawing.SystemColors.ControlLightLight;
            tabGradient2.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.ActiveTabGradient = tabGradient2;
            dockPanelGradient2.EndColor = System.Drawing.SystemColors.Control;
            dockPanelGradient2.StartColor = System.Drawing.SystemColors.Control;
            dockPaneStripGradient1.DockStripGradient = dockPanelGradient2;
            tabGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            tabGradient3.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripGradient1.InactiveTabGradient = tabGradient3;
            dockPaneStripSkin1.DocumentGradient = dockPaneStripGradient1;
            tabGradient4.EndColor = System.Drawing.SystemColors.ActiveCaption;
            tabGradient4.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient4.StartColor = System.Drawing.SystemColors.GradientActiveCaption;
            tabGradient4.TextColor = System.Drawing.SystemColors.ActiveCaptionText;
            dockPaneStripToolWindowGradient1.ActiveCaptionGradient = tabGradient4;
            tabGradient5.EndColor = System.Drawing.SystemColors.Control;
            tabGradient5.StartColor = System.Drawing.SystemColors.Control;
            tabGradient5.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.ActiveTabGradient = tabGradient5;
            dockPanelGradient3.EndColor = System.Drawing.SystemColors.ControlLight;
            dockPanelGradient3.StartColor = System.Drawing.SystemColors.ControlLight;
            dockPaneStripToolWindowGradient1.DockStripGradient = dockPanelGradient3;
            tabGradient6.EndColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.LinearGradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            tabGradient6.StartColor = System.Drawing.SystemColors.GradientInactiveCaption;
            tabGradient6.TextColor = System.Drawing.SystemColors.ControlText;
            dockPaneStripToolWindowGradient1.InactiveCaptionGradient = tabGradient6;
            tabGradient7.EndColor = System.Drawing.Color.Transparent;
            tabGradient7.StartColor = System.Drawing.Color.Transparent;
            tabGradient7.TextColor = System.Drawing.SystemColors.ControlDarkDark;
            dockPaneStripToolWindowGradient1.InactiveTabGradient = tabGradient7;
            dockPaneStripSkin1.ToolWindowGradient = dockPaneStripToolWindowGradient1;
            dockPanelSkin1.DockPaneStripSkin = dockPaneStripSkin1;
            this.dockPanel.Skin = dockPanelSkin1;
            this.dockPanel.TabIndex = 8;
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange( new System.Windows.Forms.ToolStripItem[] {
            this.tslSerialNumber,
            this.tslConnectionState,
            this.tslSamplingWindow,
            this.tslFundFreq} );
            this.statusStrip.Location = new System.Drawing.Point( 0, 390 );
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size( 486, 22 );
            this.statusStrip.TabIndex = 13;
            this.statusStrip.Text = "statusStrip1";
            // 
            // tslSerialNumber
            // 
            this.tslSerialNumber.Name = "tslSerialNumber";
            this.tslSerialNumber.Size = new System.Drawing.Size( 118, 17 );
            this.tslSerialNumber.Text = "toolStripStatusLabel1";
            // 
            // tslConnectionState
            // 
            this.tslConnectionState.Name = "tslConnectionState";
            this.tslConnectionState.Size = new System.Drawing.Size( 118, 17 );
            this.tslConnectionState.Text = "toolStripStatusLabel2";
            // 
            // tslSamplingWindow
            // 
            this.tslSamplingWindow.Name = "tslSamplingWindow";
            this.tslSamplingWindow.Size = new System.Drawing.Size( 118, 17 );
            this.tslSamplingWindow.Text = "toolStripStatusLabel3";
            // 
            // tslFundFreq
            // 
            this.tslFundFreq.Name = "tslFundFreq";
            this.tslFundFreq.Size = new System.Drawing.Size( 118, 17 );
            this.tslFundFreq.Text = "toolStripStatusLabel1";
            // 
            // LVSeriesCompensationModuleForm
            // 
            this.ClientSize = new System.Drawing.Size( 486, 412 );
            this.Controls.Add( this.statusStrip );
            this.Controls.Add( this.dockPanel );
            this.Controls.Add( this.toolStrip );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.HelpFileName = "LVSeriesCompensation0.chm";
            this.mHelpProvider.SetHelpKeyword( this, "Html/Display.htm" );
            this.HelpKeyword = "Html/Display.htm";
            this.HelpNamespace = "C:\\Program Files\\RaltaLia\\Helps\\LVSeriesCompensation0.chm";
            this.mHelpProvider.SetHelpNavigator( this, System.Windows.Forms.HelpNavigator.Topic );
            this.HelpNavigator = System.Windows.Forms.HelpNavigator.Topic;
            this.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
            this.MaximizeBox = false;
            this.Menu = this.mainMenu;
            this.Name = "LVSeriesCompensationModuleForm";
            this.mHelpProvider.SetShowHelp( this, true );
            this.ShowInTaskbar = false;
            this.Text = "Series Compensation";
            this.Closing += new System.ComponentModel.CancelEventHandler( this.OnClosing );
            this.toolStrip.ResumeLayout( false );
            this.toolStrip.PerformLayout();
            this.statusStrip.ResumeLayout( false );
            this.statusStrip.PerformLayout();
            this.ResumeLayout( false );
            this.PerformLayout();

		}
        #endregion
        #region Events handlers

        /// <summary>
        /// The single dispatcher for menu ids and toolbar Tags; any id not listed is only traced.
        /// </summary>
        private void ProcessCommand( string id )
        {
            // Get settings
            LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;

            switch( id )
            {
                case "File.Close":
                    // Close form
                    this.Close();
                    break;

                case "File.Print":
                    try
                    {
                        // Processes pending window messages before the modal dialog opens.
                        Application.DoEvents();
                        PrintDialog printDlg = new PrintDialog();
                        printDlg.Document = this.printDocument;
                        // Prints only when the user confirms. Any exception from the dialog or the
                        // printing is swallowed.
                        if ( printDlg.ShowDialog() == DialogResult.OK )
                        {
                            this.printDocument.Print();
                        }
                    }
                    catch 
                    {
                    }
                    break;

                case "File.PrintSetup":
                    Application.DoEvents();
                    PageSetupDialog pgSetupDlg = new PageSetupDialog();
                    pgSetupDlg.MinMargins = new System.Drawing.Printing.Margins( 0, 0, 0, 0 );
                    // The user may change paper and orientation but not margins, which stay at
                    // zero.
                    pgSetupDlg.AllowMargins = false;
                    pgSetupDlg.Document = this.printDocument;
                    pgSetupDlg.ShowDialog();
                    break;

                case "File.PrintPreview":
                    try
                    {
                        Application.DoEvents();
                        PrintPreviewDialog printPreview = new PrintPreviewDialog();
                        // The preview window gets the same icon, loaded from this form's
                        // resources.
                        ComponentResourceManager resources = new ComponentResourceManager( typeof( LVSeriesCompensationModuleForm ) );
                        printPreview.Document = this.printDocument;
                        printPreview.Icon = ( (System.Drawing.Icon)( resources.GetObject( "$this.Icon" ) ) );
                        // One page per view; OnPrintPage never produces a second page.
                        printPreview.PrintPreviewControl.Columns = 1;
                        printPreview.PrintPreviewControl.Rows = 1;
                        printPreview.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;
                        // The preview is maximized when this form is; otherwise it takes this
                        // form's size at offset 20,20.
                        if ( this.WindowState == FormWindowState.Maximized )
                        {
                            printPreview.WindowState = FormWindowState.Maximized;
                        }
                        else
                        {
                            printPreview.SetBounds( 20, 20, this.Width, this.Height );
                        }
                        printPreview.ShowDialog();
                    }
                    catch 
                    {
                    }
                    break;

                case "View.Refresh":

                    // A single refresh first ends continuous mode, so a pending tick cannot
                    // refresh again.
                    timer.Stop();
                    settings["RefreshMode"].Value = LVSeriesCompensationSettings.RefreshEnum.Stopped;
                    this.continuousRefreshMenuItem.Checked = false;
                    this.tsBtnContinuousRefresh.Checked = false;

                    this.AskData();

                    break;

                case "View.ContinuousRefresh":

                    // The menu item's Checked state decides the toggle. The toolbar button checks
                    // itself on click, so both controls are set explicitly to stay in step.
                    if ( this.continuousRefreshMenuItem.Checked == true )
                    {
                        this.timer.Stop();
                        settings["RefreshMode"].Value = LVSeriesCompensationSettings.RefreshEnum.Stopped;
                        this.continuousRefreshMenuItem.Checked = false;
                        this.tsBtnContinuousRefresh.Checked = false;
                    }
                    else
                    {
                        settings["RefreshMode"].Value = LVSeriesCompensationSettings.RefreshEnum.ContinuousRefresh;
                        this.continuousRefreshMenuItem.Checked = true;
                        this.tsBtnContinuousRefresh.Checked = true;

                        // The timer starts last; the first automatic refresh arrives after one 500
                        // ms interval.
                        this.timer.Start();
                    }
                    break;

                case "Options.AcqSettings":
                    // Modal; the status bar is not rebuilt here.
                    this.acqSettingsForm.ShowDialog();
                    break;

                case "Help.Contents":
                    MessageBox.Show( Strings.HelpUnavailable, Strings.Help,
                        MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
                    break;

                default:
                    Trace.WriteLine( "OnMenuItemClick - Id de menu invalide : " + id );
                    break;
            }
        }

        private void OnActivated( object sender, EventArgs e )
        {
        }

        private void OnDeactivate( object sender, EventArgs e )
        {
        }

        /// <summary>
        /// Each toolbar button's Tag holds the command id used by the menu.
        /// </summary>
        private void OnToolstripButtonClick( object sender, EventArgs e )
        {
            string id = (string)((ToolStripButton)sender).Tag;
            this.ProcessCommand( id );
        }

        /// <summary>
        /// Hands activation and focus back to the application's parent window; the close is not
        /// cancelled.
        /// </summary>
        private void OnClosing( object sender, CancelEventArgs e )
        {
            // Get parent from module
            IntPtr parent = LVSeriesCompensation.GetApp().GetWndParent();

            // Set focus on parent
            Win32.SetActiveWindow( parent.ToInt32() );
            Win32.SetFocus( parent.ToInt32() );
        }

        /// <summary>
        /// Draws one page: the logo at the top right, the centred heading, then the panel's meters
        /// at a fixed offset.
        /// </summary>
        private void OnPrintPage( object sender, PrintPageEventArgs e )
        {
            // Strings
            string printHeadingString = Strings.AppName;

            RectangleF printArea;
            SolidBrush solidBrush = new SolidBrush(Color.Black);
            Font headingFont = new Font( "Arial", 12, FontStyle.Bold );
            e.Graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

            // Check if the visible area fits in the page
            if ( e.Graphics.VisibleClipBounds.Width <= e.PageBounds.Width &&
                e.Graphics.VisibleClipBounds.Height <= e.PageBounds.Height )
            {
                // Applies when the visible clip fits the page. With zero margins and an 850x1100
                // clip, the area is 850x1100; with margins of 100 it would be 750x1000.
                printArea = new RectangleF( 
                    e.MarginBounds.Left,
                    e.MarginBounds.Top,
                    e.Graphics.VisibleClipBounds.Width - e.MarginBounds.Left,
                    e.Graphics.VisibleClipBounds.Height - e.MarginBounds.Top );
            }
            else
            {
                // A clip larger than the page falls back to the margin rectangle.
                printArea = e.MarginBounds;
            }

            // print A or RaltaLia logo
            string logoString = "A";
            // If "LVSoft" is not installed, GDI+ substitutes another family and Name reports that
            // family, so the text falls back to "RaltaLia".
            Font logoFont = new Font( "LVSoft", 30, FontStyle.Regular );
            // check if the logo font is currently installed
            if ( logoFont.Name.ToLower() != "lvsoft" )
            {
                // The requested font family is missing, so a plain text name replaces the logo
                // glyph.
                logoString = "RaltaLia";
            }

            // subtract the logoString width to the shoeing control width 
            e.Graphics.DrawString(logoString, logoFont, solidBrush, printArea.Width - e.Graphics.MeasureString(logoString, logoFont).Width, 25);
            
            // Center heading
            if ( printHeadingString.Length > 0 )
            {
                // Centred horizontally: Left + (Width - text width) / 2. With Left 0, Width 850
                // and a 200-wide heading, x is 325.
                e.Graphics.DrawString(
                    printHeadingString, headingFont, solidBrush, printArea.Left+(printArea.Width - e.Graphics.MeasureString( printHeadingString, headingFont ).Width)/2, printArea.Top+25 );
            }

            // Print module
            this.graphicPanel.PrintData( e.Graphics, new Point( 160, 50 ) );
            // The brush and both fonts are created per page, so they are disposed here.
            solidBrush.Dispose();
            headingFont.Dispose();
            logoFont.Dispose();

            // No more page
            e.HasMorePages = false;
        }

        private void OnTick( object sender, EventArgs e )
        {
            this.AskData();
        }

        /// <summary>
        /// Refreshes the shared settings. NoError and MaxSampling keep the refresh mode, and any
        /// other result stops continuous refresh. The second switch then retunes the controller for
        /// the two sampling results and calls itself again.
        /// </summary>
        private void AskData()
        {
            LVModule module = LVSeriesCompensation.GetApp().Module;
            LVEmsCommon::LVEmsGlobal.ErrorType ret = LVSeriesCompensation.SCSettings.Refresh();
            switch( ret )
            {
                case LVEmsCommon::LVEmsGlobal.ErrorType.NoError :
                    break;

                case LVEmsCommon::LVEmsGlobal.ErrorType.LVACQ_AmpliTypeMaxSampling :
                    break;

                default :
                    this.timer.Stop();
                    LVSeriesCompensation.SCSettings["RefreshMode"].Value = LVSeriesCompensationSettings.RefreshEnum.Stopped;
                    this.continuousRefreshMenuItem.Checked = false;
                    // This unchecks the single-refresh button too.
                    this.tsBtnRefresh.Checked = false;
                    this.tsBtnContinuousRefresh.Checked = false;

                    break;
            }
            
            switch( ret )
            {
                // The first switch has already stopped the timer for this result, so continuous
                // refresh stays off after the retry.
                case LVEmsCommon::LVEmsGlobal.ErrorType.LVACQ_AmpliTypeTooManySamples :
                    MessageBox.Show( Strings.ErrorTooManyInputs, Strings.AppName );
                    AcqInterfaces.IFactory factory = module.AcqFactory;
                    LVEmsCommon.IEmsDaiController ems9063 = (LVEmsCommon.IEmsDaiController)factory.GetMultiInstanceOf( typeof( LVEmsCommon.IEmsDaiController ), this.module9063Index );
                    ems9063.SetSCNbSamplePerInput(1024);
                    // Halves the controller's sample frequency, so 10000 becomes 5000, alongside
                    // the 1024 samples per input.
                    ems9063.SetSCSampleFrequency(ems9063.GetSCSampleFrequency()/2);
                    this.UpdateStatusBar();
                    this.AskData();
                    break;

                case LVEmsCommon::LVEmsGlobal.ErrorType.LVACQ_AmpliTypeMaxSampling :
                    // factory and ems9063 share the switch block's scope, so this case reuses them
                    // after assigning new values.
                    factory = module.AcqFactory;
                    ems9063 = (LVEmsCommon.IEmsDaiController)factory.GetMultiInstanceOf( typeof( LVEmsCommon.IEmsDaiController ), this.module9063Index );
                    ems9063.SetSCNbSamplePerInput(2048);
                    // Doubles the frequency, so 5000 becomes 10000, with 2048 samples per input.
                    // Continuous refresh keeps running.
                    ems9063.SetSCSampleFrequency(ems9063.GetSCSampleFrequency()*2);
                    this.UpdateStatusBar();
                    this.AskData();
                    break;
            }
        }

        #endregion
        #endregion
    }
}
