using System.Web.UI.WebControls;
using System;

/// <summary>
/// User Defined Delegate to handle the callback request for performing custom operation.
/// </summary>
/// <param name="column">column to perform custom operation</param>
/// <param name="groupName">For group the summary row, identify the group so that appropriate operation can be performed</param>
/// <param name="value">value of cell</param>
public delegate void CustomSummaryOperation(string column, string groupName, object value);
