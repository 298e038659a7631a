using System.Windows.Forms;

namespace RaltaLia.Instruments.LVSeriesCompensation
{
	partial class LVSCSetupForm
	{
	}
}
