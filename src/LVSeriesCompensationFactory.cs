using System;

using RaltaLia.AcqInterfaces;
using RaltaLia.Localization;
using RaltaLia.LVDacEms.LVEmsCommon;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
	/// <summary>
    /// LVSeriesCompensationFactory implements the LVAppFactory 
    /// abstract class
    /// that provides the capability to instantiate the new 
    /// instrument.
    /// </summary>
    public sealed class LVSeriesCompensationFactory : LVAppFactory
    {
        public LVSeriesCompensationFactory() : base()
        {
        }

        /// <summary>
        /// Creates an instrument object
        /// </summary>
        /// <param name="interfaceType">
        /// The object interface
        /// </param>
        /// <param name="args">
        /// The parameters
        /// </param>
        /// <returns>Object</returns>
        public override Object CreateInstance(Type interfaceType, Object[] args)
        {
            // Dispatch uses the short interface name, so any interface named IInstrument matches
            // regardless of namespace.
            string typeName = interfaceType.Name;
            Object dynamicObj = null;

            switch (typeName)
            {
                case "IInstrument":
                    // Returns the existing singleton rather than creating a new instrument.
                    dynamicObj = (LVSeriesCompensation)LVApp.GetApp(typeof(LVSeriesCompensation));
                    break;

                case "IWindowsFormProxy":
                		System.Windows.Forms.Form myForm = LVSeriesCompensation.GetApp().MainForm;
                		// With no main form, the result is null.
                		if (myForm != null)
                    {
                    	dynamicObj = new LVSeriesCompensationFormProxy(myForm);
                    }
                    break;

                default:
                    // Any other interface type throws.
                    throw new Exception(
                        "Le type " + interfaceType.FullName +
                        " n'est pas connu de " + base.GetType().FullName);
            }
            return dynamicObj;
        }
    }
}
