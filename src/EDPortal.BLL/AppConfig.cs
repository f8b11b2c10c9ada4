/*
 * Gives the portal and workflow Enterprise Library databases, each built from its named connection
 * string on first read and then kept in a static field.
 */
using Microsoft.Practices.EnterpriseLibrary.Data;

/// <summary>
/// 应用配置：门户数据库与流程数据库（取自配置文件的连接字符串）
/// </summary>
public static class AppConfig
{
    /// <summary>
    /// Null until PortalDataBase is first read.
    /// </summary>
    private static Database portalDataBase;
    private static Database workflowDataBase;

    /// <summary>
    /// 门户数据库（连接字符串 PortalDataBase）
    /// </summary>
    public static Database PortalDataBase
    {
        get { return portalDataBase ?? (portalDataBase = DatabaseFactory.CreateDatabase("PortalDataBase")); }
    }

    /// <summary>
    /// 流程数据库（连接字符串 WorkflowDataBase）
    /// </summary>
    public static Database WorkflowDataBase
    {
        get { return workflowDataBase ?? (workflowDataBase = DatabaseFactory.CreateDatabase("WorkflowDataBase")); }
    }
}
