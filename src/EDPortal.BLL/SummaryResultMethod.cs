using System.Web.UI.WebControls;
using System;

/// <summary>
/// User Defined Delegate to handle the callback request for returning custom object
/// </summary>
/// <param name="column">Column</param>
/// <param name="groupName">Group Name</param>
/// <returns>Object which need to set directly to the custom summary row</returns>
public delegate object SummaryResultMethod(string column, string groupName);
