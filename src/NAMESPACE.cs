/*
 * Declares an empty class named NAMESPACE with no members.
 */
namespace RaltaLia.Instruments.LVSeriesCompensation
{
    public class NAMESPACE
    {
    }
}
