/*
 * Copies series-compensation settings to and from an LVSeriesCompensationSerializable. The
 * constructor that takes the object by ref fills it from the live settings, and the one that takes
 * it by value applies it to them. Applying runs on the UI thread, replaces the whole meter
 * collection under a lock on the settings, and then re-initializes the graphic panel's meters.
 */
using System;
using System.Windows.Forms;

using RaltaLia.Settings;
using RaltaLia.Symbols;
using RaltaLia.LVDacEms;
using RaltaLia.Windows.Forms;
using RaltaLia.LVDacEms.LVEmsCommon;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
	///<summary>
	/// Helper class to  serialize and de-serialize the settings
	///</summary>

	public class LVSeriesCompensationHelper
	{
		/// <summary>
		/// Fills the given object by calling AssignSettingsToValues.
		/// </summary>
		public LVSeriesCompensationHelper( ref LVSeriesCompensationSerializable serialize )
		{
			AssignSettingsToValues ( ref serialize );
		}

		/// <summary>
		/// Applies the given object by calling AssignValuesToSettings.
		/// </summary>
		public LVSeriesCompensationHelper( LVSeriesCompensationSerializable deserialize )
		{
			AssignValuesToSettings( deserialize );
		}

		private delegate void MethodInvoker_AssignValuesToSettings( LVSeriesCompensationSerializable deserialize );

		public void AssignValuesToSettings( LVSeriesCompensationSerializable deserialize )
		{
			LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;
			if( LVSeriesCompensation.GetApp().MainForm.InvokeRequired )
			{
				// When called from another thread, the call is queued to the UI thread and this
				// call returns before the settings have changed.
				LVSeriesCompensation.GetApp().MainForm.BeginInvoke( new MethodInvoker_AssignValuesToSettings( AssignValuesToSettings ), new object[] { deserialize } );
				return;
			}

			LVSeriesCompensationModuleForm form = (LVSeriesCompensationModuleForm)( LVSeriesCompensation.GetApp().MainForm );
			// A new collection is built and swapped in as a whole, rather than editing the meters
			// in place.
			SettingCollection<MeterSettings> scc = new SettingCollection<MeterSettings>( );
			
			form.Location = deserialize.WindowLocation;

			// The assignment inside lock() re-reads SCSettings, so the lock is taken on the
			// current settings object.
			lock( settings = LVSeriesCompensation.SCSettings )
			{
				settings[ "SamplingWindow" ].Value = deserialize.SamplingWindow;
				settings[ "FundamentalFreq" ].Value = deserialize.FundamentalFreq;

				// Loops over the current meter count; a meter that deserialize.Functions lacks keeps
				// its current settings.
				for (int i = 0; i < settings.MetersCollection.Count; i++)
				{
					// Example: with 12 current meters and 10 stored functions, meters 0 to 9 are
					// rebuilt and meters 10 and 11 are kept as they are; stored functions beyond
					// the current meter count are ignored.
					if (i >= deserialize.Functions.Count)
					{
						scc.Add(settings.MetersCollection[i]);
						continue;
					}
					LVMeterEmsFunction meterFunction = FunctionHelper.Create(deserialize.Functions[i].MeterType, deserialize.SamplingWindow);
					// CurrentFunctionIndex is set first so that the GetCurrentFunction calls below
					// configure the selected function.
					meterFunction.CurrentFunctionIndex = deserialize.Functions[i].CurrentFunctionIndex;
					meterFunction.GetCurrentFunction().Modes.CurrentType = deserialize.Functions[i].DeviceType;
					meterFunction.GetCurrentFunction().CurrentModeIndex = deserialize.Functions[i].CurrentModeIndex;
					meterFunction.GetCurrentFunction().CurrentUnitsIndex = deserialize.Functions[i].CurrentUnitIndex;

					LVMeterEmsType meterType = new LVMeterEmsType(deserialize.Functions[i].Name,deserialize.Functions[i].MeterType, meterFunction);
					MeterSettings meter = new MeterSettings(meterType, deserialize.Functions[i].Name);
					// The description is not stored in the serialized data, so it is carried over
					// from the current meter at the same index.
					meter.MeterDescription = settings.MetersCollection[i].MeterDescription;

					meter.Position = deserialize.Functions[i].Position;
					meter.Active = deserialize.Functions[i].Active;
					meter.AnalogRange = (RaltaLia.Windows.Forms.Meter.Range)deserialize.Functions[i].AnalogRange;
					scc.Add( meter );
				}
				settings[ "MetersCollection" ].Value = scc;
			}
			// Pushes the new collection onto the grid and re-registers the inputs of the active
			// meters.
			form.GraphicPanel.InitializeMeters();
		}

		public void AssignSettingsToValues ( ref LVSeriesCompensationSerializable serialize )
		{
			LVSeriesCompensationSettings settings = LVSeriesCompensation.SCSettings;
			LVSeriesCompensationModuleForm form = (LVSeriesCompensationModuleForm)(LVSeriesCompensation.GetApp().MainForm);


			//MetersCollection class will change while the iteration occurs and throw an Enumeration has changed exception.
			for (int i = 0; i < settings.MetersCollection.Count; i++)
			{
				FunctionSerializable function = new FunctionSerializable();
				function.MeterType = settings.MetersCollection[i].MeterType.MeterTypeID;
				function.DeviceType = settings.MetersCollection[i].Functions.GetCurrentFunction().Modes.CurrentType;
				function.CurrentFunctionIndex = settings.MetersCollection[i].Functions.CurrentFunctionIndex;
				function.CurrentModeIndex = settings.MetersCollection[i].Functions.GetCurrentFunction().CurrentModeIndex;
				function.CurrentUnitIndex = settings.MetersCollection[i].Functions.GetCurrentFunction().CurrentUnitsIndex;
				function.Name = settings.MetersCollection[i].MeterName;
				function.Position = settings.MetersCollection[i].Position;
				function.Active = settings.MetersCollection[i].Active;
				function.AnalogRange = (int)settings.MetersCollection[i].AnalogRange;

				// Appends to the existing Functions list, which must already exist and is not
				// cleared first.
				serialize.Functions.Add(function);
			}

			serialize.SamplingWindow = settings.SamplingWindow;
			serialize.FundamentalFreq = settings.FundamentalFreq;
			// Records the main form's location, which AssignValuesToSettings restores.
			serialize.WindowLocation = form.Location;
		}
	}
}
