/*
 * Declares a single summary-reporting call returning a bool.
 */
namespace FetchAndProcess.Models
{
    public interface ReportSummaryIntf
    {
        bool reportSummary();
    }
}
