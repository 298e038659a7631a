/*
 * Shows a 3-by-4 grid of Meter controls on a dockable panel and keeps them in step with the
 * series-compensation settings. The constructor fixes the grid size and fills the cells; on load
 * and on translation, InitializeMeters copies each meter's stored configuration onto its cell and
 * registers the inputs of active meters with the DAI controller chosen by module9063Index.
 * UpdateData turns each acquisition into meter values and remembers it, so a later meter edit can
 * re-run that acquisition through OnMeterSettingChanged. PrintData draws the same meters as a
 * ruled table on a Graphics surface.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Resources;
using System.Reflection;

using Microsoft.Win32;
using WeifenLuo.WinFormsUI.Docking;

using RaltaLia;
using RaltaLia.AcqInterfaces;
using RaltaLia.LVDacEms;
using RaltaLia.LVDacEms.LVEmsCommon;
using RaltaLia.Instruments.LVSeriesCompensation.Resources.Translation;
using RaltaLia.Localization;
using RaltaLia.Metering;
using RaltaLia.Symbols;
using RaltaLia.Utility.Messages;
using RaltaLia.Windows.Forms;
using RaltaLia.Acq;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
	public class LVSeriesCompensationGraphicPanel : DockContent, ITranslatableContainer
	{
		#region Variables
		private TableLayoutPanel tableLayout;
		/// <summary>
		/// Must match the RowCount and ColumnCount set in InitializeComponent; the constructor sets
		/// them before the grid is filled.
		/// </summary>
		private int nbRow, nbColumn;
		/// <summary>
		/// Last non-null acquisition passed to UpdateData, replayed when a meter's settings change
		/// outside continuous refresh.
		/// </summary>
		protected LVAcqData lastAcquisition;
		/// <summary>
		/// Index passed to GetMultiInstanceOf to pick the DAI controller; stays 0 unless
		/// SetModule9063Index is called before the meters are initialized or updated.
		/// </summary>
		private int module9063Index;
		#endregion
		#region Constructor
		public LVSeriesCompensationGraphicPanel()
		{
			nbRow = 3;
			nbColumn = 4;
			InitializeComponent();
			InitializeLayout();
		}
		#endregion

		#region Methods

		public System.Resources.ResourceManager GetRessMgr()
		{
            return LVLanguage.GetTranslateResManager( System.Reflection.Assembly.GetExecutingAssembly() );
		}

		public void InitializeMeters()
		{
			Meter met;
			int meterIndex;
			LVModule module = LVSeriesCompensation.GetApp().Module;
			RaltaLia.AcqInterfaces.IFactory f = module.AcqFactory;
			IEmsDaiController daiController = (IEmsDaiController)(f.GetMultiInstanceOf(typeof(IEmsDaiController),module9063Index));
			LVSeriesCompensationSettings seriesCompensationSettings = LVSeriesCompensation.SCSettings;
			for( int i = 0 ; i < nbRow ; i++ )
			{
				for( int j = 0 ; j < nbColumn ; j++ )
				{
					// Point X is the column and Y the row, so cell (column 2, row 1) maps to
					// settings index 1*4+2 = 6; MetersCollection needs at least nbRow*nbColumn
					// entries.
					met = Meter( new Point( j, i ) );
					meterIndex = i * nbColumn + j;
					
					met.MeterName = seriesCompensationSettings.MetersCollection[ meterIndex ].MeterName;
					met.DisplayType = seriesCompensationSettings.MetersCollection[ meterIndex ].Functions.GetCurrentFunction().Modes.CurrentType;
					met.Description = seriesCompensationSettings.MetersCollection[ meterIndex ].MeterDescription;
					met.MeterType = seriesCompensationSettings.MetersCollection[ meterIndex ].MeterType;
					met.Active = seriesCompensationSettings.MetersCollection[ meterIndex ].Active;
					met.AnalogRange = seriesCompensationSettings.MetersCollection[ meterIndex ].AnalogRange;
					
					// Only active meters register their required inputs with the controller;
					// inactive ones register nothing.
					if( met.Active )
					{
						ArrayList list = seriesCompensationSettings.MetersCollection[ meterIndex ].Functions.GetRequiredInputs();
						daiController.SetSCInputs(meterIndex, list);
					}
				}
			}
		}
		public Meter Meter( Point p )
		{
			// Returns the control in that cell cast to Meter; InitializeLayout puts a Meter in
			// every cell of the grid.
			return (Meter)tableLayout.GetControlFromPosition( p.X, p.Y );
		}
		
		
		public void PrintData(Graphics g, Point offset)
		{
			int x = offset.X;
			int y = offset.Y;
			int textX = offset.X + 9;
			int dx = 30;//second column
			int textY = offset.Y + 8;
			int dy = 33;
			int lineDx = 30;
			int lineDy = 33;
			int nbLines;
			SolidBrush darkBrush = new SolidBrush( Color.Black );
			Pen darkPen = new Pen( Color.Black );
			Font textFont = new Font( "Microsoft Sans Serif", 12, FontStyle.Regular, GraphicsUnit.Point, 0 );
			Font headerTextFont = new Font( "Microsoft Sans Serif", 12, FontStyle.Bold, GraphicsUnit.Point, 0 );
			LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;

			// One band for the header plus one per meter; with 12 meters, nbLines = 14 gives
			// horizontal rules at 33 through 462 px and 13 bands.
			nbLines = settings.MetersCollection.Count + 2;
			for( int i = 1 ; i <= nbLines ; i++ )
			{
				g.DrawLine( darkPen, x, y + i * lineDy, x + 16 * lineDx, y + i * lineDy );
			}
			g.DrawLine( darkPen, x, y + lineDy, x, y + nbLines * lineDy);
			// Vertical rules at 0, 2, 6, 9, 13 and 16 units of 30 px split the table into the
			// Meter, Description, Mode, Scale/Unit and Value columns; text columns use the same
			// multiples of dx, 9 px to the right of each rule.
			g.DrawLine( darkPen, x + 2 * lineDx, y + lineDy, x + 2 * lineDx, y + nbLines * lineDy );
			g.DrawLine( darkPen, x + 6 * lineDx, y + lineDy, x + 6 * lineDx, y + nbLines* lineDy );
			g.DrawLine( darkPen, x + 9 * lineDx, y + lineDy, x + 9 * lineDx, y + nbLines * lineDy );
			g.DrawLine( darkPen, x + 13 * lineDx, y + lineDy, x + 13 * lineDx, y + nbLines * lineDy );
			g.DrawLine( darkPen, x + 16 * lineDx, y + lineDy, x + 16 * lineDx, y + nbLines * lineDy );
			g.DrawString( Resources.Translation.Strings.Meter, headerTextFont, darkBrush, textX - 4, textY + dy );
			g.DrawString( Resources.Translation.Strings.Description, headerTextFont, darkBrush, textX + 2 * dx, textY + dy );
			g.DrawString( Resources.Translation.Strings.Mode, headerTextFont, darkBrush, textX + 6 * dx, textY + dy );
			g.DrawString( Resources.Translation.Strings.ScaleUnit, headerTextFont, darkBrush, textX + 9 * dx, textY + dy );
			g.DrawString( Resources.Translation.Strings.Value, headerTextFont, darkBrush, textX + 13 * dx, textY + dy );

			int line = 2;
			foreach( MeterSettings meterSettings in settings.MetersCollection )
			{
				// The grid cell is looked up by the meter's stored Position, not by its index in
				// the collection.
				Meter met = Meter( meterSettings.Position );
				g.DrawString( meterSettings.MeterName, textFont, darkBrush, textX, textY + line * dy );
				g.DrawString( meterSettings.MeterDescription, textFont, darkBrush, textX + 2 * dx, textY + line * dy );
				g.DrawString( meterSettings.Functions.GetCurrentFunction().Modes.CurrentType.ToString(), textFont, darkBrush, textX + 6 * dx, textY + line * dy );
				g.DrawString( meterSettings.Functions.GetCurrentFunction().Modes.CurrentUnits.CurrentUnit, textFont, darkBrush, textX + 9 * dx, textY + line * dy );
				g.DrawString( met.Value.ToString( "N3" ), textFont, darkBrush, textX + 13 * dx, textY + line * dy );
			line++;
			}
			darkPen.Dispose();
			darkBrush.Dispose();
			textFont.Dispose();
			headerTextFont.Dispose();
		}

		public void UpdateData( LVAcqData inputData )
		{
			RaltaLia.LVModule module = LVSeriesCompensation.GetApp().Module;
			LVSeriesCompensationSettings seriesCompensationSettings;
			seriesCompensationSettings  = LVSeriesCompensation.SCSettings;
		
			RaltaLia.AcqInterfaces.IFactory f = module.AcqFactory;
			IEmsDaiController daiController = (IEmsDaiController)(f.GetMultiInstanceOf(typeof(IEmsDaiController),module9063Index));
			
			Meter m;
			double res;
			//The module asks for the amount of data it wishes each time.
			int mySamplingWindow = seriesCompensationSettings.SamplingWindow;
			
			if( inputData == null )
			{
				// A null acquisition leaves lastAcquisition and every meter unchanged.
				return;
			}
			lastAcquisition = inputData;

			//update the Time Cycle sampling window
			((SeriesCompensationData)inputData).SamplingWindow = mySamplingWindow;
			((SeriesCompensationData)inputData).NbrPoints = daiController.GetNbSamplePerInput();
			//Use the suspend-resume layout to temporarily treat
			//multiple Meter updates as a single event, 
			tableLayout.SuspendLayout();
			// Each meter is found by its stored Position, so the settings at index i need not sit
			// in cell i.
			for( int i = 0 ; i < nbRow * nbColumn ; i++ )
			{
				m = (Meter)tableLayout.GetControlFromPosition( seriesCompensationSettings.MetersCollection[ i ].Position.X
															  ,seriesCompensationSettings.MetersCollection[ i ].Position.Y );
				if( m.Active )
				{

					res = seriesCompensationSettings.MetersCollection[ i ].Functions.CalculateCurrentFunction( i, inputData );
					
					// +- 9999 is the maximum value that the meter can display

					if (res > 9999)
					{
						// Example: 12345.6 is clamped to 9999 and then shown with precision "#0".
						res = 9999;
					}
					else if (res < -9999)
					{
						res = -9999;
					}
					// +- 999.99 limitations of the LCD 4 digits.
					if( ( res >= 1000 || res <= -1000 ) )
					{
						// Fewer decimals as the magnitude grows keep four digits on the LCD:
						// 123.456 uses "#0.0" and shows 123.5, while 7.25 uses "#0.000".
						m.Precision = "#0";
					}
					else if (( res >= 100 || res <= -100 ))
					{
						m.Precision = "#0.0";
					}
					else if (( res >= 10 || res <= -10 ))
					{
						m.Precision = "#0.00";
					}
					else
					{
						m.Precision = "#0.000";
					}

					ArrayList list = seriesCompensationSettings.MetersCollection[ i ].Functions.GetRequiredInputs();
					foreach( int j in list )
					{
						// The meter is flagged on the first clipped input and the loop stops
						// there; if the input list is empty, the previous Clipping state is kept.
						if( daiController.Clipping( j ))
						{
							m.Clipping = true;
							break;
						}
						m.Clipping = false;
					}
					// Precision is set before Value, so the new value is formatted with the
					// precision that matches it.
					m.Value = res;
				}
			}
			tableLayout.ResumeLayout();
		}

		public override void OnTranslate(object paramSender, EventArgs paramEvent)
		{
			// do not put isTranslatedContainerInitialized, causing possibly
			// an infinite loop.
			base.OnTranslate (paramSender, paramEvent);
			// Re-applies meter names, descriptions and types from the settings after the base
			// translation.
			InitializeMeters();
		}

		public void SetModule9063Index(int index)
		{
			// Takes effect on the next InitializeMeters or UpdateData call, since both look up the
			// controller with this index.
			module9063Index = index;
		}

		#region EventHandler
		protected void OnLoad(object sender, System.EventArgs e)
		{
			InitializeMeters();
		}
		#endregion

		#region Private Methods
		private void InitializeLayout()
		{
			//This method merely sets up a new TableLayoutPanel with 
			//New blank settings.  These go to the 'default' meters which we
			//should have 12.
			//can't change the region count of a Tablelayout.ie you can't just
			//make a new TLP, copy its contents, and move them back over on a whim.
			//i.e you can't have a bigger TLP w/ 9 bigger Meter cells.
			
			for( int i = 0 ; i < nbRow ; i++ )
			{
				for( int j = 0 ; j < nbColumn ; j++ )
				{
					Meter met = new Meter();
					met.IsEditable = false;
					met.Value = 0;
					// The Tag holds the same row-major index that InitializeMeters uses to read
					// the settings.
					met.Tag = i*nbColumn + j;
					met.MeterSettingChanged += new RaltaLia.Windows.Forms.Meter.MeterSettingChangedHandler(OnMeterSettingChanged);
					// Controls.Add takes column then row, so (j, i) places the meter at column j,
					// row i.
					tableLayout.Controls.Add( met, j, i );
				}
			}
		}

		private void OnMeterSettingChanged( object sender, MeterEventArgs e )
		{
			Point pt;
			int i;
			int j;
			Meter m = (Meter)sender;
			
			LVSeriesCompensationSettings seriesCompensationSettings = LVSeriesCompensation.SCSettings;

			//Locate the meter which triggered the event

			j = tableLayout.GetColumn( m );
			i = tableLayout.GetRow( m );
			pt = new Point();
			pt.X = j;
			pt.Y = i;

			//copy the meter's configuration to its settings
			MeterSettings meterSetting = seriesCompensationSettings.Meter( pt );
			// An edit on a meter with no settings at that cell is ignored.
			if( meterSetting == null ){
				return;
			}
			meterSetting.Functions.GetCurrentFunction().Modes = m.Modes;
			// Written through the settings indexer by name rather than through the Active and
			// AnalogRange properties.
			meterSetting[ "Active" ].Value = m.Active;
			meterSetting[ "AnalogRange" ].Value = m.AnalogRange;

			if( seriesCompensationSettings.RefreshMode != LVSeriesCompensationSettings.RefreshEnum.ContinuousRefresh )
			{
				// In any refresh mode other than continuous, the last acquisition is recalculated
				// so the edited meter shows a value under its new settings at once; if no
				// acquisition has arrived yet, UpdateData returns immediately.
				UpdateData( lastAcquisition );
			}
		}
		#endregion

		#region InitializeComponent
		
		/// <summary>
		/// Builds a 4-column, 3-row auto-sized table and wires Load to OnLoad, which triggers the
		/// first InitializeMeters call.
		/// </summary>
		private void InitializeComponent()
		{
			this.tableLayout = new TableLayoutPanel();
			this.SuspendLayout();
			// 
			// tableLayout
			// 
			this.tableLayout.AutoSize = true;
			this.tableLayout.ColumnCount = 4;
			this.tableLayout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle());
			this.tableLayout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle());
			this.tableLayout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle());
			this.tableLayout.ColumnStyles.Add( new System.Windows.Forms.ColumnStyle());
			this.tableLayout.Location = new Point(0, 0);
			this.tableLayout.Name = "tableLayout";
			this.tableLayout.RowCount = 3;
			this.tableLayout.RowStyles.Add( new RowStyle());
			this.tableLayout.RowStyles.Add( new RowStyle());
			this.tableLayout.RowStyles.Add( new RowStyle());
			this.tableLayout.Size = new Size(460, 345);
			this.tableLayout.TabIndex = 0;
			// 
			// LVSeriesCompensationGraphicPanel
			// 
			this.AutoScaleMode = AutoScaleMode.Inherit;
			this.AutoSize = true;
			this.ClientSize = new Size(460, 345);
			this.ControlBox = false;
			this.Controls.Add( this.tableLayout );
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LVSeriesCompensationGraphicPanel";
			this.mHelpProvider.SetShowHelp(this, true);
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(OnLoad);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion InitializeComponent	
		#endregion
	}

}
