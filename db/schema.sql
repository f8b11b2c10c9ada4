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
    Flag int DEFAULT 1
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

-- The workflow ids kept in a form row's ExtendedAttribute ('PID=<process instance id>;FID=<form id>').
CREATE FUNCTION F_PORTAL_GETPID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'PID=([^;]*)') $$;
CREATE FUNCTION F_PORTAL_GETFID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'FID=([^;]*)') $$;




-- ==== g1 ====
-- HR: leave, attendance, personnel records (g1)
CREATE TABLE EHR_YearLeaveApply (
    YearLeaveApplyID varchar(50) PRIMARY KEY,
    UserId varchar(50),
    UserName varchar(100),
    DeptName varchar(200),
    YearlLeaveType int,
    YearlLeaveTypeName varchar(50),
    HolidayReason varchar(500),
    Remark varchar(500),
    ApplyHolidayDays numeric(18,2),
    Flag int,
    CreateDate timestamp
);

CREATE TABLE EHR_YearLeaveApplyDetail (
    YearLeaveApplyDetailID varchar(50) PRIMARY KEY,
    YearLeaveApplyID varchar(50),
    StartDate timestamp,
    BeginTime varchar(20),
    EndDate timestamp,
    EndTime varchar(20),
    ApplyHolidayDays numeric(18,2),
    SameID varchar(50),
    ApplyHolidayHours numeric(18,2)
);

CREATE TABLE EHR_AnnualLeaveSet (
    AnnualLeaveSetID varchar(50) PRIMARY KEY,
    Years int,
    UserId varchar(50),
    AnnualLeave int
);

CREATE TABLE EHR_SwitchFestivalLeaveDays (
    SwitchFestivalLeaveDaysID varchar(50) PRIMARY KEY,
    UserId varchar(50),
    LoginId varchar(50),
    SwitchTotalHours numeric(18,2),
    SwitchUseHours numeric(18,2),
    SwitchUnUseHours numeric(18,2),
    FestivalTotalHousrs numeric(18,2),
    FestivalUseHours numeric(18,2),
    FestivalUnUseHours numeric(18,2)
);

CREATE TABLE EHR_ANNUALLEAVEAPPLYFORM (
    ANNUALLEAVEAPPLYFORMID varchar(50) PRIMARY KEY,
    APPLYUSERID varchar(50),
    LEAVEYEAR varchar(4),
    VACATIONDAYS int,
    FLAG int,
    EXTENDEDATTRIBUTE text,
    CREATEDATE timestamp
);

CREATE TABLE EHR_ANNUALLEAVEAPPROVAL (
    ANNUALLEAVEAPPROVALID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    USERCODE varchar(50),
    USERNAME varchar(100),
    DEPTID varchar(50),
    DEPTCODE varchar(50),
    DEPTNAME varchar(200),
    SEX varchar(10),
    AGE int,
    WORKDATE timestamp,
    WORKINGAGE int,
    FORMALEXTERNAL varchar(50),
    APPROVALYEAR varchar(4),
    MEMO varchar(500),
    FLAG int,
    CREATEUSERID varchar(50),
    CREATEUSERNAME varchar(100),
    CREATEDATE timestamp,
    LASTMODIFYUSERID varchar(50),
    LASTMODIFYUSERNAME varchar(100),
    LASTMODIFYDATE timestamp,
    ANNUALLEAVESTDAYS int
);

CREATE TABLE EHR_USERCHANGE (
    USERCHANGEID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    ISPASS int,
    CHANGEDATE timestamp,
    CHANGEREASON varchar(500)
);

CREATE TABLE EHR_AcademicDegree (
    AcademicDegreeID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    CertificateName varchar(200),
    IsDegree int,
    Flag int
);

CREATE TABLE EHR_Position (
    POSITIONID varchar(50) PRIMARY KEY,
    POSITIONNAME varchar(200),
    FLAG int
);

CREATE TABLE EHR_PositionUser (
    POSITIONID varchar(50),
    USERID varchar(50),
    PRIMARY KEY (POSITIONID, USERID)
);

CREATE TABLE EHR_FAMILYMEMBER (
    FAMILYMEMBERID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    CreateDate timestamp
);

CREATE TABLE EHR_UB_PersonnelFile (
    PersonnelFileID varchar(50) PRIMARY KEY,
    UserID varchar(50),
    Flag int,
    CreateDate timestamp
);

CREATE TABLE EHR_UB_RewardOrPunishEntity (
    RewardOrPunishID varchar(50) PRIMARY KEY,
    RewardDate timestamp,
    PunishDate timestamp,
    Flag int,
    CreateDate timestamp
);

CREATE TABLE EHR_EYPLOERETIREMENTFORM (
    EMPLOYEERETIREMENTFORMID varchar(50) PRIMARY KEY,
    Flag int
);

CREATE TABLE EHR_PERSONALMOVEMENTFORM (
    PERSONALMOVEMENTFORMID varchar(50) PRIMARY KEY,
    Flag int
);

CREATE TABLE EHR_UB_SendForeignApply (
    SendForeignApplyID varchar(50) PRIMARY KEY,
    SendState varchar(10),
    Flag int,
    CreateDate timestamp,
    ExtendedAttribute text
);

CREATE TABLE EHR_UA_OvertimeApplyForm (
    OvertimeApplyFormID varchar(50) PRIMARY KEY,
    Flag int,
    CreateDate timestamp,
    ExtendedAttribute text
);

CREATE TABLE EHR_BONUS (BONUSID varchar(50) PRIMARY KEY, FLAG int);
CREATE TABLE EHR_CALLBACKPAYFORM (CALLBACKPAYFORMID varchar(50) PRIMARY KEY, FLAG int);
CREATE TABLE EHR_PAYFOROUTEMPLOYER (PAYFOROUTEMPLOYERID varchar(50) PRIMARY KEY, FLAG int);
CREATE TABLE EHR_SINGLEENCOURAGEMENT (SINGLEENCOURAGEMENTID varchar(50) PRIMARY KEY, FLAG int);




-- ==== g2 ====




-- ==== g3 ====




-- ==== g4 ====




-- ==== g5 ====




-- ==== g6 ====




-- ==== g7 ====




-- ==== g8 ====




