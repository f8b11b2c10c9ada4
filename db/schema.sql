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
    BankCardNumber numeric(20,0),
    ComputerCode varchar(50),
    PoliticalLandscape varchar(50),
    UserRank varchar(50),
    Degree varchar(50),
    UserGrade varchar(50)
);

-- Each unit with its department (a unit of level 3 belongs to its parent, level 2).
CREATE VIEW V_OU_GroupAndDept AS
SELECT O.OrgUnitId, O.OrgUnitCode, O.OrgUnitName, D.OrgUnitId AS DeptID, D.OrgUnitCode AS DeptCode, D.OrgUnitName AS DeptName
FROM OrganizationOfficial O
JOIN OrganizationOfficial D ON D.OrgUnitId = CASE WHEN O.OrgUnitLevel > 2 THEN O.ParentID ELSE O.OrgUnitId END;

-- The HR view of the active users.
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




-- ==== g1 ====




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




-- ==== g4 ====




-- ==== g5 ====




-- ==== g6 ====




-- ==== g7 ====




-- ==== g8 ====




