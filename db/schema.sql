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

-- Roles and the users who hold them in a unit.
CREATE TABLE OrganizationRoles (
    RoleId varchar(50) PRIMARY KEY,
    RoleName varchar(200)
);

CREATE TABLE OrganizationUsersInRoles (
    UserId varchar(50),
    RoleId varchar(50),
    OrganizationId varchar(50),
    PRIMARY KEY (UserId, RoleId, OrganizationId)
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




-- ==== g2 ====




-- ==== g3 ====




-- ==== g4 ====




-- ==== g5 ====




-- ==== g6 ====




-- ==== g7 ====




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
-- DICP tables read as {DicpDBCatlog}.dbo.X (same database); merge with other groups' DICP tables in place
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
-- HR positions that the borrowing lists join
CREATE TABLE EHR_Position (POSITIONID varchar(36) PRIMARY KEY, POSITIONNAME varchar(200));
CREATE TABLE EHR_PositionUser (USERID varchar(50), POSITIONID varchar(36), PRIMARY KEY (USERID, POSITIONID));




