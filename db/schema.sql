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

-- The workflow engine's instances, read directly by some forms.
CREATE TABLE WorkflowProcessInstance (
  ProcessInstanceId varchar(50) PRIMARY KEY, FormId varchar(50), BusinessId varchar(50), CreatorName varchar(100),
  ProcessStatus int, PriorityLevel int);
CREATE TABLE ProcessActivityInstance (
  ActivityInstanceId varchar(50) PRIMARY KEY, ProcessInstanceId varchar(50), ActivityId varchar(50), ActivityName varchar(200),
  PartId varchar(50), PartName varchar(100), ActivityStatus int, ReadDateTime timestamp, FinishDateTime timestamp);




-- ==== g1 ====




-- ==== g2 ====




-- ==== g3 ====




-- ==== g4 ====




-- ==== g5 ====
-- MM: market projects (MDM), production tasks, publishing, qualifications, money split.
-- BaseEntity columns where an ORM entity derives BaseEntity:
--   CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
--   LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100)

CREATE TABLE MDM_PROJECTINFOFORM (
  PROJECTINFOID varchar(50) PRIMARY KEY, TASKNAME varchar(500), PROXYNUMBER varchar(50), MANAGERNAME varchar(100),
  MANAGERID varchar(50), SERVICETYPE varchar(50), PROJECTTYPEID varchar(50), TASKRESOURCE varchar(100), ISCHURCHYARD varchar(10),
  PROVINCE varchar(50), AREA varchar(50), FROXYDATE timestamp, FILLUSERID varchar(50), FILLUSERNAME varchar(100), IMPLEVEL varchar(50),
  BELONGDEPTID varchar(50), BELONGPLATEID varchar(50), BELONGDEPTNAME varchar(200), CONDITIONDESCRIPTION text,
  CUSTOMERID varchar(50), CUSTOMERNAME varchar(500), CONTACTID varchar(50), CONTACTNAME varchar(100), CONTACTTELEPHONE varchar(100),
  ADDITIONINFO text, OTHERTASKSOURCE varchar(500), RESOURCEEXPLAIN text, TASKGIVESTATE varchar(50), FLAG int,
  CREATEDATE timestamp, OLDPROJECTINFOID varchar(50));

CREATE TABLE MDM_MARKETPROJECTENTITY (
  MARKETPROJECTID varchar(50) PRIMARY KEY, MARKETPROJECTCODE varchar(100), MARKETPROJECTNAME varchar(500), PROJECTEDITIONNUMBER varchar(50),
  MANAGERID varchar(50), MANAGERNAME varchar(100), PROJECTTYPEID varchar(50), CUSTOMERID varchar(50), CUSTOMERNAME varchar(500),
  CONTACTID varchar(50), CONTACTNAME varchar(100), CONTACTTELEPHONE varchar(100), PROJECTCLASSID varchar(50), PROJECTCLASSNAME varchar(200),
  BELONGPLATEID varchar(50), PROJECTSTATE varchar(50), CONTRACTVALUE numeric(18,2), BIDSECURITYAMOUNT numeric(18,2),
  TASKRESOURCE varchar(100), TENDERRESULT varchar(100), FLAG int, SERVICETYPE varchar(50),
  PARAMBASINID varchar(50), PARAMBASINNAME varchar(200), PLANPROJECTTYPE varchar(100), ISCHURCHYARD varchar(10));

CREATE TABLE MDM_MIDMARKETPROJECT (
  MIDMARKETPROJECTID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PROJECTINFOID varchar(50), MARKETPROJECTCODE varchar(100),
  MARKETPROJECTNAME varchar(500), PROJECTEDITIONNUMBER varchar(50), ISNEWPROJECT varchar(10), ISBID varchar(10), CONTRACTVALUE numeric(18,2),
  MANAGERID varchar(50), MANAGERNAME varchar(100), BIDSECURITYAMOUNT numeric(18,2), PROJECTTYPEID varchar(50));

CREATE TABLE MDM_PROCOMMONPARAM (
  PROCOMMONPARAMID varchar(50) PRIMARY KEY, PARAMTYPE varchar(100), PARAMNAME varchar(200), PROJECTTYPEID varchar(50), FLAG int, SORT int);
CREATE TABLE MDM_PARAMPROATTRIBUTE (
  PARAMPROATTRIBUTEID varchar(50) PRIMARY KEY, PARAMPROATTRIBUTENAME varchar(200), PROJECTTYPEID varchar(50), PARENTID varchar(50), FLAG int, SORT int);
CREATE TABLE MDM_PARAMPROJNATURE (PARAMPROJNATUREID varchar(50) PRIMARY KEY, PROJECTTYPEID varchar(50), NATURENAME varchar(200));
CREATE TABLE MDM_MIDPROATTRIBUTE (
  MIDPROATTRIBUTEID varchar(50) PRIMARY KEY, MIDMARKETPROJECTID varchar(50), PARAMPROATTRIBUTEID varchar(50),
  PARAMPROATTRIBUTENAME varchar(200), ATTRIBUTEVALUE varchar(500), SORT int);
CREATE TABLE MDM_PROATTRIBUTE (
  PROATTRIBUTEID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PARAMPROATTRIBUTEID varchar(50),
  PARAMPROATTRIBUTENAME varchar(200), ATTRIBUTEVALUE varchar(500), SORT int);
CREATE TABLE MDM_MIDPROESTIMATEVALUES (
  MIDPROESTIMATEVALUESID varchar(50) PRIMARY KEY, MIDMARKETPROJECTID varchar(50), PARAMSPLITITEMID varchar(50),
  PARAMSPLITITEMNAME varchar(200), ITEMVALUE numeric(18,2), PARENTID varchar(50), SORT int);
CREATE TABLE MDM_PROESTIMATEVALUES (
  PROESTIMATEVALUESID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PARAMSPLITITEMID varchar(50),
  PARAMSPLITITEMNAME varchar(200), ITEMVALUE numeric(18,2), PARENTID varchar(50), SORT int);
-- no SORT here: GetProjectPhase orders by the phase parameter's SORT
CREATE TABLE MDM_MIDMARKETPROJECTPHASE (MIDMARKETPROJECTPHASEID varchar(50) PRIMARY KEY, MIDMARKETPROJECTID varchar(50), PHASEID varchar(50));
CREATE TABLE MDM_MARKETPROJECTPHASE (MARKETPROJECTPHASEID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PHASEID varchar(50), PHASESTATE varchar(50));

CREATE TABLE EPMS_ParamProjectType (ParamProjectTypeID varchar(50) PRIMARY KEY, ProjectType varchar(200), ProjectTypeCode varchar(50));
CREATE TABLE EPMS_ParamProjectPhase (ParamPhaseID varchar(50) PRIMARY KEY, PhaseName varchar(200), PhaseNameForShort varchar(50), PhaseCode varchar(50), SORT int);
CREATE TABLE EPMS_ParamProjectTypePhase (ParamProjectTypePhaseID varchar(50) PRIMARY KEY, ParamPhaseID varchar(50), ParamProjectTypeID varchar(50));
CREATE TABLE EPMS_ParamBusinessPlate (ParamBusinessPlateID varchar(50) PRIMARY KEY, BusinessPlate varchar(200));
CREATE TABLE MM_CITYENTITY (ID varchar(50) PRIMARY KEY, NAME varchar(200));
CREATE TABLE MCM_PARAMSPLITITEM (
  PARAMSPLITITEMID varchar(50) PRIMARY KEY, SPLITITEMNAME varchar(200), PHASEID varchar(50), ParamProjectTypeID varchar(50), FLAG int);
CREATE TABLE MCM_PARAMGENERALCONSPLIT (PARAMGENERALCONSPLITID varchar(50) PRIMARY KEY, GENERALSPLITNAME varchar(200), PARENTID varchar(50));
CREATE TABLE MBM_OTHERBIDUNIT (OTHERBIDUNITID varchar(50) PRIMARY KEY, MIDMARKETPROJECTID varchar(50), BIDUNITNAME varchar(500));

CREATE VIEW V_MM_MDM_MARKETPROJECTRELPHASE AS
  SELECT A.MARKETPROJECTID, string_agg(P.PhaseName, ',' ORDER BY P.PhaseCode) AS PHASEINFO
  FROM MDM_MARKETPROJECTPHASE A JOIN EPMS_ParamProjectPhase P ON A.PHASEID = P.ParamPhaseID
  GROUP BY A.MARKETPROJECTID;

CREATE TABLE MDM_TASKINFOFORM (
  TASKINFOFORMID varchar(50) PRIMARY KEY, TASKNAME varchar(500), TASKCODE varchar(50), RECEIVEPROXYDATE timestamp,
  CUSTOMERNAME varchar(500), CUSTOMERID varchar(50), TASKISSUEDDATE timestamp, TASKSTATE varchar(50),
  MARKETPROJECTID varchar(50), MARKETPROJECTNAME varchar(500), MARKETPROJECTCODE varchar(100), MANAGERID varchar(50), MANAGERNAME varchar(100),
  PROJECTTYPEID varchar(50), PROJECTINFOID varchar(50), SIGNSTATE varchar(50), PROXYNUMBER varchar(50),
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MDM_TASKISSUEDPHASE (
  TASKISSUEDPHASEID varchar(50) PRIMARY KEY, TASKINFOFORMID varchar(50), PHASEID varchar(50), PROJECTCODE varchar(100), MARKETPROJECTID varchar(50));
CREATE TABLE MDM_TASKREALTEPROJECT (
  TASKREALTEPROJECTID varchar(50) PRIMARY KEY, ORGANIZATIONID varchar(50), MARKETPROJECTID varchar(50), TASKINFOFORMID varchar(50));
CREATE TABLE MDM_TASKSTATECHANGEFORM (
  TASKSTATECHANGEFORMID varchar(50) PRIMARY KEY, TASKINFOFORMID varchar(50), CHANGEREASON text,
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE MDM_TASKSTATECHANGEDETAIL (
  TASKSTATECHANGEDETAILID varchar(50) PRIMARY KEY, TASKSTATECHANGEFORMID varchar(50), ORGANIZATIONID varchar(50));
CREATE TABLE MDM_PROJNOTSIGNFORM (
  PROJNOTSIGNFORMID varchar(50) PRIMARY KEY, TASKINFOFORMID varchar(50), REASON text,
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
-- no ProjectState/ContractState here: selected unqualified beside EPMS_ProjectEntity
CREATE TABLE MDM_PROJNOTSIGNDETAIL (PROJNOTSIGNDETAILID varchar(50) PRIMARY KEY, PROJNOTSIGNFORMID varchar(50), ORGANIZATIONID varchar(50));

CREATE TABLE EPMS_ProjectEntity (
  OrganizationID varchar(50) PRIMARY KEY, ParamPhaseID varchar(50), PhaseCode varchar(50), PhaseName varchar(200),
  ProjectCode varchar(100), ProjectName varchar(500), CustomerID varchar(50), ParamBasinID varchar(50), ParamBasinName varchar(200),
  ProductionTaskID varchar(50), TaskSource varchar(100), ParamProjectTypeID varchar(50), PlanProjectType varchar(100),
  ProjectType varchar(200), ProjectTypeCode varchar(50), ProjectState int, MarketProjectID varchar(50), IsAbroad varchar(10),
  ContractState int, TaskDate timestamp, ParamBusinessPlateID varchar(50), FormDate timestamp,
  ManagerUserName varchar(100), ManagerUserCode varchar(50), CompleteRate numeric(18,2),
  CreateUserId varchar(50), CreateUserName varchar(100), CreateDate timestamp, LastModifyUserId varchar(50),
  LastModifyUserName varchar(100), LastModifyDate timestamp, Flag int, BusinessStatus varchar(100));
CREATE TABLE ESD_PROJECTPHASEENTITY (PROJECTPHASEENTITYID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), PROJECTNAME varchar(500));
CREATE TABLE MCM_CONTRACTENTITY (CONTRACTID varchar(50) PRIMARY KEY, CONTRACTCODE varchar(100), CONTRACTNAME varchar(500), FLAG int, ISRETURN int);
CREATE TABLE MCM_CONTRACTRELMAKRT (CONTRACTRELMAKRTID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), PROJECTID varchar(50));
CREATE TABLE MCM_CONTRACTRELPROJECT (CONTRACTRELPROJECTID varchar(50) PRIMARY KEY, CONTRACTID varchar(50), ORGANIZATIONID varchar(50));
CREATE TABLE FRM_BIDSECURITYLOANFORM (BIDSECURITYLOANFORMID varchar(50) PRIMARY KEY, MARKETPROJECTID varchar(50), NOTRETURNAMOUNT numeric(18,2), FLAG int);
CREATE TABLE FM_CONTRACTCHARGEFORM (CONTRACTCHARGEFORMID varchar(50) PRIMARY KEY, PAYREQUISITIONNAME varchar(500), FLAG int);
-- ISHAVEINVOICE: asked unqualified in GetNotInvoiceProjInfo; it lives here only
CREATE TABLE FM_CHARGECONTRACTDETAIL (
  CHARGECONTRACTDETAILID varchar(50) PRIMARY KEY, CONTRACTCHARGEFORMID varchar(50), CONTRACTID varchar(50),
  CURRENTCHARGEAMOUNT numeric(18,2), ISHAVEINVOICE int);
CREATE TABLE FM_RECEIVEPROJECTDETAIL (
  RECEIVEPROJECTDETAILID varchar(50) PRIMARY KEY, PROJECTID varchar(50), CHARGECONTRACTDETAILID varchar(50),
  CURRENTCHARGEAMOUNT numeric(18,2), HADCHARGENOINVOICE numeric(18,2), ISINVOICE int);
CREATE VIEW V_MM_MCM_CONTRACTRECEIVECORPDETAIL AS
  SELECT C.CONTRACTID, C.CONTRACTCODE, C.CONTRACTNAME, D.CURRENTCHARGEAMOUNT
  FROM FM_CHARGECONTRACTDETAIL D JOIN MCM_CONTRACTENTITY C ON D.CONTRACTID = C.CONTRACTID;

-- publishing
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

-- qualifications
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

-- money split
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
-- the DICP database's projects (same database here)
CREATE TABLE ProjectEntity (ProjectEntityId varchar(50) PRIMARY KEY, TypeId varchar(50), ProjectName varchar(500));




-- ==== g6 ====




-- ==== g7 ====




-- ==== g8 ====




