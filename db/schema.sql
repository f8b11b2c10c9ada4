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

-- The organizations (departments and projects); OrganizationOfficial holds the official departments.
CREATE TABLE OrganizationUnit (
    OrganizationId varchar(50) PRIMARY KEY,
    OrganizationName varchar(200),
    OrganizationCode varchar(50)
);

CREATE TABLE OrganizationUsers (
    UserId varchar(50) PRIMARY KEY,
    UserCode varchar(50),
    UserName varchar(100),
    LoginId varchar(100),
    AbbrName varchar(100),
    OrganizationId varchar(50),
    Phone varchar(50),
    MobilePhone varchar(50),
    Email varchar(100),
    Sex varchar(10),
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
    InCorpDate timestamp,
    IdentityCardNO varchar(50),
    Specialty varchar(100),
    BankCardNumber varchar(50),
    ComputerCode varchar(50),
    PoliticalLandscape varchar(50),
    UserRank varchar(50),
    Degree varchar(50),
    UserGrade varchar(50)
);

-- Groups and departments of the organization: each unit with its department (a department, level 2 or unlevelled, is its
-- own DeptID; a unit of level 3 belongs to its parent).
CREATE VIEW V_OU_GroupAndDept AS
SELECT O.OrgUnitId, O.OrgUnitCode, O.OrgUnitName, D.OrgUnitId AS DeptID, D.OrgUnitCode AS DeptCode, D.OrgUnitName AS DeptName, O.ParentID
FROM OrganizationOfficial O
JOIN OrganizationOfficial D ON D.OrgUnitId = CASE WHEN O.OrgUnitLevel > 2 THEN O.ParentID ELSE O.OrgUnitId END;

-- The HR view of the portal's users.
CREATE VIEW V_EHR_USERS AS
SELECT U.UserId, U.UserCode, U.UserName, U.LoginId, U.Flag, O.OrgUnitId, O.OrgUnitCode, O.OrgUnitName,
       P.Sex, DATEDIFF('year', P.Birthday, GETDATE()) AS Age, P.WorkDate, P.FormalExternal, P.State, P.IsInCorp, P.InCorpDate,
       P.Birthday, P.IdentityCardNO, U.MobilePhone, P.Specialty, G.DeptID
FROM OrganizationUsers U
LEFT JOIN OrganizationOfficial O ON O.OrgUnitId = U.OrganizationId
LEFT JOIN V_OU_GroupAndDept G ON G.OrgUnitId = U.OrganizationId
LEFT JOIN OrganizationUserProfile P ON P.UserId = U.UserId;

-- The workflow ids kept in a form row's ExtendedAttribute ('PID=<process instance id>;FID=<form id>').
CREATE FUNCTION F_PORTAL_GETPID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'PID=([^;]*)') $$;
CREATE FUNCTION F_PORTAL_GETFID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'FID=([^;]*)') $$;

-- The portal's parameter lists (Belbeto.Configuration.PortalParamFactory): items of a key, each a value and a text.
CREATE TABLE PortalParamItem (
    ParamKey varchar(100),
    ItemValue varchar(100),
    ItemText varchar(200),
    Sort int,
    PRIMARY KEY (ParamKey, ItemValue)
);

-- The portal's attachments, by the form (FileSourceId) and the kind of attachment (FileSourceFlag).
CREATE TABLE PortalFileStorage (
    FileId varchar(50) PRIMARY KEY,
    FileSourceId varchar(50),
    FileSourceFlag varchar(50),
    FileName varchar(500),
    CreateDate timestamp
);

-- The workflow engine's form definitions.
CREATE TABLE WorkflowFormDefinition (
    FormID varchar(50) PRIMARY KEY,
    FormName varchar(200),
    XPDLID varchar(50),
    PackageName varchar(200),
    ObjectId varchar(50) UNIQUE,
    FormCode varchar(100),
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

-- The portal's serial numbers: USP_Portal_GetSerialNumber(name, flag) hands out the next number of that name and flag.
CREATE TABLE PortalSerialNumber (
    SerialName varchar(100),
    Flag varchar(100),
    CurrentNumber int,
    PRIMARY KEY (SerialName, Flag)
);
CREATE FUNCTION USP_Portal_GetSerialNumber(text, text) RETURNS int LANGUAGE sql AS $$
    INSERT INTO PortalSerialNumber (SerialName, Flag, CurrentNumber) VALUES ($1, $2, 1)
    ON CONFLICT (SerialName, Flag) DO UPDATE SET CurrentNumber = PortalSerialNumber.CurrentNumber + 1
    RETURNING CurrentNumber $$;

-- SQL Server's catalog as SqlHelper.GetTableColumn reads it: the tables of dbo and their columns (names compared
-- case-insensitively, as SQL Server's collation does).
CREATE EXTENSION IF NOT EXISTS citext SCHEMA public;
CREATE VIEW sysobjects AS
    SELECT c.oid::int AS id, c.relname::citext AS name, (CASE c.relkind WHEN 'r' THEN 'U' ELSE 'V' END)::varchar AS xtype
    FROM pg_class c JOIN pg_namespace n ON n.oid = c.relnamespace WHERE n.nspname = 'dbo' AND c.relkind IN ('r', 'v');
CREATE VIEW syscolumns AS
    SELECT attrelid::int AS id, attname::varchar AS name, atttypid::int AS xtype, attnum::int AS colid, 0 AS cdefault
    FROM pg_attribute WHERE attnum > 0 AND NOT attisdropped;
CREATE VIEW systypes AS SELECT oid::int AS xusertype, typname::varchar AS name FROM pg_type;
CREATE VIEW syscomments AS SELECT 0 AS id, ''::text AS text WHERE false;
CREATE SCHEMA IF NOT EXISTS sys;
CREATE VIEW sys.extended_properties AS SELECT 0 AS major_id, 0 AS minor_id, ''::varchar AS name, ''::text AS value WHERE false;

-- Roles of the portal's users in units and projects.
CREATE TABLE OrganizationRoles (
    RoleId varchar(50) PRIMARY KEY,
    RoleName varchar(200),
    OrganizationType int,
    RoleScope int -- g3: 2 = project role
);

CREATE TABLE OrganizationUsersInRoles (
    UserId varchar(50),
    RoleId varchar(50),
    OrganizationId varchar(50),
    LeaveDate timestamp,
    ConfigState int, SpecialtyId varchar(50), SpecialtyOfProjectEntityId varchar(50) -- g3: project roles
);

-- The workflow engine's process and activity instances, by the business record they carry.
CREATE TABLE WorkflowProcessInstance (
    ProcessInstanceId varchar(50) PRIMARY KEY,
    BusinessId varchar(50),
    ProcessStatus int,
    FormId varchar(50), CreatorName varchar(100), PriorityLevel int, -- g5
    ProcessId varchar(50),
    ProcessName varchar(200),
    ProcessInstanceName varchar(500),
    PackageName varchar(200),
    SecretLevel int,
    CreatorOrganizationId varchar(50),
    CreatorOrganizationName varchar(200)
);

CREATE TABLE ProcessActivityInstance (
    ActivityInstanceId varchar(50) PRIMARY KEY,
    ProcessInstanceId varchar(50),
    ActivityName varchar(200),
    ReadDateTime timestamp,
    ActivityId varchar(50), PartId varchar(50), PartName varchar(100), ActivityStatus int, FinishDateTime timestamp, -- g5
    AlertTimes int,
    ReceiveDateTime timestamp
);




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

-- HR: qualifications, salary and payroll, external affairs, labour contracts.
-- Ids are varchar (the code writes Guid.NewGuid() and binds ids as strings).

-- J1-J3 practice qualifications / specialists / project managers (TYPEFLAG 1/2/3)
CREATE TABLE EHR_PRACTICEQUALIF (
    PRACTICEQUALIFID varchar(50) PRIMARY KEY,
    PERSONNELINFOID varchar(50),
    PERSONNELCODE varchar(50),
    TYPEFLAG int,
    FLAG int,
    AGE int,
    DEPTID varchar(50),
    QUAFLIFICATIONNAME varchar(200),
    QUAFLIFICATIONLEVEL varchar(50),
    QUAFLIFICATIONGETDATE timestamp,
    EFFECTIVEENDTIME timestamp,
    ISSUEUNIT varchar(200)
);

CREATE TABLE EHR_ParamDetail (
    ParamDetailID varchar(50) PRIMARY KEY,
    ParamDetailName varchar(200),
    Flag int,
    Sort int
);

-- J4 technical titles
CREATE TABLE EHR_TECHQUALIF (
    TECHQUALIFID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    TECHQUALIFNAME varchar(200),
    TECHQUALIFSERIES varchar(200),
    TECHQUALIFLEVEL varchar(50),
    QUALIFYINGTIME timestamp,
    ISHIGHEST int,
    ISAPPOINT int,
    ISSPECIAL int,
    APPROVALUNIT varchar(200),
    FLAG int
);

-- J5/J6 salary grades
CREATE TABLE EHR_POSITIONSALARY (
    POSITIONSALARYID varchar(50) PRIMARY KEY,
    POSITIONSALARYRANK varchar(50),
    POSITIONSALARY numeric(18,2),
    FLAG int
);

CREATE TABLE EHR_SKILLSALARY (
    SKILLSALARYID varchar(50) PRIMARY KEY,
    SKILLSALARYRANK varchar(50),
    SKILLSALARY numeric(18,2),
    FLAG int
);

-- J7 salary adjustment
CREATE TABLE EHR_US_SalaryAdjustment (
    SalaryAdjustmentID varchar(50) PRIMARY KEY,
    AdjustedYear int,
    AdjustedMonth int,
    Flag int
);

CREATE TABLE EHR_US_SalaryAdjustmentDetail (
    SalaryAdjustmentDetailID varchar(50) PRIMARY KEY,
    SalaryAdjustmentID varchar(50),
    Flag int,
    CreateDate timestamp
);

-- J8 contract-staff attendance
CREATE TABLE EHR_EXTERNALATTENDANCEFORM (
    EXTERNALATTENDANCEFORMID varchar(50) PRIMARY KEY,
    EXTENDEDATTRIBUTE text
);

CREATE TABLE EHR_EXTERNALATTENDANCEDETAIL (
    EXTERNALATTENDANCEDETAILID varchar(50) PRIMARY KEY,
    EXTERNALATTENDANCEFORMID varchar(50),
    USERID varchar(50),
    USERCODE varchar(50),
    USERNAME varchar(100),
    DEPTID varchar(50),
    DEPTCODE varchar(50),
    DEPTNAME varchar(200)
);

-- J9 formal-staff allowances (EHR_ALLOWANCELIST must have no USERID/YEAR/MONTH)
CREATE TABLE EHR_FORMALWORKALLOWANCE (
    FORMALWORKALLOWANCEID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    USERCODE varchar(50),
    USERNAME varchar(100),
    DEPTID varchar(50),
    DEPTCODE varchar(50),
    DEPTNAME varchar(200),
    YEAR varchar(10),
    MONTH varchar(10),
    FLAG int
);

CREATE TABLE EHR_ALLOWANCELIST (
    ALLOWANCELISTID varchar(50) PRIMARY KEY,
    FORMALWORKALLOWANCEID varchar(50),
    ALLOWANCECONTENT varchar(200),
    ALLOWANCEAMOUNT numeric(18,2),
    ISNEEDTAX varchar(10)
);

-- J10 basic salary master (no YEAR/MONTH)
CREATE TABLE EHR_FORMALWORKBASICSALARY (
    FORMALWORKBASICSALARYID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    USERCODE varchar(50),
    DEPTID varchar(50),
    DEPTNAME varchar(200),
    FLAG int,
    AJUSTSALARYDATE timestamp,
    POSITIONSALARY numeric(18,2),
    SKILLSALARY numeric(18,2),
    WORKINGAGESALARY numeric(18,2),
    TARGETAWARD numeric(18,2),
    HUNDREDALLOWANCE numeric(18,2),
    PRISEALLOWANCE numeric(18,2),
    BOOKALLOWANCE numeric(18,2),
    WATERALLOWANCE numeric(18,2),
    WASHALLOWANCE numeric(18,2),
    CHILDALLOWANCE numeric(18,2),
    HOUSEALLOWANCE numeric(18,2),
    REGALLOWANCE numeric(18,2),
    TRAFFICALLOWANCE numeric(18,2),
    MEALALLOWANCE numeric(18,2),
    HOUSERENT numeric(18,2),
    DEDUCTPUBLICFUND numeric(18,2),
    DEDUCTMEDICARE numeric(18,2),
    ENTERPRISEANNUITY numeric(18,2),
    DEDUCTUNEMPLOYEDINS numeric(18,2),
    DEDUCTENDOWMENTINS numeric(18,2),
    TAXOFENTERPRISEANNUITY numeric(18,2),
    OILCARDAMOUNT numeric(18,2)
);

-- J11 payroll form, its detail (no YEAR/MONTH) and the salary slips
CREATE TABLE EHR_FORMALWORKPAYROLLFORM (
    FORMALWORKPAYROLLFORMID varchar(50) PRIMARY KEY,
    YEAR varchar(10),
    MONTH varchar(10),
    EXTENDEDATTRIBUTE text
);

CREATE TABLE EHR_FORMALWORKPAYROLLDETAIL (
    FORMALWORKPAYROLLDETAILID varchar(50) PRIMARY KEY,
    FORMALWORKPAYROLLFORMID varchar(50),
    USERID varchar(50),
    USERCODE varchar(50),
    USERNAME varchar(100),
    DEPTID varchar(50),
    DEPTCODE varchar(50),
    DEPTNAME varchar(200),
    SICKLEAVE int,
    PERSONALLEAVE int,
    WEDFUNHOMELEAVE int,
    ABSENTEEISM int,
    MATERNITYLEAVE int,
    LEGALHOLIDYOVERTIEMDAYS int,
    WEEKENDOVERTIMEDAYS int,
    DAILYOVERTIMEDAYS int,
    MEALALLOWANCEDEDUCT numeric(18,2),
    TARGETAWARDDEDUCT numeric(18,2),
    ATTENDENCEAWARDDEDUCT numeric(18,2),
    POSANDSKIDEDUCT numeric(18,2),
    ABSENCEDEDUCTSUM numeric(18,2),
    OVERTIEMSUM numeric(18,2),
    BONUSINADWANCE numeric(18,2),
    SINGLEAWARD numeric(18,2),
    DEPTSINGLEAWARD numeric(18,2),
    AREAALLOWANCE numeric(18,2),
    DEPTPERFORMENCEBONUS numeric(18,2)
);

CREATE TABLE EHR_FORMALWORKSALARYDETAIL (
    FORMALWORKSALARYDETAILID varchar(50) PRIMARY KEY,
    COMPUTERCODE varchar(50),
    USERID varchar(50),
    USERCODE varchar(50),
    USERNAME varchar(100),
    DEPTID varchar(50),
    DEPTCODE varchar(50),
    DEPTNAME varchar(200),
    YEARMONTH varchar(10),
    YEAR varchar(10),
    MONTH varchar(10),
    POSITIONSALARY numeric(18,2),
    SKILLSALARY numeric(18,2),
    WORKINGAGESALARY numeric(18,2),
    TARGETAWARD numeric(18,2),
    HUNDREDALLOWANCE numeric(18,2),
    PRISEALLOWANCE numeric(18,2),
    BOOKALLOWANCE numeric(18,2),
    WATERALLOWANCE numeric(18,2),
    WASHALLOWANCE numeric(18,2),
    CHILDALLOWANCE numeric(18,2),
    HOUSEALLOWANCE numeric(18,2),
    REGALLOWANCE numeric(18,2),
    BONUSINADWANCE numeric(18,2),
    SINGLEAWARD numeric(18,2),
    DEPTSINGLEAWARD numeric(18,2),
    AREAALLOWANCE numeric(18,2),
    OVERTIEMSUM numeric(18,2),
    DEPTPERFORMENCEBONUS numeric(18,2),
    TRAFFICALLOWANCE numeric(18,2),
    MEALALLOWANCE numeric(18,2),
    HEATINGALLOWANCE numeric(18,2),
    YEARLEAVEALLOWANCE numeric(18,2),
    HOLIDAYALLOWANCE numeric(18,2),
    OTHERAMOUNT1 numeric(18,2),
    OTHERAMOUNT2 numeric(18,2),
    SHOULDBESENTAMOUNT numeric(18,2),
    ABSENCEDEDUCTSUM numeric(18,2),
    HOUSERENT numeric(18,2),
    DEDUCTPUBLICFUND numeric(18,2),
    DEDUCTMEDICARE numeric(18,2),
    ENTERPRISEANNUITY numeric(18,2),
    DEDUCTUNEMPLOYEDINS numeric(18,2),
    DEDUCTENDOWMENTINS numeric(18,2),
    HEATINGDEDUCT numeric(18,2),
    WATERDEDUCT numeric(18,2),
    OTHERDEDUCT1 numeric(18,2),
    OTHERDEDUCT2 numeric(18,2),
    SUMDEDUCT numeric(18,2),
    ACTUALPAYAMOUNT numeric(18,2),
    TAXOFENTERPRISEANNUITY numeric(18,2),
    TAXABLEWAGES numeric(18,2),
    PERSONALTAX numeric(18,2),
    INCARDAMOUNT numeric(18,2),
    OILCARDAMOUNT numeric(18,2),
    ACTUALINCARDAMOUNT numeric(18,2),
    FLAG int,
    CREATEUSERID varchar(50),
    CREATEUSERNAME varchar(100),
    CREATEDATE timestamp,
    LASTMODIFYUSERID varchar(50),
    LASTMODIFYUSERNAME varchar(100),
    LASTMODIFYDATE timestamp
);

-- J13-J15 external affairs
CREATE TABLE EHR_BUSINESSPASSPORT (
    BUSINESSPASSPORTID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    USERNAME varchar(100),
    USERCODE varchar(50),
    DEPTID varchar(50),
    DEPTNAME varchar(200),
    SUBDEPTID varchar(50),
    SUBDEPTNAME varchar(200),
    FLAG int
);

CREATE TABLE EHR_PASSPORTINFO (
    PASSPORTINFOID varchar(50) PRIMARY KEY,
    BUSINESSPASSPORTID varchar(50),
    PASSPORTTYPE varchar(50),
    PASSPORTNUMBER varchar(50),
    PASSPORTSTARTDATE timestamp,
    PASSPORTENDDATE timestamp,
    ISLOAN varchar(10),
    LOANDATE timestamp,
    ISOVERDUE varchar(10)
);

CREATE TABLE EHR_EXITPROVEINFO (
    EXITPROVEINFOID varchar(50) PRIMARY KEY,
    BUSINESSPASSPORTID varchar(50),
    PASSPORTNUMBER varchar(50),
    VISITNATION varchar(200),
    STARTDATE timestamp,
    ENDDATE timestamp,
    KIND varchar(50),
    ISLOAN varchar(10),
    LOANDATE timestamp,
    ISOVERDUE varchar(10)
);

CREATE TABLE EHR_PRIVATEPASSPORT (
    PRIVATEPASSPORTID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    DEPTID varchar(50),
    SUBDEPTID varchar(50),
    PASSPORTSTARTDATE timestamp,
    PASSPORTENDDATE timestamp,
    FLAG int
);

CREATE TABLE EHR_ABROADINSURANCE (
    ABROADINSURANCEID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    DEPTID varchar(50),
    INSURANCESTARTDATE timestamp,
    INSURANCEENDDATE timestamp,
    FLAG int
);

-- J16-J18 labour contracts
CREATE TABLE EHR_LABORCONTRACT (
    LABORCONTRACTID varchar(50) PRIMARY KEY,
    USERID varchar(50),
    USERCODE varchar(50),
    USERNAME varchar(100),
    DEPTID varchar(50),
    DEPTCODE varchar(50),
    DEPTNAME varchar(200),
    CONTRACTCODE varchar(50),
    STARTDATE timestamp,
    ENDDATE timestamp,
    SIGNINGTERM timestamp,
    EMPLOYMENTFORM varchar(50),
    CONTRACTTYPE varchar(50),
    CONTRACTSTATE varchar(50),
    CHANGEREASON varchar(500),
    MEMO varchar(500),
    CONTRACTBELONGTO varchar(200),
    FLAG int
);

CREATE TABLE EHR_LABORCONTRACTEXPIRENT (
    LABORCONTRACTEXPIRENTID varchar(50) PRIMARY KEY,
    FLAG int,
    EXTENDEDATTRIBUTE text
);

CREATE TABLE EHR_LABORCONTRACTEXPIRENTDT (
    LABORCONTRACTEXPIRENTDTID varchar(50) PRIMARY KEY,
    LABORCONTRACTEXPIRENTID varchar(50),
    LABORCONTRACTID varchar(50),
    USERID varchar(50),
    USERCODE varchar(50),
    USERNAME varchar(100),
    DEPTID varchar(50),
    DEPTCODE varchar(50),
    DEPTNAME varchar(200),
    CONTRACTBELONGTO varchar(200),
    ENDDATE timestamp
);

CREATE TABLE EHR_UC_ContractBorrowForm (
    ContractBorrowFormID varchar(50) PRIMARY KEY,
    BorrowState varchar(20),
    Flag int,
    CreateDate timestamp,
    ExtendedAttribute text
);

CREATE TABLE EHR_UC_EmployAgreement (
    EmployAgreementID varchar(50) PRIMARY KEY,
    Flag int,
    CreateDate timestamp
);




-- ==== g3 ====
-- HR training (TrainManagement) and EPMS scaffolding.
-- Ids are text (Guids are written as Guid objects and as upper-case strings); flags int; dates timestamp.

CREATE TABLE EHR_COURSEFEEAPPLYFORM (
    COURSEFEEAPPLYFORMID varchar(50) PRIMARY KEY,
    DEPTID varchar(50), DEPTCODE varchar(50), FILLDATE timestamp,
    EXTENDEDATTRIBUTE text, FLAG int);

CREATE TABLE EHR_DEGREEEDUCATIONFORM (
    DEGREEEDUCATIONFORMID varchar(50) PRIMARY KEY,
    DEPTID varchar(50), DEPTCODE varchar(50), FILLDATE timestamp,
    EXTENDEDATTRIBUTE text, FLAG int);

CREATE TABLE EHR_DEPARTMENTTRAINSURVEYFORM (
    DEPARTMENTTRAINSURVEYFORMID varchar(50) PRIMARY KEY,
    DEPTID varchar(50), DEPTCODE varchar(50), FILLDATE timestamp,
    EXTENDEDATTRIBUTE text, FLAG int);

CREATE TABLE EHR_PERSONALTRAINSURVEYFORM (
    PERSONALTRAINSURVEYFORMID varchar(50) PRIMARY KEY,
    USERID varchar(50), USERCODE varchar(50), DEPTID varchar(50), DEPTCODE varchar(50),
    EXTENDEDATTRIBUTE text, FLAG int);

CREATE TABLE EHR_DEPTTRAINREQDECLAREFORM (
    DEPTTRAINREQDECLAREFORMID varchar(50) PRIMARY KEY,
    FILLDEPTID varchar(50), FILLDEPTCODE varchar(50), FILLDEPTNAME varchar(200),
    EXTENDEDATTRIBUTE text, FLAG int);

CREATE TABLE EHR_DEPTTRAINREQDECLAREDT (
    DEPTTRAINREQDECLAREDTID varchar(50) PRIMARY KEY,
    DEPTTRAINREQDECLAREFORMID varchar(50),
    YEAR varchar(10), TRAINMONTH int, CATEGORY varchar(100), TRAINPROJECTNAME varchar(200),
    TRAINOBJECT varchar(200), TRAININGFORM varchar(100), TRAININGTYPE varchar(100),
    TRAINGPEOPLES varchar(200), NUMBEROFTRAINING int, ONETRAINGDAYS numeric(18,2),
    COSTESTIMATING numeric(18,2), UNDERDEPTNAME varchar(200), PLANSTDATE timestamp,
    MEMO text, FLAG int);

CREATE TABLE EHR_TRAINPLANREQDECLAREFORM (
    TRAINPLANREQDECLAREFORMID varchar(50) PRIMARY KEY,
    TYPE varchar(20), EXTENDEDATTRIBUTE text, FLAG int);

-- no EXTENDEDATTRIBUTE: TrainFeedBack joins it with the feedback form on that unqualified name
CREATE TABLE EHR_EDUCATIONTRAINPROJECT (
    EDUCATIONTRAINPROJECTID varchar(50) PRIMARY KEY,
    TRAINPROJECTCODE varchar(50), TRAINPROJECTNAME varchar(200), YEAR varchar(10),
    TRAINSTDATE timestamp, TRAINENDDATE timestamp, TRAININGFORM varchar(100), TRAININGTYPE varchar(100),
    TRAINCONTENT text, NUMBEROFTRAINING int, UNDERDEPTCODE varchar(50),
    INSTRUCTORIDS text, ISPUBLICIZING int, FLAG int);

CREATE TABLE EHR_JOINTRAINEE (
    JOINTRAINEEID varchar(50) PRIMARY KEY,
    EDUCATIONTRAINPROJECTID varchar(50), USERID varchar(50), USERCODE varchar(50), USERNAME varchar(100),
    SEX varchar(10), DEPTID varchar(50), DEPTNAME varchar(200), DUTY varchar(100), EDUCATION varchar(100),
    TRAININGCLASSHOUR numeric(18,2), SCORE numeric(18,2), COST numeric(18,2),
    CERTIFICATENO varchar(100), TRAINING text, FLAG int);

CREATE TABLE EHR_TRAININSTRUCTORENTITY (
    INSTRUCTORID varchar(50) PRIMARY KEY,
    NAME varchar(100), RESEARCHAREA varchar(200), INSTRUCTORTYPE varchar(50), FLAG int);

CREATE TABLE EHR_JOINTRAINER (
    JOINTRAINERID varchar(50) PRIMARY KEY,
    EDUCATIONTRAINPROJECTID varchar(50), INSTRUCTORID varchar(50), INSTRUCTORNAME varchar(100));

CREATE TABLE EHR_TRAINCONTRACTENTITY (
    TRAINCONTRACTID varchar(50) PRIMARY KEY, FLAG int);

CREATE TABLE EHR_TRAINCONTRACTDETAIL (
    TRAINCONTRACTDETAILID varchar(50) PRIMARY KEY,
    TRAINCONTRACTID varchar(50), EDUCATIONTRAINPROJECTID varchar(50),
    TRAINPROJECTCODE varchar(50), TRAINPROJECTNAME varchar(200), FLAG int);

CREATE TABLE EHR_TRAINFEEDBACKFORM (
    TRAINFEEDBACKFORMID varchar(50) PRIMARY KEY,
    EDUCATIONTRAINPROJECTID varchar(50), USERID varchar(50), YEAR varchar(10), TRAINSTDATE timestamp,
    EXTENDEDATTRIBUTE text, FLAG int);

CREATE TABLE EHR_EVALUATIONTOTEACHER (
    EVALUATIONTOTEACHERID varchar(50) PRIMARY KEY,
    TRAINFEEDBACKFORMID varchar(50), INSTRUCTORID varchar(50), INSTRUCTORNAME varchar(100),
    TEACHINGIDEA int, LANGUAGEEXPRESSION int, LIVECONTROL int, ANSWERPROBLEM int, TEACHINGATTITUDE int,
    FLAG int);

CREATE TABLE EHR_YEARINSTTRAINPLANFORM (
    YEARINSTTRAINPLANFORMID varchar(50) PRIMARY KEY,
    TYPE varchar(20), FILLDEPTCODE varchar(50), EXTENDEDATTRIBUTE text, FLAG int);

-- plan columns shared by the plan line, the plan entity and the adjust record
CREATE TABLE EHR_YEARINSTTRAINPLANDT (
    YEARINSTTRAINPLANDTID varchar(50) PRIMARY KEY,
    YEARINSTTRAINPLANFORMID varchar(50), TYPE varchar(20),
    YEAR varchar(10), TRAINMONTH int, TRAINPROJECTNAME varchar(200), TRAINOBJECT varchar(200),
    TRAININGFORM varchar(100), TRAININGTYPE varchar(100), TRAINGPEOPLES varchar(200),
    NUMBEROFTRAINING int, ONETRAINGDAYS numeric(18,2), COSTESTIMATING numeric(18,2),
    REQDEPTID varchar(50), REQDEPTNAME varchar(200),
    PERIOD varchar(100), PLANSTDATE timestamp, PLANENDDATE timestamp, TRAININGCLASS varchar(100),
    TRAININGLEVEL varchar(100), TRAINCONTENT text, TRAININGCLASSHOUR numeric(18,2),
    SOURCEOFTEACHERS varchar(200), ASSESSMENT varchar(200),
    UNDERTAKERID varchar(50), UNDERTAKERCODE varchar(50), UNDERTAKERNAME varchar(100),
    UNDERDEPTID varchar(50), UNDERDEPTCODE varchar(50), UNDERDEPTNAME varchar(200),
    MEMO text, FLAG int);

CREATE TABLE EHR_YEARINSTTRAINPLANENTITY (
    YEARINSTTRAINPLANENTITYID varchar(50) PRIMARY KEY,
    YEARINSTTRAINPLANDTID varchar(50), TYPE varchar(20),
    YEAR varchar(10), TRAINPROJECTNAME varchar(200), TRAINOBJECT varchar(200), NUMBEROFTRAINING int,
    COSTESTIMATING numeric(18,2), PERIOD varchar(100), PLANSTDATE timestamp, PLANENDDATE timestamp,
    TRAININGCLASS varchar(100), TRAININGLEVEL varchar(100), TRAINCONTENT text,
    TRAININGCLASSHOUR numeric(18,2), SOURCEOFTEACHERS varchar(200), ASSESSMENT varchar(200),
    UNDERTAKERID varchar(50), UNDERTAKERCODE varchar(50), UNDERTAKERNAME varchar(100),
    UNDERDEPTID varchar(50), UNDERDEPTCODE varchar(50), UNDERDEPTNAME varchar(200),
    MEMO text, MARK varchar(20), ADJUSTCONTENT text, ADJUSTREASON text,
    ISSUBMIT int, ISEXCUTE int, FLAG int);

CREATE TABLE EHR_TRAINPLANADJUSTFORM (
    TRAINPLANADJUSTFORMID varchar(50) PRIMARY KEY,
    EXTENDEDATTRIBUTE text, FLAG int);

CREATE TABLE EHR_INSTTRAINPLANADJUSTDT (
    INSTTRAINPLANADJUSTDTID varchar(50) PRIMARY KEY,
    YEARINSTTRAINPLANENTITYID varchar(50), TRAINPLANADJUSTFORMID varchar(50), TYPE varchar(20),
    YEAR varchar(10), TRAINPROJECTNAME varchar(200), TRAINOBJECT varchar(200), NUMBEROFTRAINING int,
    COSTESTIMATING numeric(18,2), PERIOD varchar(100), PLANSTDATE timestamp, PLANENDDATE timestamp,
    TRAININGCLASS varchar(100), TRAININGLEVEL varchar(100), TRAINCONTENT text,
    TRAININGCLASSHOUR numeric(18,2), SOURCEOFTEACHERS varchar(200), ASSESSMENT varchar(200),
    UNDERTAKERID varchar(50), UNDERTAKERCODE varchar(50), UNDERTAKERNAME varchar(100),
    UNDERDEPTID varchar(50), UNDERDEPTCODE varchar(50), UNDERDEPTNAME varchar(200),
    MEMO text, MARK varchar(20), ADJUSTCONTENT text, ADJUSTREASON text, FLAG int);




-- EPMS project-level units: the project's leaders and design masters, and its specialties
CREATE TABLE PROJECTPHASEENTITY (
    ORGANIZATIONID varchar(50) PRIMARY KEY,
    PRIORID varchar(50), SUBMASTERDESIGNID varchar(50), SUBMASTERDESIGNBID varchar(50),
    SPECIALTYID varchar(50), SPECIALTYOFPROJECTENTITYID varchar(50));
CREATE TABLE PROJECTPHASEDESIGNMASTER (
    ORGANIZATIONID varchar(50), DESIGNID varchar(50),
    SPECIALTYID varchar(50), SPECIALTYOFPROJECTENTITYID varchar(50),
    PRIMARY KEY (ORGANIZATIONID, DESIGNID));
CREATE TABLE SPECIALTYOFPROJECTENTITY (
    SPECIALTYOFPROJECTENTITYID varchar(50) PRIMARY KEY,
    SPECIALTYID varchar(50), ORGANIZATIONID varchar(50), FLAG int);

-- EPMS notify form (workflow smoke-test form)
CREATE TABLE EPMS_PROJECTNOTIFYFORM (PROJECTNOTIFYFORMID varchar(50) PRIMARY KEY);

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
    FormId varchar(50),
    StartDate timestamp,
    EndDate timestamp,
    PRIMARY KEY (UserId, ConsignUserId, FormId)
);

CREATE TABLE ActivityInstanceForward (
    ActivityInstanceForwardId varchar(50) PRIMARY KEY,
    ProcessInstanceId varchar(50),
    FormId varchar(50),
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

CREATE TABLE USV_BizTablesView (
    BizId varchar(50) PRIMARY KEY,
    BizCode varchar(100),
    BizName varchar(200)
);

-- The ancestors (ExeId, level) above a budget project's execution rows of a year, for its prepare or its business dept:
-- the rows of other projects up the ParentExeId chain, each once, with its own ProjectLevel, so that the UNION of the
-- two (BMHelper.UpdateParentSum) names each ancestor once and leaves out the project's own rows, which it posts itself.
CREATE FUNCTION USF_BMIS_GetParentProjectInfo(p_budgetprojectid varchar, p_year varchar, p_preparedeptid varchar)
RETURNS TABLE (ExeId varchar, plevel int) LANGUAGE sql AS $$
    WITH RECURSIVE up AS (
        SELECT e.ParentExeId AS ExeId FROM BMISBudgetProjectExecuteEntity e
        WHERE upper(e.BudgetProjectId) = upper(p_budgetprojectid) AND e.FillInYear::varchar = p_year
          AND e.PrepareDeptId = p_preparedeptid AND e.ParentExeId IS NOT NULL
        UNION
        SELECT e.ParentExeId FROM BMISBudgetProjectExecuteEntity e
        JOIN up ON e.BudgetProjectExecuteEntityId = up.ExeId WHERE e.ParentExeId IS NOT NULL)
    SELECT a.BudgetProjectExecuteEntityId, a.ProjectLevel FROM up JOIN BMISBudgetProjectExecuteEntity a ON a.BudgetProjectExecuteEntityId = up.ExeId
    WHERE upper(a.BudgetProjectId) IS DISTINCT FROM upper(p_budgetprojectid);
$$;

CREATE FUNCTION USF_BMIS_GetParentProjectInfo2(p_budgetprojectid varchar, p_year varchar, p_businessdeptid varchar)
RETURNS TABLE (ExeId varchar, plevel int) LANGUAGE sql AS $$
    WITH RECURSIVE up AS (
        SELECT e.ParentExeId AS ExeId FROM BMISBudgetProjectExecuteEntity e
        WHERE upper(e.BudgetProjectId) = upper(p_budgetprojectid) AND e.FillInYear::varchar = p_year
          AND e.BusinessDeptId = p_businessdeptid AND e.ParentExeId IS NOT NULL
        UNION
        SELECT e.ParentExeId FROM BMISBudgetProjectExecuteEntity e
        JOIN up ON e.BudgetProjectExecuteEntityId = up.ExeId WHERE e.ParentExeId IS NOT NULL)
    SELECT a.BudgetProjectExecuteEntityId, a.ProjectLevel FROM up JOIN BMISBudgetProjectExecuteEntity a ON a.BudgetProjectExecuteEntityId = up.ExeId
    WHERE upper(a.BudgetProjectId) IS DISTINCT FROM upper(p_budgetprojectid);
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

-- Attachments of the bid plan fix/change form (MBM_BIDPLANFIXORCHANGE, g7 section).
CREATE TABLE MBM_BIDFILEDETAIL (
    FileDetailId varchar(50) PRIMARY KEY,
    BidPlanFixOrChangeId varchar(50),
    FileSourceId varchar(50)
);




-- ==== g5 ====
-- MM: market projects (MDM), production tasks, publishing, qualifications, money split; tables that other sections
-- create get the g5 columns in place (marked -- g5).
CREATE TABLE MDM_PROCOMMONPARAM (
  PROCOMMONPARAMID varchar(50) PRIMARY KEY, PARAMTYPE varchar(100), PARAMNAME varchar(200), PROJECTTYPEID varchar(50), FLAG int, SORT int);
CREATE TABLE MDM_PARAMPROATTRIBUTE (
  PARAMPROATTRIBUTEID varchar(50) PRIMARY KEY, PARAMPROATTRIBUTENAME varchar(200), PROJECTTYPEID varchar(50), PARENTID varchar(50), FLAG int, SORT int);
CREATE TABLE MDM_PARAMPROJNATURE (PARAMPROJNATUREID varchar(50) PRIMARY KEY, PROJECTTYPEID varchar(50));
CREATE TABLE MDM_MIDPROATTRIBUTE (
  MIDPROATTRIBUTEID varchar(50) PRIMARY KEY, MIDMARKETPROJECTID varchar(50), PARAMPROATTRIBUTEID varchar(50),
  PARAMPROATTRIBUTENAME varchar(200), ATTRIBUTEVALUE varchar(500), SORT int);
CREATE TABLE MDM_PROATTRIBUTE (
  PROATTRIBUTEID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PARAMPROATTRIBUTEID varchar(50),
  PARAMPROATTRIBUTENAME varchar(200), ATTRIBUTEVALUE varchar(500), SORT int);
CREATE TABLE MDM_MIDPROESTIMATEVALUES (
  MIDPROESTIMATEVALUESID varchar(50) PRIMARY KEY, MIDMARKETPROJECTID varchar(50), PARAMSPLITITEMID varchar(50),
  PARAMSPLITITEMNAME varchar(200), ITEMVALUE numeric(18,2), PARENTID varchar(50), SORT int);
CREATE TABLE MDM_MARKETPROJECTPHASE (MARKETPROJECTPHASEID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PHASEID varchar(50), PHASESTATE varchar(50));
CREATE TABLE EPMS_ParamProjectTypePhase (ParamProjectTypePhaseID varchar(50) PRIMARY KEY, ParamPhaseID varchar(50), ParamProjectTypeID varchar(50));
CREATE TABLE MDM_TASKISSUEDPHASE (
  TASKISSUEDPHASEID varchar(50) PRIMARY KEY, TASKINFOFORMID varchar(50), PHASEID varchar(50), PROJECTCODE varchar(100), MARKETPROJECTID varchar(50));
CREATE TABLE MDM_TASKREALTEPROJECT (
  TASKREALTEPROJECTID varchar(50) PRIMARY KEY, ORGANIZATIONID varchar(50), MARKETPROJECTID varchar(50), TASKINFOFORMID varchar(50));
CREATE TABLE MDM_TASKSTATECHANGEFORM (
  TASKSTATECHANGEFORMID varchar(50) PRIMARY KEY, TASKINFOFORMID varchar(50),
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MDM_TASKSTATECHANGEDETAIL (
  TASKSTATECHANGEDETAILID varchar(50) PRIMARY KEY, TASKSTATECHANGEFORMID varchar(50), ORGANIZATIONID varchar(50));
CREATE TABLE MDM_PROJNOTSIGNFORM (
  PROJNOTSIGNFORMID varchar(50) PRIMARY KEY, TASKINFOFORMID varchar(50),
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MDM_PROJNOTSIGNDETAIL (PROJNOTSIGNDETAILID varchar(50) PRIMARY KEY, PROJNOTSIGNFORMID varchar(50), ORGANIZATIONID varchar(50));
CREATE TABLE FM_RECEIVEPROJECTDETAIL (
  RECEIVEPROJECTDETAILID varchar(50) PRIMARY KEY, PROJECTID varchar(50), CHARGECONTRACTDETAILID varchar(50),
  CURRENTCHARGEAMOUNT numeric(18,2), HADCHARGENOINVOICE numeric(18,2), ISINVOICE int);
CREATE TABLE MM_Publish_ApplyForm (
  ApplyFormId varchar(50) PRIMARY KEY, SendCode varchar(100), CustomerName varchar(500), CustomerId varchar(50), ProjectId varchar(50),
  ProjectCode varchar(100), ProjectName varchar(500), Phase varchar(100), PhaseId varchar(50), ContractCode varchar(100),
  ContractName varchar(500), ContractId varchar(50), ApplyType varchar(50), applyDept varchar(200), applyDepttId varchar(50),
  applyPeople varchar(100), applyPeopleId varchar(50), applyDate timestamp, Request text, A02 int, A01 int, A0 int, A1 int, A2 int,
  A3 int, A4 int, OtherNum int, Memo text, ExtendedAttribute text, Sort int, Ext text, PublishType varchar(50),
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MM_Publish_ApplyFormDetail (
  ApplyFormDetailId varchar(50) PRIMARY KEY, ApplyFormId varchar(50), FileCode varchar(100), FileName varchar(500),
  SendNum int, SaveNum int, SumNum int, CreateDate timestamp);
CREATE TABLE MM_Publish_ApplyAddCopyForm (ApplyAddCopyFormId varchar(50) PRIMARY KEY, Memo text, Flag int);
CREATE TABLE MM_Publish_ApplyReportSendForm (ApplyReportSendFormId varchar(50) PRIMARY KEY, Memo text, Flag int);
CREATE TABLE MM_Publish_ApplyAddCopyFormDetail (
  ApplyAddCopyFormDetaiId varchar(50) PRIMARY KEY, ApplyFormDetailId varchar(50), ApplyAddCopyFormId varchar(50), FileCode varchar(100),
  FileName varchar(500), SendNum int, SaveNum int, ArchiveNum int, SumNum int, A0 int, A1 int, A2 int, A3 int, A4 int, OtherNum int,
  ZA4 int, ZheA1 numeric(18,2), Version varchar(50), Memo text, Sort int, Ext text, PublishType varchar(50),
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MM_Publish_ApplyReportSendFormDetail (
  ApplyReportSendFormDetailId varchar(50) PRIMARY KEY, ApplyFormDetailId varchar(50), ApplyReportSendFormId varchar(50),
  FileCode varchar(100), FileName varchar(500), PapeNum int, SumNum int, Version varchar(50), Memo text, Sort int, Ext text,
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MQM_CompanyQualifiedEntity (
  CompanyQualifiedEntityId varchar(50) PRIMARY KEY, QualifiedName varchar(500), QualifiedCode varchar(100), QualifiedGrade varchar(50),
  SignUnit varchar(500), ExpiryStartDate timestamp, ExpiryEndDate timestamp, FLAG int);
CREATE TABLE MQM_PersonalQualifiedEntity (PersonalQualifiedEntityId varchar(50) PRIMARY KEY, QualifiedName varchar(500), FLAG int);
CREATE TABLE MBM_QualifiedBorrowForm (QualifiedBorrowFormId varchar(50) PRIMARY KEY, Memo text, FLAG int);
CREATE TABLE MQM_CompanyQualifiedSpecialty (
  CompanyQualifiedSpecialtyId varchar(50) PRIMARY KEY, CompanyQualifiedEntityId varchar(50), SpecialtyName varchar(200),
  SpecialtyId varchar(50), SpecialtyCode varchar(50), ScopeRemark text, Memo text, Sort int, Ext text,
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MSM_SysMoneySplitSet (
  SysMoneySplitSetId varchar(50) PRIMARY KEY, ProjectClassID varchar(50), ProjectClassName varchar(200), YQRatio numeric(18,4),
  ZLRatio numeric(18,4), Memo text, Sort int, Ext text,
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MSM_ProjectSplitEntity (
  ProjectSplitEntityId varchar(50) PRIMARY KEY, SplitDept varchar(200), SplitDeptId varchar(50), ContractName varchar(500),
  ContractCode varchar(100), ContractId varchar(50), ProjectId varchar(50), ProjectCode varchar(100), ProjectName varchar(500),
  PhaseName varchar(200), PhaseId varchar(50), SplitMoney numeric(18,2), ApplyPeople varchar(100), ApplyPeopleId varchar(50),
  ApplyDate timestamp, Memo text, Sort int, Ext text, ProjectClassID varchar(50),
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MSM_ProjectMoneySplitForm (
  ProjectMoneySplitFormId varchar(50) PRIMARY KEY, InYear int, InMonth int, SplitDept varchar(200), SplitDeptId varchar(50),
  Memo text, ExtendedAttribute text, Sort int, Ext text, ApplyType int,
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MSM_ProjectMoneySplitFormDetail (
  ApplyFormDetailId varchar(50) PRIMARY KEY, ProjectMoneySplitFormId varchar(50), ProjectSplitEntityId varchar(50), PhaseId varchar(50),
  ContractId varchar(50), ContractName varchar(500), ProjectName varchar(500), ProjectId varchar(50), SendMoney numeric(18,2),
  PlanMoney numeric(18,2), NowMoney numeric(18,2), SumPlanMoney numeric(18,2), ManagerCost numeric(18,2), YQRatio numeric(18,4),
  ZLRatio numeric(18,4), Memo text, Sort int, Ext text,
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));




-- ==== g6 ====
-- MM contracts (MCM), MM parameters, market development review, attachment rights.

CREATE TABLE MCM_CONTRACTENTITY (
    CONTRACTID varchar(50) PRIMARY KEY,
    CONTRACTNAME varchar(500), CONTRACTCODE varchar(100), SENDNOTICECODE varchar(100),
    PARAMCONTRACTTYPEID varchar(50), CONTRACTTYPENAME varchar(100), BASETYPE varchar(50), BELONGPLATE varchar(100),
    CENTRALISEDDEPTID varchar(50), CENTRALISEDDEPTNAME varchar(200),
    UNDERTAKEDEPTID varchar(50), UNDERTAKEDEPTNAME varchar(200), UNDERTAKEUSERID varchar(50), UNDERTAKEUSERNAME varchar(100),
    CONTRACTVALUE numeric(18,2), HADCHARGE numeric(18,2), HADPAY numeric(18,2), HADCOMPLETEVALUE numeric(18,2),
    CHANGESETTLEVALUE numeric(18,2), SETTLEVALUE numeric(18,2), OTHERCOST numeric(18,2),
    ISSETPLAN int, ISRETURN int, NOTBUILD int, ISBID int, ISSURESUMCOST int, FLAG int,
    SIGNDATE timestamp, RETURNDATE timestamp, SPECIALDATE timestamp,
    CONTRACTSTATE varchar(50), CONTRACTEXESTATE varchar(50), CHARGESTATE varchar(50), REGION varchar(100), PHASENAME varchar(100),
    PARENTCID varchar(50), PARENTCNAME varchar(500), CONTRACTADDSTATE varchar(50),
    RETURNUSERID varchar(50), RETURNUSERNAME varchar(100), FILESOURCEID varchar(50),
    CHECKEDDEPTID varchar(50), CHECKUSERID varchar(50), PROJECTMANAGEUSER varchar(100)
, NEWORADD int, APPLYID varchar(50), APPLYNAME varchar(100), CONTRACTRELATIVESID varchar(50), CONTRACTRELATIVESNAME varchar(500), PURCHASETYPE varchar(50), CONTRACTCONTENT text, PAYMENTSTATE int, ISPIGEONHOLE int);
CREATE TABLE MCM_PARAMCONTRACTTYPE (PARAMCONTRACTTYPEID varchar(50) PRIMARY KEY, TYPENAME varchar(100), BASETYPE varchar(50), CONTENTTYPE varchar(50), BELONGDEPTID varchar(50), FLAG int);
CREATE TABLE MCM_PARAMCURRENCY (CURRENCYID varchar(50) PRIMARY KEY, CURRENCYNAME varchar(100), SORT int);
CREATE TABLE MCM_PARAMCONTRACTREVIEW (PARAMCONTRACTREVIEWID varchar(50) PRIMARY KEY, REVIEWANGLE varchar(200), ISGENERAL int, FLAG int, SORT int);
CREATE TABLE MCM_PARAMSPLITBASE (PARAMSPLITBASEID varchar(50) PRIMARY KEY, PARAMSPLITBASENAME varchar(100), PARENTID varchar(50), LEVELID int, ISCOMPLETEITEM int, FLAG int, SORT int);
CREATE TABLE MCM_PARAMSPLITITEM (PARAMSPLITITEMID varchar(50) PRIMARY KEY, BELONGTYPE varchar(50), PHASEID varchar(50), PARAMPROJECTTYPEID varchar(50), FLAG int, SPLITITEMNAME varchar(200));
CREATE TABLE MCM_PARAMCARRYFORWARD (CARRYFORWARDID varchar(50) PRIMARY KEY, CARRYFORWARDNAME varchar(100), PARAMSPLITBASEID varchar(50), PARAMSCHEDULEBASEID varchar(50), FLAG int, SORT int);
CREATE TABLE MCM_PARAMGENERALCONSPLIT (PARAMGENERALCONSPLITID varchar(50) PRIMARY KEY, GENERALSPLITNAME varchar(100), PARENTID varchar(50), FLAG int, SORT int);

CREATE TABLE MCM_CURRENCYDETAIL (CURRENCYDETAILID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), CURRENCYID varchar(50));
CREATE TABLE MCM_MAINBODY (MAINBODYID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), MAINBODYTYPE varchar(50), CUSTOMERID varchar(50), MAINBODYCODE varchar(100), MAINBODYNAME varchar(500), CONTACTID varchar(50), CONTACTNAME varchar(100));
CREATE TABLE MCM_CONTRACTRELMAKRT (CONTRACTRELMAKRTID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), PROJECTID varchar(50), CONTRACTSIGNTEMPID varchar(50));
CREATE TABLE MCM_CONTRACTRELPROJECT (CONTRACTRELPROJECTID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), PROJECTID varchar(50), ORGANIZATIONID varchar(50), PROJECTCODE varchar(100), PROJECTNAME varchar(500), CONTRACTSIGNTEMPID varchar(50), CHECKVALUE numeric(18,2));
CREATE TABLE MCM_SPLITPHASEVALUE (
    SPLITPHASEVALUEID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), CONTRACTSIGNTEMPID varchar(50), CONTRACTSPLITFORMID varchar(50),
    PROJECTID varchar(50), ORGANIZATIONID varchar(50), PHASENAME varchar(100), PARAMSPLITBASEID varchar(50),
    PARAMSPLITITEMID varchar(50), PARAMSPLITITEMNAME varchar(200), ITEMTYPE varchar(50),
    ITEMVALUE numeric(18,2), COMPLETEVALUE numeric(18,2), PARENTID varchar(50), SORT int, FIRSTCARRYFORWARDID varchar(50), SECCARRYFORWARDID varchar(50)
);
CREATE TABLE MCM_CONTRACTFILEDETAIL (FILEDETAILID varchar(50) PRIMARY KEY, FILESOURCEID varchar(50), CONTRACTID varchar(50));
CREATE TABLE MCM_CONTRACTENTITYPLANRECEIVABLES (PLANRECEIVABLESID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), CREATEDATE timestamp);

-- intermediate copy, tied to a form by FOREIGNKEYID
CREATE TABLE MCM_MIDCURRENCYDETAIL (MIDCURRENCYDETAILID varchar(50) PRIMARY KEY, FOREIGNKEYID varchar(50), CURRENCYID varchar(50));
CREATE TABLE MCM_MIDMAINBODY (MIDMAINBODYID varchar(50) PRIMARY KEY, FOREIGNKEYID varchar(50), MAINBODYTYPE varchar(50), CUSTOMERID varchar(50));
CREATE TABLE MCM_MIDCONTRACTRELMAKRT (CONTRACTRELMAKRTID varchar(50) PRIMARY KEY, FOREIGNKEYID varchar(50), FOREIGNFLOWNAME varchar(100), PROJECTID varchar(50), CONTRACTSIGNTEMPID varchar(50), RELCONTRACTMARKETID varchar(50));
CREATE TABLE MCM_MIDCONTRACTRELPROJECT (CONTRACTRELPROJECTID varchar(50) PRIMARY KEY, FOREIGNKEYID varchar(50), FOREIGNFLOWNAME varchar(100), PROJECTID varchar(50), ORGANIZATIONID varchar(50), PROJECTCODE varchar(100), PROJECTNAME varchar(500), CONTRACTSIGNTEMPID varchar(50), RELCONTRACTPROJECTID varchar(50), CHECKVALUE numeric(18,2));
CREATE TABLE MCM_MIDSPLITPHASEVALUE (
    SPLITPHASEVALUEID varchar(50) PRIMARY KEY, FOREIGNKEYID varchar(50), FOREIGNFLOWNAME varchar(100), RESPLITPHASEVALUEID varchar(50),
    CONTRACTID varchar(50), CONTRACTSIGNTEMPID varchar(50), CONTRACTSPLITFORMID varchar(50),
    PROJECTID varchar(50), ORGANIZATIONID varchar(50), PHASENAME varchar(100), PARAMSPLITBASEID varchar(50),
    PARAMSPLITITEMID varchar(50), PARAMSPLITITEMNAME varchar(200), ITEMTYPE varchar(50),
    ITEMVALUE numeric(18,2), COMPLETEVALUE numeric(18,2), PARENTID varchar(50), SORT int, FIRSTCARRYFORWARDID varchar(50), SECCARRYFORWARDID varchar(50)
);

-- contract workflow forms
CREATE TABLE MCM_CONTRACTCHANGEFORM (CONTRACTCHANGEFORMID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ISOLD int, CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int);
CREATE TABLE MCM_CONTRACTCHECKFORM (CONTRACTCHECKFORMID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), PARENTCONTRACTID varchar(50), PARAMCONTRACTTYPEID varchar(50), CONTRACTTYPENAME varchar(100), CHECKSTATE varchar(50), ISOLD int, CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int);
CREATE TABLE MCM_CONTRACTENDFORM (CONTRACTENDFORMID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ISOLD int, CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int);
CREATE TABLE MCM_CONTRACTSPLITFORM (CONTRACTSPLITFORMID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ISOLD int, CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int);
CREATE TABLE MCM_CONTRACTSTATEFROM (CONTRACTSTATEFROMID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ISOLD int, CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int);
CREATE TABLE MCM_CONTRACTSUSPENDFORM (CONTRACTSUSPENDFORMID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ISOLD int, CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int);
CREATE TABLE MCM_GRIDCONACCONTFORM (GRIDCONTRACTACCONTID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ISOLD int, CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int);
CREATE TABLE MCM_INVOICEAPPLYFORM (INVOICEAPPLYFORMID varchar(50) PRIMARY KEY, CONTRACTID varchar(50));

-- money (shared with g5/g7)
CREATE TABLE FM_INVOICECHARGE (INVOICECHARGEID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), INVOICEMN numeric(18,2), USESTATE varchar(50), ISBRING int);
CREATE TABLE FM_CONTRACTCHARGEFORM (CONTRACTCHARGEFORMID varchar(50) PRIMARY KEY,
    PAYREQUISITIONNAME varchar(500), FLAG int -- g5
);
CREATE TABLE FM_RECEIVECORPDETAIL (RECEIVECORPDETAILID varchar(50) PRIMARY KEY, CONTRACTCHARGEFORMID varchar(50), RECEIVEDATE timestamp, CHARGEAMOUNT numeric(18,2), CUSTOMERID varchar(50), CUSTOMERNAME varchar(500), DPAYREQUISITIONNAME varchar(500));
CREATE TABLE FM_CHARGECONTRACTDETAIL (CHARGECONTRACTDETAILID varchar(50) PRIMARY KEY, CONTRACTCHARGEFORMID varchar(50), CONTRACTID varchar(50), RECEIVECORPDETAILID varchar(50), CURRENTCHARGEAMOUNT numeric(18,2),
    ISHAVEINVOICE int -- g5
);
CREATE TABLE MBM_CONTRACTPAYMENTFORM (PAYID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), THISPAYMENT numeric(18,2), FLAG int, CONTRACTCODE varchar(100), CONTRACTNAME varchar(500), CONTRACTTYPE varchar(200), APPLYDEPTNAME varchar(200), PAYDATE timestamp, CONTRACTVALUE numeric(18,2), TOTALPAYMENT varchar(50), TOTALPAYNUM varchar(50), ANNEXNUM int, PAYEE varchar(200), BANK varchar(200), ACCOUNT varchar(100), PAYCONTENT text, FILENUM varchar(20), BUSINESSSTATUS varchar(50), CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp, LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp);
CREATE TABLE MBM_PROJECTPAYMENT (PAYID varchar(50), PROJID varchar(50), PROJCODE varchar(100), PROJNAME varchar(500), PAYVALUE numeric(18,2), PAYPROJID varchar(50), PRIMARY KEY (PAYID, PROJID));
CREATE TABLE MBM_PURCHASECONTRACTSPFORM (CHECKID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ISOLD int, CREATEUSERNAME varchar(100), CREATEDATE timestamp, FLAG int, CONTRACTADDSTATE int, PURCHASECONTRACTTYPE varchar(200), PARAMCONTRACTTYPEID varchar(50), CONTRACTNAME varchar(500), CONTRACTCODE varchar(100), CONTRACTMONEY numeric(18,2), UNDERTAKEDEPTID varchar(50), UNDERTAKEDEPTNAME varchar(200), UNDERTAKEPERSONID varchar(50), UNDERTAKEPERSONNAME varchar(100), APPLYID varchar(50), APPLYNAME varchar(100), CONTRACTRELATIVESID varchar(50), CONTRACTRELATIVESNAME varchar(500), PURCHASETYPE varchar(50), CONTENT text, PARENTID varchar(50), PARENTCONTRACTNAME varchar(500));
CREATE TABLE MBM_PROJECTDETAIL (CHECKID varchar(50), PROJID varchar(50), PROJCODE varchar(100), PROJNAME varchar(500), PURCHASECONTRACTVALUE numeric(18,2), PROJECTDETAILID varchar(50), APPLYCODE varchar(50), APPLYLITTLETYPE varchar(50), PROJTYPE varchar(100), MANAGER varchar(100), CONTRACTVALUE numeric(18,2), ISSPLIT int, DESIGNPHASE varchar(100), TOTAL numeric(18,2), PREPAYMENT numeric(18,2), PROGRESSPAYMENT numeric(18,2), EXAMINEPAYMENT numeric(18,2), GUARANTEEMONEY numeric(18,2), PAYABLEEXAMINEPAYMENT numeric(18,2), PAYABLEGUARANTEEMONEY numeric(18,2), TOTALPAYABLEMONEY numeric(18,2), PAYABLEMONEY numeric(18,2), PREPAYSCHEDULEONE numeric(18,2), SCHEDULEONEPERCENTAGE numeric(18,2), PREPAYSCHEDULETWO numeric(18,2), SCHEDULETWOERCENTAGE numeric(18,2), PREPAYSCHEDULETHREE numeric(18,2), SCHEDULETHREEPERCENTAGE numeric(18,2), PREPAYSCHEDULEFOUR numeric(18,2), SCHEDULEFOURPERCENTAGE numeric(18,2), PRIMARY KEY (CHECKID, PROJID));
CREATE TABLE FM_GUARANTEEMONEY (GUARANTEEMONEYID varchar(50) PRIMARY KEY, ITEMVALUE numeric(18,2), FINISHDAYS int, FIRSTDAYS int);

-- projects, markets, customers (shared with g3/g5/g7)
CREATE TABLE CRM_CUSTOMERENTITY (CUSTOMERID varchar(50) PRIMARY KEY, CUSTOMERCODE varchar(100), CUSTOMERNAME varchar(500), CUSTOMERTYPE varchar(100), ADDRESS varchar(500), CORPORATIONPHONE varchar(100), BANKNAME varchar(200), BANKACCOUNT varchar(100), ARTIFICIAL varchar(100), ARTIFICIALCONTACT varchar(100));
CREATE TABLE CRM_SUPPLYENTITY (SUPPLYID varchar(50) PRIMARY KEY, SUPPLYNAME varchar(500), SUPPLYCODE varchar(100), ADDRESS varchar(500), BANKACCOUNT varchar(100), BANKNAME varchar(200), TELEPHONE varchar(50), CONTACTER varchar(100), FLAG int);
CREATE TABLE CRM_PARAMCUSTOMERTYPE (PARAMCUSTOMERTYPEID varchar(50) PRIMARY KEY, CUSTOMERTYPENAME varchar(100), FLAG int, SORT int);
CREATE TABLE TSM_TECHPROJECTENTITY (TECHPROJECTID varchar(50) PRIMARY KEY, TECHPROJECTCODE varchar(100), TECHPROJECTNAME varchar(500), TECHPROJECTMGRID varchar(50), TECHPROJECTMGRNAME varchar(100), IMPLEMENTDEPTID varchar(50), IMPLEMENTDEPTNAME varchar(200));
CREATE TABLE EPMS_PROJECTENTITY (ORGANIZATIONID varchar(50) PRIMARY KEY, PARAMPHASEID varchar(50), PARAMPROJECTTYPEID varchar(50), MARKETPROJECTID varchar(50), PRODUCTIONTASKID varchar(50), PHASENAME varchar(100), PROJECTCODE varchar(100), PROJECTNAME varchar(500),
    PhaseCode varchar(50), CustomerID varchar(50), ParamBasinID varchar(50), ParamBasinName varchar(200), TaskSource varchar(100), PlanProjectType varchar(100), ProjectType varchar(200), ProjectTypeCode varchar(50), ProjectState int, IsAbroad varchar(10), ContractState int, TaskDate timestamp, ParamBusinessPlateID varchar(50), FormDate timestamp, ManagerUserName varchar(100), ManagerUserCode varchar(50), CompleteRate numeric(18,2), CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50), LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100) -- g5
);
CREATE TABLE EPMS_PARAMPROJECTPHASE (PARAMPHASEID varchar(50) PRIMARY KEY, PHASENAME varchar(100), SORT int,
    PhaseNameForShort varchar(50), PhaseCode varchar(50) -- g5
);
CREATE TABLE EPMS_PARAMPROJECTTYPE (PARAMPROJECTTYPEID varchar(50) PRIMARY KEY, PROJECTTYPE varchar(100),
    ProjectTypeCode varchar(50) -- g5
);
CREATE TABLE EPMS_PARAMSCHEDULEBASE (PARAMSCHEDULEBASEID varchar(50) PRIMARY KEY, SCHEDULEBASENAME varchar(100), SORT int);
CREATE TABLE EPMS_PROJECTSPECIALTY (PARAMSPECIALTYID varchar(50), ORGANIZATIONID varchar(50), SPECIALTYNAME varchar(100), PRIMARY KEY (PARAMSPECIALTYID, ORGANIZATIONID));
CREATE TABLE MDM_MARKETPROJECTENTITY (MARKETPROJECTID varchar(50) PRIMARY KEY, MARKETPROJECTCODE varchar(100), MARKETPROJECTNAME varchar(500), PROJECTTYPEID varchar(50), MANAGERID varchar(50), MANAGERNAME varchar(100), TENDERRESULT varchar(10), WINDATE timestamp,
    PROJECTEDITIONNUMBER varchar(50), CUSTOMERID varchar(50), CUSTOMERNAME varchar(500), CONTACTID varchar(50), CONTACTNAME varchar(100), CONTACTTELEPHONE varchar(100), PROJECTCLASSID varchar(50), PROJECTCLASSNAME varchar(200), BELONGPLATEID varchar(50), PROJECTSTATE varchar(50), CONTRACTVALUE numeric(18,2), BIDSECURITYAMOUNT numeric(18,2), TASKRESOURCE varchar(100), FLAG int, SERVICETYPE varchar(50), PARAMBASINID varchar(50), PARAMBASINNAME varchar(200), PLANPROJECTTYPE varchar(100), ISCHURCHYARD varchar(10) -- g5
);
CREATE TABLE MDM_TASKINFOFORM (TASKINFOFORMID varchar(50) PRIMARY KEY, TASKCODE varchar(100), TASKNAME varchar(500), MARKETPROJECTID varchar(50), MANAGERID varchar(50), MANAGERNAME varchar(100), CUSTOMERID varchar(50), CUSTOMERNAME varchar(500),
    RECEIVEPROXYDATE timestamp, TASKISSUEDDATE timestamp, TASKSTATE varchar(50), MARKETPROJECTNAME varchar(500), MARKETPROJECTCODE varchar(100), PROJECTTYPEID varchar(50), PROJECTINFOID varchar(50), SIGNSTATE varchar(50), PROXYNUMBER varchar(50), CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50), LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100) -- g5
);
CREATE TABLE MBM_TENDERENTITY (TENDERENTITYID varchar(50) PRIMARY KEY, PROJECTTYPEID varchar(50), BELONGPLATEID varchar(50), STARTBIDDATE timestamp, BIDORGDEPTID varchar(50), BIDORGDEPTNAME varchar(200), TENDERRESULT varchar(10), ISSIGNCONTRACT varchar(10), CONTRACTVALUE numeric(18,2), BIDSECURITYISRETURN varchar(10), BIDSECURITYAMOUNT numeric(18,2), MARKETPROJECTID varchar(50), MARKETPROJECTCODE varchar(100), MARKETPROJECTNAME varchar(500), PROJECTINFOID varchar(50), INVITEUNITID varchar(50), BIDCUSTOMERNAME varchar(500), CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp, LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp, FLAG int DEFAULT 0);
CREATE TABLE MDM_MARKETINFO (MARKERINFOID varchar(50) PRIMARY KEY);
CREATE TABLE MDM_PROJECTDEVELOPFORM (PROJECTDEVELOPFORMID varchar(50) PRIMARY KEY, CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp, LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp, FLAG int);
CREATE TABLE MDM_TENDERCORPDETAIL (TENDERCORPDETAILID varchar(50) PRIMARY KEY, PROJECTDEVELOPFORMID varchar(50), CUSTOMERID varchar(50));
CREATE TABLE MDM_PROJECTDEVELOPJOINCOMPANY (JOINCOMPANYID varchar(50) PRIMARY KEY, PROJECTDEVELOPFORMID varchar(50), CREATEDATE timestamp);
CREATE TABLE SPECIALTY (TYPEID varchar(50) PRIMARY KEY, TYPENAME varchar(100));

-- MM generic parameters and owner/customer change form
CREATE TABLE MM_PARAMNAME (PARAMNAMEID varchar(50) PRIMARY KEY, PARAMNAME varchar(100), FLAG int, SORT int);
CREATE TABLE MM_PARAMDETAIL (PARAMDETAILID varchar(50) PRIMARY KEY, PARAMNAMEID varchar(50), PARAMDETAILNAME varchar(200), FLAG int, SORT int);
CREATE TABLE MM_PARAMEXPENDNAME (PARAMEXPENDNAMEID varchar(50) PRIMARY KEY, PARAMEXPENDNAME varchar(100), FLAG int, SORT int);
CREATE TABLE MM_PATAMEXPENDDETAIL (PATAMDETAILID varchar(50) PRIMARY KEY, PARAMEXPENDNAMEID varchar(50), FLAG int, SORT int);
CREATE TABLE MM_CITYENTITY (ID varchar(50) PRIMARY KEY, NAME varchar(100), TYPEID varchar(50), LEVELID varchar(50), PARENTID varchar(50));
CREATE TABLE MM_TASKCONCHANGEFORM (TASKCONCHANGEFORMID varchar(50) PRIMARY KEY);
CREATE TABLE MM_TASKCONCHANGEDETAIL (TASKCONCHANGEDETAILID varchar(50) PRIMARY KEY, TASKCONCHANGEFORMID varchar(50), RELPRIMARYID varchar(50),
    CHANGEDMANAGERID varchar(50), CHANGEDMANAGERNAME varchar(100), ORGCUSTOMERID varchar(50), CHANGEDCUSTOMERID varchar(50), CHANGEDCUSTOMERNAME varchar(500),
    CHANGEDCONTACTID varchar(50), CHANGEDCONTACTNAME varchar(100), UPDATETIME timestamp);

-- attachment rights per workflow step
CREATE TABLE PORTALACTIVITYATTACHACL (PORTALACTIVITYATTACHACLID varchar(50) PRIMARY KEY, FORMID varchar(50), ACTIVITYID varchar(100), CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp, LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp, FLAG int);

-- views
CREATE VIEW V_MM_MCM_CONTRACTINFO AS
    SELECT C.CONTRACTID, string_agg(B.MAINBODYNAME, ',') AS CUSTOMERNAME
    FROM MCM_CONTRACTENTITY C LEFT JOIN MCM_MAINBODY B ON B.CONTRACTID = C.CONTRACTID
    GROUP BY C.CONTRACTID;
CREATE VIEW V_NEW_MCM_INVOICEREGISTERDETAILVIEW AS
    SELECT CONTRACTID, INVOICEMN AS INVOICEMONEY, CASE WHEN USESTATE = '正常' THEN '1' ELSE '0' END AS INVOICESTATEVALUE
    FROM FM_INVOICECHARGE;
CREATE VIEW V_FM_FM_GUARANTEEMONEY AS SELECT ITEMVALUE, FINISHDAYS, FIRSTDAYS FROM FM_GUARANTEEMONEY;




-- ==== g7 ====
-- bidding (MBM bid plan / document / result / tender register)
CREATE TABLE MBM_BIDPLANFIXORCHANGE (
  BIDPLANFIXORCHANGEID varchar(50) PRIMARY KEY, PROJECTINFOID varchar(50), MIDMARKETPROJECTID varchar(50),
  ISGRIDPLAN varchar(50), PROJECTTYPENAME varchar(200), PROJECTTYPEID varchar(50), PLANSTATUS int,
  INVITEPHASE varchar(200), TASKNAME varchar(500), BIDNUMBER varchar(100), CUSTOMERNAME varchar(500),
  TENDERCHARACTER varchar(100), RELEVANTDEPTID varchar(50), RELEVANTDEPTNAME varchar(200), BIDNUM varchar(50),
  PACKAGENUMBER varchar(50), STARTBIDDAY varchar(50),
  CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp,
  LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp, FLAG int DEFAULT 0,
  CUSTOMERADDRESS varchar(500), CONTACTMANID varchar(50), CONTACTMANNAME varchar(100), CONTACTMANPHONE varchar(50),
  SCALERANK varchar(50), PROJECTITEMCOUNT varchar(50), BUILDTYPE varchar(50), BUSINESSDOCSUBMIT varchar(100), TECHNOLOGYDOCSUBMIT varchar(100),
  BIDDINGDOCSUBMIT varchar(100), TBBIDSUBMITPLACE varchar(200), ISCOMPETITION varchar(10), SPLICINGDATETIME varchar(50),
  BAILSUM varchar(50), BIDSECURITYSUMIT varchar(100));
CREATE TABLE MBM_PACKAGEDETAIL (PACKAGEDETAILID varchar(50) PRIMARY KEY, BIDPLANFIXORCHANGEID varchar(50),
  PROJECTINFOID varchar(50));
CREATE TABLE MDM_PROJECTINFOFORM (PROJECTINFOID varchar(50) PRIMARY KEY, TASKNAME varchar(500), PROJECTTYPEID varchar(50),
  BELONGPLATEID varchar(50), ISOLD int, PROVINCE varchar(50), AREA varchar(50),
    PROXYNUMBER varchar(50), MANAGERNAME varchar(100), MANAGERID varchar(50), SERVICETYPE varchar(50), TASKRESOURCE varchar(100), ISCHURCHYARD varchar(10), FROXYDATE timestamp, FILLUSERID varchar(50), FILLUSERNAME varchar(100), IMPLEVEL varchar(50), BELONGDEPTID varchar(50), BELONGDEPTNAME varchar(200), CONDITIONDESCRIPTION text, CUSTOMERID varchar(50), CUSTOMERNAME varchar(500), CONTACTID varchar(50), CONTACTNAME varchar(100), CONTACTTELEPHONE varchar(100), ADDITIONINFO text, OTHERTASKSOURCE varchar(500), RESOURCEEXPLAIN text, TASKGIVESTATE varchar(50), FLAG int, CREATEDATE timestamp, OLDPROJECTINFOID varchar(50) -- g5
);
CREATE TABLE EPMS_ParamBusinessPlate (ParamBusinessPlateID varchar(50) PRIMARY KEY, BusinessPlate varchar(200), BELONGPLATENAME varchar(50));
CREATE TABLE MDM_MIDMARKETPROJECT (MIDMARKETPROJECTID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50),
  MARKETPROJECTCODE varchar(100), MARKETPROJECTNAME varchar(500), PROJECTINFOID varchar(50), ISBID varchar(50),
  BELONGPLATEID varchar(50), MANAGERNAME varchar(100), PROJECTTYPEID varchar(50), BIDSECURITYAMOUNT numeric(18,2),
    PROJECTEDITIONNUMBER varchar(50), ISNEWPROJECT varchar(10), CONTRACTVALUE numeric(18,2), MANAGERID varchar(50) -- g5
);
CREATE TABLE MDM_MIDMARKETPROJECTPHASE (MIDMARKETPROJECTID varchar(50), PHASEID varchar(50),
    MIDMARKETPROJECTPHASEID varchar(50) -- g5
);
CREATE TABLE ESD_PARAMPROJECTPHASE (PHASEID varchar(50) PRIMARY KEY, PHASENAME varchar(200), PARENTPHASEID varchar(50), PHASECODE varchar(50));
CREATE TABLE ESD_PARAMPROJECTTYPE (PROJECTTYPEID varchar(50) PRIMARY KEY, PROJECTTYPENAME varchar(200));
CREATE TABLE ESD_PROJECTPHASEENTITY (ORGANIZATIONID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PROJECTNAME varchar(500),
  PROJECTCODE varchar(100), PHASEID varchar(50), SIGNSTATE varchar(50), DESIGNID varchar(50), DESIGNNAME varchar(100)
);
CREATE TABLE MBM_BIDRESULTENTITY (BIDRESULTENTITYID varchar(50) PRIMARY KEY, OLDBIDPLANFIXCHANGEID varchar(50), PROJECTTYPEID varchar(50),
  CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp,
  LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp, FLAG int DEFAULT 0);
CREATE TABLE MBM_BIDRESULTPROJECT (BIDRESULTPROJECTID varchar(50), BIDRESULTENTITYID varchar(50), TENDERENTITYID varchar(50),
  MARKETPROJECTID varchar(50), MARKETPROJECTCODE varchar(100), MARKETPROJECTNAME varchar(500), TENDERRESULT varchar(10),
  GAINCUSTOMERNAME varchar(500), GAINSUM numeric(18,2), CONTRACTSUM numeric(18,2));
CREATE TABLE MBM_BIDPRODUCTENTITY (BIDPRODUCTENTITYID varchar(50) PRIMARY KEY, TENDERENTITYID varchar(50), OLDBIDPLANFIXCHANGEID varchar(50),
  FACTBIDOPENDATE timestamp,
  CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp,
  LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp, FLAG int DEFAULT 0);
CREATE TABLE MBM_BIDNOTICES (BIDNOTICESID varchar(50) PRIMARY KEY, BIDRESULTENTITYID varchar(50), BIDNOTICESNAME varchar(500), DATARAISEDATE timestamp);
CREATE TABLE MBM_BIDPRODUCTATTACHMENT (OUTLINEATTACHMENTID varchar(50) PRIMARY KEY, BIDPRODUCTENTITYID varchar(50), OUTLINEATTACHMENTNAME varchar(500), DATARAISEDATE timestamp);
CREATE TABLE FRM_BIDSECURITYLOANFORM (BIDSECURITYLOANFORMID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PROJECTPHASEID varchar(50),
  LOANTYPE varchar(50), LOANAMOUNT numeric(18,2), NOTRETURNAMOUNT numeric(18,2), LASTMODIFYDATE timestamp, FLAG int);
CREATE TABLE FRM_BIDSECURITYREPAYDETAIL (BIDSECURITYREPAYDETAILID varchar(50), BIDSECURITYLOANFORMID varchar(50), RELBUSINESSID varchar(50));
CREATE TABLE MBM_MIDMARKETPROJECT (MIDMARKETPROJECTID varchar(50) PRIMARY KEY, BIDPLANFIXORCHANGEID varchar(50), MARKETPROJECTID varchar(50),
  PROJECTINFOID varchar(50), MARKETPROJECTCODE varchar(100), PROJECTEDITIONNUMBER varchar(100), ISNEWPROJECT varchar(10));
CREATE TABLE MBM_MIDPROATTRIBUTE (MIDPROATTRIBUTEID varchar(50), MIDMARKETPROJECTID varchar(50));
CREATE TABLE MBM_MIDPROESTIMATEVALUES (MIDPROESTIMATEVALUESID varchar(50), MIDMARKETPROJECTID varchar(50), PARAMSPLITITEMID varchar(50), ITEMVALUE numeric(18,2));
CREATE TABLE MBM_MIDMARKETPROJECTPHASE (MIDMARKETPROJECTID varchar(50), PHASEID varchar(50));
CREATE TABLE MBM_BIDPROJECTENTITY (BIDPROJECTENTITYID varchar(50), BIDPRODUCTENTITYID varchar(50), TENDERENTITYID varchar(50), MARKETPROJECTID varchar(50),
  BASICCALCUAMOUNT numeric(18,2), BIDPRICE numeric(18,2), OTHERBIDDINGNAME varchar(500), BIDPRICEDOWNFLOATPRO numeric(18,4),
  OSTATICINVESTAMOUNT numeric(18,2), OTHERBIDDINGUNITPRICE numeric(18,2), OBIDPRICEDOWNFLOATPRO numeric(18,4));
CREATE TABLE MBM_OTHERBIDUNIT (OTHERBIDUNITID varchar(50) PRIMARY KEY, BIDPRODUCTENTITYID varchar(50), TENDERENTITYID varchar(50),
    MIDMARKETPROJECTID varchar(50) -- g5
);
-- purchasing
CREATE TABLE MBM_PURCHASEAPPLYORBGFORM (APPLYID varchar(50) PRIMARY KEY, APPLYCODE varchar(50), APPLYBCODE varchar(50), APPLYBIGTYPE varchar(50),
  APPLYORBG int, FLAG int, RECEIVETIME timestamp, OPINION varchar(50), ISEFFECTIVE int, PARENTID varchar(50), EXTENDEDATTRIBUTE text,
  PURCHASECONTENT text, PROJECTID varchar(50), PROJECTNAME varchar(500), PROJECTCODE varchar(100), PROJECTMANAGER varchar(100));
CREATE TABLE MBM_PROJECTMATERIALS (MATERIALSID varchar(50) PRIMARY KEY, APPLYID varchar(50));
CREATE TABLE MBM_RECOMMENDUNIT (UINTID varchar(50) PRIMARY KEY, APPLYID varchar(50), SUPPLYID varchar(50), SUPPLYNAME varchar(500),
  SUPPLYCODE varchar(100), ADDRESS varchar(500), SUPPLYTYPE int);
CREATE TABLE MBM_DELEGATEDETAIL (DELEGATEDETAILID varchar(50) PRIMARY KEY, APPLYID varchar(50), SpecialtyID varchar(50), RollID varchar(50));
CREATE TABLE EPMS_ParamSpecialty (ParamSpecialtyID varchar(50) PRIMARY KEY, SpecialtyName varchar(200), SpecialtyCode varchar(50));
CREATE TABLE EPMS_WBSEntity (WBSID varchar(50) PRIMARY KEY, WBSCode varchar(100), WBSName varchar(200));
CREATE TABLE MDM_PROESTIMATEVALUES (PROESTIMATEVALUESID varchar(50), MARKETPROJECTID varchar(50), PARAMSPLITITEMID varchar(50), ItemValue numeric(18,2),
    PARAMSPLITITEMNAME varchar(200), PARENTID varchar(50), SORT int -- g5
);
CREATE TABLE MBM_LEADINGGROUPMEMBERS (GROUPID varchar(50) PRIMARY KEY, MEMBERID varchar(50), MEMBERCODE varchar(50), MEMBERNAME varchar(100),
  ISLEADER varchar(20), FLAG int);
CREATE TABLE MBM_TENDERAPPROVALFORM (INVISIBLEASSETID varchar(50) PRIMARY KEY, PURCHASECODE varchar(50), FLAG int, INVISIBLEASSETNAME varchar(200),
  REVIEWPERSONXML text, REVIEWPERSONID varchar(500), REVIEWPERSONCODE varchar(500), REVIEWPERSONNAME varchar(500));
-- purchase contracts and payments
CREATE TABLE MBM_PurchaseCheckForm (PurchaseCheckFormId varchar(50) PRIMARY KEY);
CREATE TABLE MBM_CONTRACTPROJDETAIL (LIKE MBM_PROJECTDETAIL INCLUDING ALL);
ALTER TABLE MBM_CONTRACTPROJDETAIL DROP COLUMN CHECKID, ADD COLUMN CONTRACTID varchar(50), ADD PRIMARY KEY (PROJECTDETAILID);
CREATE TABLE MBM_PROJECTEXPEND (PROJEXPENDID varchar(50) PRIMARY KEY, PROJECTDETAILID varchar(50), PHASEPROJNAME varchar(200), PHASEPROJMONEY numeric(18,2));
CREATE TABLE MBM_PROJEXPEND (LIKE MBM_PROJECTEXPEND INCLUDING ALL);
CREATE TABLE MBM_CONTRACTENTITY (CONTRACTID varchar(50) PRIMARY KEY, CONTRACTNAME varchar(500), CONTRACTCODE varchar(100), PURCHASETYPE varchar(50),
  CONTRACTRELATIVESID varchar(50), CONTRACTRELATIVESNAME varchar(500), UNDERTAKEDEPTID varchar(50), PARENTID varchar(50), UNDERTAKEDEPTNAME varchar(200),
  MAINCONTRACTCODE varchar(100), MAINCONTRACTNAME varchar(500), PARTYA varchar(500), PARTYC varchar(500), CONTRACTMONEY numeric(18,2),
  PAYMONEY numeric(18,2), MAINCONTRACTID varchar(50));
CREATE TABLE MBM_PurchaseContractPayForm (PurchaseContractPayFormId varchar(50) PRIMARY KEY, PayCode varchar(50),
  PurchaseContractName varchar(500), PayMoney numeric(18,2), Flag int);
CREATE TABLE MBM_PurchasetPayRecordForm (PurchasetPayRecordFormId varchar(50) PRIMARY KEY);
CREATE TABLE MBM_InvoiceRegisterForm (InvoiceRegisterFormId varchar(50) PRIMARY KEY);
CREATE TABLE MBM_TenderCashApplyForm (TenderCashApplyFormId varchar(50) PRIMARY KEY,
  CREATEUSERID varchar(50), CREATEUSERNAME varchar(100), CREATEDATE timestamp,
  LASTMODIFYUSERID varchar(50), LASTMODIFYUSERNAME varchar(100), LASTMODIFYDATE timestamp, FLAG int DEFAULT 0);




-- ==== g8 ====
-- MIM internal agreements (form, register, phase rows), compensation, settlement
CREATE TABLE MIM_INTERNALAGREEMENTMAGFORM (
    INTERNALAGREEMENTMAGID varchar(36) PRIMARY KEY,
    INTERNALAGREEMENTCODE varchar(50), CHANGEAGREEMENTCODE varchar(50), SIGNORCHANGE varchar(1),
    FLAG int, EXTENDEDATTRIBUTE text, INTERNALAGREEMENTID varchar(36),
    CONTRACTTID varchar(36), MARKETPROJECTID varchar(36), TASKINFOID varchar(36),
    ENTRUSTDEPTID varchar(36), ENTRUSTDEPTNAME varchar(200), ENTRUSTEDDEPTID varchar(36), ENTRUSTEDDEPTNAME varchar(200),
    CONTRACTCODE varchar(100), CONTRACTNAME varchar(500), PROXYCODE varchar(100), PROXYNAME varchar(500),
    PROJECTCODE varchar(100), PROJECTNAME varchar(500), ENTRUSTEDFILE text, ENTRUSTEDWORK text, SPECIALMEMO text,
    ENTRUSTDRIGHTANDOBLIGATION text, ENTRUSTDEDRIGHTANDOBLIGATION text, MEMO text,
    ENTRUSTDMANAGEROPINION text, ENTRUSTDEDMANAGEROPINION text, MANAGEMENTOPINION text, SPLITTYPE varchar(50)
);
CREATE TABLE MIM_INTERNALAGREEMENTENTITY (
    INTERNALAGREEMENTID varchar(36) PRIMARY KEY,
    INTERNALAGREEMENTCODE varchar(50),
    CONTRACTTID varchar(36), MARKETPROJECTID varchar(36), TASKINFOID varchar(36),
    ENTRUSTDEPTID varchar(36), ENTRUSTDEPTNAME varchar(200), ENTRUSTEDDEPTID varchar(36), ENTRUSTEDDEPTNAME varchar(200),
    CONTRACTCODE varchar(100), CONTRACTNAME varchar(500), PROXYCODE varchar(100), PROXYNAME varchar(500),
    PROJECTCODE varchar(100), PROJECTNAME varchar(500), ENTRUSTEDFILE text, ENTRUSTEDWORK text, SPECIALMEMO text,
    ENTRUSTDRIGHTANDOBLIGATION text, ENTRUSTDEDRIGHTANDOBLIGATION text, MEMO text,
    ENTRUSTDMANAGEROPINION text, ENTRUSTDEDMANAGEROPINION text, MANAGEMENTOPINION text, SPLITTYPE varchar(50),
    AGREEMENTSTATE int, USERSTATE int, JUDGESTATE int, COMPENSATIONSTATE int
);
CREATE TABLE MIM_INTAGREEPROMAGMAP (
    INTAGREEPROMAGMAPID varchar(36) PRIMARY KEY,
    INTERNALAGREEMENTMAGID varchar(36), ORGANIZATIONID varchar(36),
    PROCONTVAL numeric(18,2), ESTIMATEPROCONTVAL numeric(18,2), DIVISIONPROCONTVAL numeric(18,2), DIVISIONESTIMATEPROCONTVAL numeric(18,2),
    DESIGNNAME varchar(100), PROJECTCODE varchar(100), PROJECTNAME varchar(500), PROJECTTYPEID varchar(36), PROJECTTYPENAME varchar(200),
    REQUIREFINISHDATE timestamp
);
CREATE TABLE MIM_INTAGREEPROMAP (
    INTAGREEPROMAPID varchar(36) PRIMARY KEY,
    INTERNALAGREEMENTID varchar(36), ORGANIZATIONID varchar(36),
    DESIGNNAMENEW varchar(100), PROJECTCODENEW varchar(100), PROJECTTYPEIDNEW varchar(36), PROJECTTYPENAMENEW varchar(200),
    PROCONTVALNEW numeric(18,2), ESTIMATEPROCONTVALNEW numeric(18,2), DIVISIONPROCONTVALNEW numeric(18,2), DIVISIONESTIMATEVALNEW numeric(18,2),
    REQUIREFINISHDATENEW timestamp,
    SUGGESTSANCTIONPROPORTION numeric(18,2), SUGGESTSANCTIONVAL numeric(18,2), JUDGEACCOUNTVAL numeric(18,2), INTAGREEJUDGEID varchar(36)
);
CREATE TABLE MIM_INTAGREECOMPENSATIONFORM (
    INTAGREECOMPENSATIONID varchar(36) PRIMARY KEY,
    INTERNALAGREEMENTID varchar(36), INTAGREECOMPENSATIONCODE varchar(50), FLAG int
);
-- no INTERNALAGREEMENTID here: the compensation query adds it from the form
CREATE TABLE MIM_INTAGREECOMPROMAP (
    INTAGREECOMPROMAPID varchar(36) PRIMARY KEY,
    INTAGREECOMPENSATIONID varchar(36), COMPENSATIONVAL numeric(18,2)
);
CREATE TABLE MIM_INTAGREEJUDGEFORM (
    INTAGREEJUDGEID varchar(36) PRIMARY KEY
);
-- personnel borrowing
CREATE TABLE MIM_PERSONBORROWORBGFORM (
    PERSONBORROWORBGFORMID varchar(36) PRIMARY KEY,
    PROJECTCODE varchar(100), PERSONBORROWCODE varchar(50), PERSONBORROWBGCODE varchar(50),
    FLAG int, INTERNALAGREEMENTID varchar(36), ISENABLED int, APPLYORCHANGE varchar(1)
);
CREATE TABLE MIM_PERSONNELBORROWDETAIL (
    PERSONNELBORROWDETAILID varchar(36) PRIMARY KEY,
    PERSONBORROWORBGFORMID varchar(36), BORROWUSERID varchar(36), BORROWUSERCODE varchar(50), BORROWUSERNAME varchar(100),
    USERSTATION varchar(200), STARTDATE timestamp, ENDDATE timestamp
);
CREATE TABLE MIM_BORROWPERSONNEL (
    BORROWPERSONNELID varchar(36) PRIMARY KEY,
    INTERNALAGREEMENTID varchar(36), NEWBORROWUSERID varchar(36), NEWBORROWUSERCODE varchar(50), NEWBORROWUSERNAME varchar(100),
    NEWUSERSTATION varchar(200), NEWSTARTDATE timestamp, NEWENDDATE timestamp
);
-- MM: guarantees, funds, receipts, department short names
CREATE TABLE FM_HANDLEMARGIN (
    HANDLEMARGINID varchar(36) PRIMARY KEY,
    FLAG int, EXTENDEDATTRIBUTE text, APPLYUSERNAME varchar(100), APPLYDEPTNAME varchar(200), APPLYDATE timestamp,
    GUARANTEEPROJECT varchar(500), GUARANTEETYPEID int, GUARANTEEFORMID int,
    BENEFICIARYNAME varchar(200), BENEFICIARYADDRESS varchar(500), BENEFICIARYPHONE varchar(50),
    GUARANTEEVALUESMALL numeric(18,2), GUARANTEETERM varchar(100), ACCOUNTBANK varchar(200), BANKACCOUNT varchar(100),
    STARTDATE timestamp, ENDDATE timestamp, MARGINSCALE varchar(50), MARGINVALUE varchar(50),
    GUARANTEESTATE varchar(50), RECIPIENT varchar(100), ISEXPIRE varchar(10)
);
CREATE TABLE FM_MONEYAPPLY (
    MONEYAPPLYID varchar(36) PRIMARY KEY,
    WORKTRUCKTYPEID varchar(36), MONEYTYPEID varchar(36), APPLYDEPTID varchar(36), APPLYDEPTNAME varchar(200),
    DEPTCODE varchar(50), LISTTYPE varchar(50), APPLYUSERID varchar(36), APPLYUSERCODE varchar(50), APPLYUSERNAME varchar(100),
    APPLYDATE timestamp, FINISHDATE timestamp, TITLE varchar(500), APPLYCOURSE text,
    APPLYMONEY numeric(18,2), LASTLEAVEMONEY numeric(18,2), CONFIRMMONEY numeric(18,2),
    DOCUMENTCODE varchar(100), MEMO text, RATE numeric(18,4), FLAG int, EXTENDEDATTRIBUTE text
);
CREATE TABLE FM_RECEIPTISSUED (
    RECEIPTISSUEDID varchar(36) PRIMARY KEY,
    RECEIVABLESTYPEID int, EXTENDEDATTRIBUTE text, RECEIPTCODE varchar(50), APPLYUSERNAME varchar(100), APPLYDEPTNAME varchar(200),
    PAYMENTTIME timestamp, LARGEPAYMENT varchar(200), SMALLPAYMENT numeric(18,2), RECEIVABLEREASON text, FLAG int
);
CREATE TABLE MM_PARAMDEPTSHORTHAND (
    ORGUNITID varchar(36), SHOTTYPE varchar(10), SHORTHAND varchar(50),
    PRIMARY KEY (ORGUNITID, SHOTTYPE)
);
-- DICP tables read as {DicpDBCatlog}.dbo.X (same database)
CREATE TABLE ProjectEntity (
    ProjectPhaseId varchar(36) PRIMARY KEY, ProjectPhaseCode varchar(100), ProjectPhaseName varchar(500), ProjectId varchar(36),
    TypeID varchar(36), DesignName varchar(100), DesignID varchar(100), DesignBName varchar(100), TaskSourceID varchar(36),
    BuildTypeID varchar(36), CapabilityLevelID varchar(36), PressureGrade varchar(32), BuyerInfoID varchar(36), IsDesignProject int
);
CREATE TABLE ProjectPhases (TypeID varchar(36) PRIMARY KEY, Pro_TypeID varchar(36), TypeName varchar(200));
CREATE TABLE ProjectInfo (ProjectInfoID varchar(36) PRIMARY KEY, BelongPlateID varchar(36), ProjectName varchar(500), ProjectCode varchar(100));
CREATE TABLE BMIS_ProjectBudgetRange (BelongPlateID varchar(36) PRIMARY KEY, BelongPlateName varchar(200));
CREATE TABLE ProjectType (TypeID varchar(36) PRIMARY KEY, TypeName varchar(200));
CREATE TABLE TaskSource (TaskSourceID varchar(36) PRIMARY KEY);
CREATE TABLE BuildType (BuildTypeID varchar(36) PRIMARY KEY, TypeName varchar(200));
CREATE TABLE CapabilityClass (CapabilityClassID varchar(36) PRIMARY KEY);
CREATE TABLE VoltageClass (VoltageClassID int PRIMARY KEY);
CREATE TABLE BuyerInfo (BuyerInfoID varchar(36) PRIMARY KEY);
CREATE TABLE ContractSignPhaseValue (ContractSignPhaseValueID varchar(36) PRIMARY KEY, ItemValue numeric(18,2), TypeID5 varchar(36), Pro_ProjectPhaseId varchar(36));
CREATE TABLE TaskEstimateValues (TaskEstimateValuesID varchar(36) PRIMARY KEY, ItemValue numeric(18,2), ItemPhaseID varchar(36), Pro_ProjectInfoID varchar(36));
CREATE TABLE TaskPhaseValueItems (TaskPhaseValueItemsID varchar(36) PRIMARY KEY, TypeID varchar(36));
CREATE TABLE ContractSignManage (ContractSignManageID varchar(36) PRIMARY KEY, ContractCode varchar(100));
CREATE TABLE ContractSignTaskInfo (ContractSignManageID varchar(36), ProjectInfoID varchar(36), PRIMARY KEY (ContractSignManageID, ProjectInfoID));
CREATE TABLE TaskInfo (TaskInfoID varchar(36) PRIMARY KEY, TaskName varchar(500), TaskCode varchar(100), ProjectInfoID varchar(36));
CREATE TABLE Contract (ContractID varchar(36) PRIMARY KEY, ContractName varchar(500), ContractCode varchar(100), SignDate timestamp, TypeID varchar(36));
CREATE TABLE ContractType (TYPEID varchar(36) PRIMARY KEY, ContentType varchar(50));

-- g5 views over tables of several sections
CREATE VIEW V_MM_MDM_MARKETPROJECTRELPHASE AS
  SELECT A.MARKETPROJECTID, string_agg(P.PhaseName, ',' ORDER BY P.PhaseCode) AS PHASEINFO
  FROM MDM_MARKETPROJECTPHASE A JOIN EPMS_ParamProjectPhase P ON A.PHASEID = P.ParamPhaseID
  GROUP BY A.MARKETPROJECTID;
CREATE VIEW V_MM_MCM_CONTRACTRECEIVECORPDETAIL AS
  SELECT C.CONTRACTID, C.CONTRACTCODE, C.CONTRACTNAME, D.CURRENTCHARGEAMOUNT
  FROM FM_CHARGECONTRACTDETAIL D JOIN MCM_CONTRACTENTITY C ON D.CONTRACTID = C.CONTRACTID;
