/*
 * Chooses which running-total list ReportPage.TrackTotals adds a column to: report, page or group.
 */
namespace CyvaRo.FrameWork.ReportClass
{
	public enum TotalsScopeEnum
	{
		Report,
		Page,
		Group
	}
}
