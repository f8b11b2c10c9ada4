using System.Web.UI.WebControls;
using System;

/// <summary>
/// User Defined Delegate to handle the callback request for Group Summary Footer.
/// </summary>
/// <param name="groupName">Group name,group column name</param>
/// <param name="values">Group values, Distinct values for the group column</param>
/// <param name="row">Group Summary footer row</param>
public delegate void GroupEvent(string groupName, object[] values, GridViewRow row);
