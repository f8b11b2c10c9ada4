-- The portal's database as the business layer reads and writes it: the product's tables, views and functions that the
-- jobs use, and the portal's own organization and configuration tables that its SQL joins. Plain PostgreSQL, loaded
-- after stubs/sqlserver-compat.sql into a database whose search_path is dbo, public.
SET search_path = dbo, public;

-- ==== portal ====

-- Configuration objects of Belbeto.Configuration.BaseConfig, one row per config Id.
CREATE TABLE PortalConfig (
    ConfigId varchar(36) PRIMARY KEY,
    ConfigName varchar(200),
    ConfigData text
);

-- The portal's organization: units, users and the users' HR profile.
CREATE TABLE OrganizationOfficial (
    OrgUnitId varchar(50) PRIMARY KEY,
    OrgUnitCode varchar(50),
    OrgUnitName varchar(200),
    ParentID varchar(50),
    OrgUnitLevel int,
    Sort int,
    Flag int DEFAULT 1
);

-- The organizations (departments and projects) and their roles; OrganizationOfficial holds the official departments.
CREATE TABLE OrganizationUnit (
    OrganizationId varchar(50) PRIMARY KEY,
    OrganizationName varchar(200),
    OrganizationCode varchar(50)
);

CREATE TABLE OrganizationRoles (
    RoleId varchar(50) PRIMARY KEY,
    RoleName varchar(100),
    OrganizationType int
);

CREATE TABLE OrganizationUsersInRoles (
    UserId varchar(50),
    OrganizationId varchar(50),
    RoleId varchar(50),
    LeaveDate timestamp,
    PRIMARY KEY (UserId, OrganizationId, RoleId)
);

CREATE TABLE OrganizationUsers (
    UserId varchar(50) PRIMARY KEY,
    UserCode varchar(50),
    UserName varchar(100),
    LoginId varchar(100),
    AbbrName varchar(100),
    OrganizationId varchar(50),
    Flag int DEFAULT 1
);

CREATE TABLE OrganizationUserProfile (
    UserId varchar(50) PRIMARY KEY,
    Sex varchar(10),
    Birthday timestamp,
    WorkDate timestamp,
    FormalExternal varchar(50),
    State varchar(50),
    IsInCorp int,
    InCorpDate timestamp
);

-- The HR view of the active users.
CREATE VIEW V_EHR_USERS AS
SELECT U.UserId, U.UserCode, U.UserName, U.LoginId, U.Flag, O.OrgUnitId, O.OrgUnitCode, O.OrgUnitName,
       P.Sex, DATEDIFF('year', P.Birthday, GETDATE()) AS Age, P.WorkDate, P.FormalExternal, P.State, P.IsInCorp, P.InCorpDate
FROM OrganizationUsers U
LEFT JOIN OrganizationOfficial O ON O.OrgUnitId = U.OrganizationId
LEFT JOIN OrganizationUserProfile P ON P.UserId = U.UserId;

-- The workflow engine's forms, process instances and activity instances.
CREATE TABLE WorkflowFormDefinition (
    ObjectId varchar(50) PRIMARY KEY,
    FormId int,
    FormName varchar(200),
    FormCode varchar(100),
    PackageName varchar(200),
    XpdlId varchar(100),
    FormType varchar(100),
    TypeIndex int,
    FormUri varchar(500),
    Sort int,
    IsPublic int,
    PrimaryVersion varchar(20),
    MinorVersion varchar(20),
    ModuleId varchar(50),
    IsXForm int,
    AppAcl int,
    StartMode int,
    FormIcon varchar(200),
    Flag int
);

CREATE TABLE WorkflowProcessInstance (
    ProcessInstanceId varchar(50) PRIMARY KEY,
    ProcessId varchar(50),
    ProcessName varchar(200),
    ProcessInstanceName varchar(500),
    PackageName varchar(200),
    FormId int,
    BusinessId varchar(100),
    ProcessStatus int,
    PriorityLevel int,
    SecretLevel int,
    CreatorName varchar(100),
    CreatorOrganizationId varchar(50),
    CreatorOrganizationName varchar(200)
);

CREATE TABLE ProcessActivityInstance (
    ActivityInstanceId varchar(50) PRIMARY KEY,
    ProcessInstanceId varchar(50),
    ActivityName varchar(200),
    ActivityStatus int,
    AlertTimes int,
    ReceiveDateTime timestamp,
    ReadDateTime timestamp,
    PartId varchar(50),
    PartName varchar(100)
);

-- The workflow ids kept in a form row's ExtendedAttribute ('PID=<process instance id>;FID=<form id>').
CREATE FUNCTION F_PORTAL_GETPID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'PID=([^;]*)') $$;
CREATE FUNCTION F_PORTAL_GETFID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'FID=([^;]*)') $$;




-- ==== g1 ====




-- ==== g2 ====




-- ==== g3 ====




-- ==== g4 ====

-- Workflow helpers (FormHelper): users' reusable opinions, activity opinions, followed and linked processes.
CREATE TABLE WorkflowUserOpinion (
    OpinionId varchar(50) PRIMARY KEY,
    OpinionContent text,
    CreateUserId varchar(50),
    CreateUserName varchar(100),
    CreateDate timestamp
);

CREATE TABLE ActivityInstanceExtend (
    ActivityInstanceId varchar(50) PRIMARY KEY,
    ProcessInstanceId varchar(50),
    OpinionContent text
);

CREATE TABLE WorkflowAttentionMapping (
    ProcessInstanceId varchar(50),
    UserId varchar(50),
    CreateDate timestamp,
    PRIMARY KEY (ProcessInstanceId, UserId)
);

CREATE TABLE WorkflowLinkedMapping (
    MainProcessId varchar(50),
    LinkedProcessId varchar(50),
    LinkedProcessStartDate timestamp,
    CreaterId varchar(50),
    CreaterName varchar(100),
    PRIMARY KEY (MainProcessId, LinkedProcessId)
);

-- Links a process to a main process once, dated by the linked process's first activity; gives the rows added.
CREATE FUNCTION P_WF_ADDWORKFLOWMAPPING(p_mainid varchar, p_linkid varchar, p_createrid varchar, p_createname varchar)
RETURNS int LANGUAGE sql AS $$
    WITH added AS (
        INSERT INTO WorkflowLinkedMapping (MainProcessId, LinkedProcessId, LinkedProcessStartDate, CreaterId, CreaterName)
        SELECT p_mainid, p_linkid, (SELECT MIN(ReceiveDateTime) FROM ProcessActivityInstance WHERE ProcessInstanceId = p_linkid),
               p_createrid, p_createname
        WHERE NOT EXISTS (SELECT 1 FROM WorkflowLinkedMapping WHERE MainProcessId = p_mainid AND LinkedProcessId = p_linkid)
        RETURNING 1)
    SELECT COUNT(*)::int FROM added;
$$;

-- The pending activities of the process instances.
CREATE VIEW V_WF_EXEINGFLOW AS
SELECT P.ActivityInstanceId, W.ProcessInstanceId, W.FormId, W.BusinessId, P.PartId, P.ActivityName
FROM ProcessActivityInstance P
JOIN WorkflowProcessInstance W ON W.ProcessInstanceId = P.ProcessInstanceId
WHERE P.ActivityStatus = 1;

-- Delegations of a user's work on a form (to-do lists) and forwarded (CC) activities.
CREATE TABLE ActivityWorkConsign (
    UserId varchar(50),
    ConsignUserId varchar(50),
    FormId int,
    StartDate timestamp,
    EndDate timestamp,
    PRIMARY KEY (UserId, ConsignUserId, FormId)
);

CREATE TABLE ActivityInstanceForward (
    ActivityInstanceForwardId varchar(50) PRIMARY KEY,
    ProcessInstanceId varchar(50),
    FormId int,
    ReceiveUserId varchar(50),
    ReadDateTime timestamp
);

-- Daily serial numbers per business (CommonFunction.CreateSerialNumber): the next number of the day.
CREATE TABLE SerialNumber (
    BusinessName varchar(100),
    SerialDate varchar(8),
    SerialNum int,
    PRIMARY KEY (BusinessName, SerialDate)
);

CREATE FUNCTION USP_GetSerialNumber(p_businessname varchar, p_serialdate varchar) RETURNS int LANGUAGE sql AS $$
    INSERT INTO SerialNumber VALUES (p_businessname, p_serialdate, 1)
    ON CONFLICT (BusinessName, SerialDate) DO UPDATE SET SerialNum = SerialNumber.SerialNum + 1
    RETURNING SerialNum;
$$;

CREATE TABLE MutualFilePlan (
    MutualFilePlanId varchar(50) PRIMARY KEY,
    RollId varchar(50),
    MutualFileCode varchar(100)
);

-- Budget screens: warning lamps by rate band (WarnType 0 income, 1 expense) and the yearly budgeting flows.
CREATE TABLE WarnData (
    WarnDataId varchar(50) PRIMARY KEY,
    WarnMinNum numeric(18,4),
    WarnMaxNum numeric(18,4),
    WarnType varchar(10),
    WarnUrl varchar(500)
);

CREATE TABLE YearBudgetingFlow (
    YearBudgetingFlowId varchar(50) PRIMARY KEY,
    FillInYear int,
    CentralizedDeptName varchar(200)
);

-- Budget management (BMKPMS catalog): cost items, flow-to-project rules, budget execution rows and the execution sheet.
CREATE TABLE ParamCostItems (
    ParamCostItemsId varchar(50) PRIMARY KEY,
    ParamCostItemsName varchar(200),
    ParentCostItemsId varchar(50),
    InUse int
);

CREATE TABLE ParamPlatFlow (
    ParamPlatFlowId varchar(50) PRIMARY KEY,
    App_Code varchar(20)
);

CREATE TABLE ParamFlowProjects (
    ParamFlowProjectsId varchar(50) PRIMARY KEY,
    ParamPlatFlowId varchar(50),
    FirstLevelProjectId varchar(50)
);

CREATE TABLE ParamProjectDetail (
    ParamProjectDetailId varchar(50) PRIMARY KEY,
    ProjectId varchar(50),
    ParamFlowProjectsId varchar(50),
    Para1 varchar(500),
    Para2 varchar(500),
    Para3 varchar(500)
);

CREATE TABLE BMISBudgetProjectExecuteEntity (
    BudgetProjectExecuteEntityId varchar(50) PRIMARY KEY,
    ParentExeId varchar(50),
    CurrentRecordType int,
    IsAddLower int,
    ParamBizTable varchar(100),
    BudgetProjectId varchar(50),
    BudgetProjectCode varchar(100),
    BudgetProjectName varchar(200),
    BudgetProjectInfoId varchar(50),
    FirstLevelBudgetProjectId varchar(50),
    ParamCostItemsId varchar(50),
    ProjectLevel int,
    FillInYear int,
    BusinessDeptId varchar(50), BusinessDeptCode varchar(50), BusinessDeptName varchar(200),
    PrepareDeptId varchar(50), PrepareDeptCode varchar(50), PrepareDeptName varchar(200),
    Y numeric(18,2), YE numeric(18,2), YF numeric(18,2),
    M1 numeric(18,2), M2 numeric(18,2), M3 numeric(18,2), M4 numeric(18,2), M5 numeric(18,2), M6 numeric(18,2),
    M7 numeric(18,2), M8 numeric(18,2), M9 numeric(18,2), M10 numeric(18,2), M11 numeric(18,2), M12 numeric(18,2),
    ME1 numeric(18,2), ME2 numeric(18,2), ME3 numeric(18,2), ME4 numeric(18,2), ME5 numeric(18,2), ME6 numeric(18,2),
    ME7 numeric(18,2), ME8 numeric(18,2), ME9 numeric(18,2), ME10 numeric(18,2), ME11 numeric(18,2), ME12 numeric(18,2),
    MF1 numeric(18,2), MF2 numeric(18,2), MF3 numeric(18,2), MF4 numeric(18,2), MF5 numeric(18,2), MF6 numeric(18,2),
    MF7 numeric(18,2), MF8 numeric(18,2), MF9 numeric(18,2), MF10 numeric(18,2), MF11 numeric(18,2), MF12 numeric(18,2)
);

CREATE VIEW USV_BudgetProjectExe AS SELECT * FROM BMISBudgetProjectExecuteEntity;

CREATE TABLE BizTables (
    BizId varchar(50) PRIMARY KEY,
    BizCode varchar(100),
    BizName varchar(200)
);

CREATE VIEW USV_BizTablesView AS SELECT BizId, BizCode, BizName FROM BizTables;

-- The ancestors (ExeId, level) of a budget project's execution row of a year, for its prepare or its business dept.
CREATE FUNCTION USF_BMIS_GetParentProjectInfo(p_budgetprojectid varchar, p_year varchar, p_preparedeptid varchar)
RETURNS TABLE (ExeId varchar, plevel int) LANGUAGE sql AS $$
    WITH RECURSIVE up AS (
        SELECT e.ParentExeId AS ExeId, 1 AS plevel FROM BMISBudgetProjectExecuteEntity e
        WHERE upper(e.BudgetProjectId) = upper(p_budgetprojectid) AND e.FillInYear::varchar = p_year
          AND e.PrepareDeptId = p_preparedeptid AND e.ParentExeId IS NOT NULL
        UNION ALL
        SELECT e.ParentExeId, up.plevel + 1 FROM BMISBudgetProjectExecuteEntity e
        JOIN up ON e.BudgetProjectExecuteEntityId = up.ExeId WHERE e.ParentExeId IS NOT NULL)
    SELECT ExeId, plevel FROM up;
$$;

CREATE FUNCTION USF_BMIS_GetParentProjectInfo2(p_budgetprojectid varchar, p_year varchar, p_businessdeptid varchar)
RETURNS TABLE (ExeId varchar, plevel int) LANGUAGE sql AS $$
    WITH RECURSIVE up AS (
        SELECT e.ParentExeId AS ExeId, 1 AS plevel FROM BMISBudgetProjectExecuteEntity e
        WHERE upper(e.BudgetProjectId) = upper(p_budgetprojectid) AND e.FillInYear::varchar = p_year
          AND e.BusinessDeptId = p_businessdeptid AND e.ParentExeId IS NOT NULL
        UNION ALL
        SELECT e.ParentExeId, up.plevel + 1 FROM BMISBudgetProjectExecuteEntity e
        JOIN up ON e.BudgetProjectExecuteEntityId = up.ExeId WHERE e.ParentExeId IS NOT NULL)
    SELECT ExeId, plevel FROM up;
$$;

CREATE TABLE BM_BUDPROEXESHEET (
    BudProExeSheetId varchar(50) PRIMARY KEY,
    RelBussinessId varchar(50),
    IsConfirm int,
    ConfirmDate timestamp,
    HandleUserId varchar(50),
    HandleUserName varchar(100),
    BudgetProjectId varchar(50),
    BudProExeEntityId varchar(50),
    ParentExeId varchar(50),
    Year varchar(4),
    Month varchar(2),
    BusinessDeptId varchar(50),
    PrepareDeptId varchar(50),
    ThisYE numeric(18,2)
);

-- The legacy OA workflow (DICP catalog): applications, process instances, work items, delegations, users.
CREATE TABLE App_Dict (
    App_Code int PRIMARY KEY,
    App_Name varchar(200),
    App_Type varchar(20),
    App_IsEnabled int,
    SortIndex int
);

CREATE TABLE WF_Proc_Inst (
    Proc_Id int PRIMARY KEY,
    Proc_Name varchar(500),
    Impo_Level int,
    Creator_Name varchar(100),
    Creator_DeptName varchar(200),
    Secret int,
    Start_Time timestamp,
    End_Time timestamp,
    Data_Locator varchar(100),
    Flow_Tag int
);

CREATE TABLE WF_Work_Items (
    Proc_Id int,
    Task_Id int,
    App_Code int,
    Read_Time timestamp,
    Rece_Time timestamp,
    Part_Id varchar(50),
    Part_Name varchar(100),
    Part_DeptName varchar(200),
    Part_DeptId varchar(50),
    Current_Acti varchar(100),
    Finish_Time timestamp,
    Assignee_Id varchar(50),
    Assignee_Name varchar(100),
    Task_Stat int,
    PRIMARY KEY (Proc_Id, Task_Id)
);

CREATE TABLE Org_Delegates (
    Agent_Id varchar(50),
    UserId varchar(50),
    App_Code int,
    Start_Time timestamp,
    End_Time timestamp,
    PRIMARY KEY (Agent_Id, UserId, App_Code)
);

CREATE TABLE Org_Users (
    UserId varchar(50) PRIMARY KEY,
    Login_Id varchar(100)
);

-- Bid plan fix/change form (MBM) and its attachments.
CREATE TABLE MBM_BIDPLANFIXORCHANGE (
    BidPlanFixOrChangeId varchar(50) PRIMARY KEY,
    BidNumber varchar(100),
    CustomerAddress varchar(500),
    ContactManId varchar(50),
    ContactManName varchar(100),
    ContactManPhone varchar(50),
    BidNum varchar(50),
    ScaleRank varchar(50),
    ProjectItemCount varchar(50),
    TenderCharacter varchar(100),
    BusinessDocSubmit varchar(100),
    TechnologyDocSubmit varchar(100),
    BiddingDocSubmit varchar(100),
    TbbidSubmitPlace varchar(200),
    IsCompetition varchar(10),
    SplicingDatetime varchar(50),
    StartBidDay varchar(50),
    BailSum varchar(50),
    BidSecuritySumit varchar(100)
);

CREATE TABLE MBM_BIDFILEDETAIL (
    FileDetailId varchar(50) PRIMARY KEY,
    BidPlanFixOrChangeId varchar(50),
    FileSourceId varchar(50)
);




-- ==== g5 ====




-- ==== g6 ====




-- ==== g7 ====




-- ==== g8 ====




