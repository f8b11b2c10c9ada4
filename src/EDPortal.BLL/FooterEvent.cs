using System.Web.UI.WebControls;
using System;

/// <summary>
/// User Defined Delegate to handle the callback request for Grand Summary Footer.
/// </summary>
/// <param name="row">Grand summary footer row</param>
public delegate void FooterEvent(GridViewRow row);
