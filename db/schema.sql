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
    InCorpDate timestamp,
    Degree varchar(50)
);

-- The HR view of the active users.
CREATE VIEW V_EHR_USERS AS
SELECT U.UserId, U.UserCode, U.UserName, U.LoginId, U.Flag, O.OrgUnitId, O.OrgUnitCode, O.OrgUnitName,
       P.Sex, DATEDIFF('year', P.Birthday, GETDATE()) AS Age, P.WorkDate, P.FormalExternal, P.State, P.IsInCorp, P.InCorpDate
FROM OrganizationUsers U
LEFT JOIN OrganizationOfficial O ON O.OrgUnitId = U.OrganizationId
LEFT JOIN OrganizationUserProfile P ON P.UserId = U.UserId;

-- Groups and departments of the organization (a department is its own DeptID).
CREATE VIEW V_OU_GroupAndDept AS
SELECT OrgUnitId, OrgUnitCode, OrgUnitName, OrgUnitId AS DeptID, OrgUnitCode AS DeptCode, OrgUnitName AS DeptName, ParentID
FROM OrganizationOfficial;

-- The workflow ids kept in a form row's ExtendedAttribute ('PID=<process instance id>;FID=<form id>').
CREATE FUNCTION F_PORTAL_GETPID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'PID=([^;]*)') $$;
CREATE FUNCTION F_PORTAL_GETFID(text) RETURNS varchar LANGUAGE sql IMMUTABLE AS $$ SELECT substring($1 from 'FID=([^;]*)') $$;




-- ==== g1 ====




-- ==== g2 ====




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




-- ==== g4 ====




-- ==== g5 ====




-- ==== g6 ====




-- ==== g7 ====




-- ==== g8 ====




