using System.Web.UI.WebControls;

/// <summary>
/// Summary operation is an operation that performed by generator to calculate the summaries
/// </summary>
public enum SummaryOperation
{
    /// <summary>
    /// sum, add all value
    /// </summary>
    Sum,
    /// <summary>
    /// Avg, calculate average
    /// </summary>
    Avg,
    /// <summary>
    /// count, count number of rows
    /// </summary>
    Count,
    /// <summary>
    /// Custom, user will handle custom operation in separate event.
    /// </summary>
    Custom
}
