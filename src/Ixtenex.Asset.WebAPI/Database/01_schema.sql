-- Ixtenex Asset database (MariaDB): tables and the shapes of the table-valued parameters.
-- Dates are DATE columns; the callers send them as 'yyyy-MM-dd' text.

-- Security
CREATE TABLE s_Role (iId INT AUTO_INCREMENT PRIMARY KEY, sName VARCHAR(100) NOT NULL);
CREATE TABLE s_User (iId INT AUTO_INCREMENT PRIMARY KEY, sLoginName VARCHAR(100) NOT NULL UNIQUE, sPassword VARCHAR(100) NOT NULL,
  sUserName VARCHAR(200) NOT NULL, iRoleId INT NOT NULL, iStatus INT NOT NULL DEFAULT 0);
CREATE TABLE s_Menu (iId INT PRIMARY KEY, sName VARCHAR(100) NOT NULL, sUrl VARCHAR(200), iParent INT NOT NULL DEFAULT 0, iOrder INT NOT NULL DEFAULT 0);
CREATE TABLE s_RoleMenu (iRoleId INT NOT NULL, iMenuId INT NOT NULL, PRIMARY KEY (iRoleId, iMenuId));
CREATE TABLE s_Button (iId INT AUTO_INCREMENT PRIMARY KEY, sName VARCHAR(100) NOT NULL);
CREATE TABLE s_RoleButton (iRoleId INT NOT NULL, iMenuId INT NOT NULL, iButton INT NOT NULL, PRIMARY KEY (iRoleId, iMenuId, iButton));

-- Masters: every master has the same base columns; m_<Name> for each name of Commonclass.MastersName.
CREATE TABLE m_AssetCategory (iId INT AUTO_INCREMENT PRIMARY KEY, sName VARCHAR(200) NOT NULL, sCode VARCHAR(100) NOT NULL UNIQUE, sAltName VARCHAR(200),
  iCreatedOn INT, iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT NOT NULL DEFAULT 0, bDepreciable BIT NOT NULL DEFAULT 0);
CREATE TABLE m_Condition LIKE m_AssetCategory;
ALTER TABLE m_Condition DROP COLUMN bDepreciable;
CREATE TABLE m_AllocationType LIKE m_Condition;
CREATE TABLE m_Location LIKE m_Condition;
CREATE TABLE m_Floor LIKE m_Condition;
CREATE TABLE m_Employee LIKE m_Condition;
CREATE TABLE m_Company LIKE m_Condition;
CREATE TABLE m_Department LIKE m_Condition;
CREATE TABLE m_AssetSubCategory LIKE m_Condition;
CREATE TABLE m_Building LIKE m_Condition;
ALTER TABLE m_Building ADD iLocation INT NOT NULL DEFAULT 0;
CREATE TABLE m_Room LIKE m_Condition;
ALTER TABLE m_Room ADD iBuilding INT NOT NULL DEFAULT 0, ADD iFloor INT NOT NULL DEFAULT 0;
CREATE TABLE m_Warehouse LIKE m_Condition;
ALTER TABLE m_Warehouse ADD iCompany INT NOT NULL DEFAULT 0;
CREATE TABLE m_Project LIKE m_Condition;
ALTER TABLE m_Project ADD iCompany INT NOT NULL DEFAULT 0, ADD fLongitude DOUBLE NOT NULL DEFAULT 0, ADD fLatitude DOUBLE NOT NULL DEFAULT 0;
CREATE TABLE m_AccountType (iId INT PRIMARY KEY, sName VARCHAR(100) NOT NULL);
CREATE TABLE m_Account LIKE m_Condition;
ALTER TABLE m_Account ADD iAcType INT NOT NULL DEFAULT 0, ADD iCreditDays INT NOT NULL DEFAULT 0, ADD fCreditLimit DOUBLE NOT NULL DEFAULT 0,
  ADD sAddress1 VARCHAR(200), ADD sAddress2 VARCHAR(200), ADD sCity VARCHAR(100), ADD sPhone VARCHAR(50), ADD sMailId VARCHAR(100),
  ADD sFax VARCHAR(50), ADD sContactPerson VARCHAR(100), ADD sTRNNo VARCHAR(50);
CREATE TABLE m_FixedAsset LIKE m_Condition;
ALTER TABLE m_FixedAsset ADD sBarcode VARCHAR(100), ADD sRegNo VARCHAR(100), ADD iAssetType INT NOT NULL DEFAULT 0, ADD iAssetSubCategory INT NOT NULL DEFAULT 0,
  ADD iCompany INT NOT NULL DEFAULT 0, ADD iLocation INT NOT NULL DEFAULT 0, ADD iSupplier INT NOT NULL DEFAULT 0, ADD iWarehouse INT NOT NULL DEFAULT 0,
  ADD iProject INT NOT NULL DEFAULT 0, ADD dPurchaseDate DATE, ADD fPurchaseValue DOUBLE NOT NULL DEFAULT 0, ADD fCumDeprValue DOUBLE NOT NULL DEFAULT 0,
  ADD fInsuredValue DOUBLE NOT NULL DEFAULT 0, ADD fScrapValue DOUBLE NOT NULL DEFAULT 0, ADD fITDeprRate DOUBLE NOT NULL DEFAULT 0, ADD fITAccr DOUBLE NOT NULL DEFAULT 0,
  ADD sImagePath VARCHAR(500), ADD bDepreciable BIT NOT NULL DEFAULT 0, ADD iDepreciation INT NOT NULL DEFAULT 0, ADD iUnitOfUsage INT NOT NULL DEFAULT 0,
  ADD fLifePeriod DOUBLE NOT NULL DEFAULT 0, ADD dDateOfCommencement DATE, ADD iWriteOfPeriodYr INT NOT NULL DEFAULT 0, ADD iWriteOfPeriodMonth INT NOT NULL DEFAULT 0,
  ADD iAssetAc INT NOT NULL DEFAULT 0, ADD iAccumDeprAc INT NOT NULL DEFAULT 0, ADD iDeprPLAc INT NOT NULL DEFAULT 0, ADD iDisposalGain INT NOT NULL DEFAULT 0,
  ADD iDisposalLoss INT NOT NULL DEFAULT 0, ADD sModel VARCHAR(100), ADD sMake VARCHAR(100), ADD sDateYear VARCHAR(20), ADD sSection VARCHAR(100),
  ADD fQty DOUBLE NOT NULL DEFAULT 0, ADD sInvNo VARCHAR(100);

-- Transactions (document types 1 receipt, 2 issue, 3 return, 4 opening, 5 transfer).
-- Line tags: iTag1 company, iTag2 project, iTag3 warehouse (a transfer's source), iTag4 employee, iTag5 location,
-- iTag6 department, iTag7 a transfer's destination warehouse; iTag8..iTag10 unused.
CREATE TABLE t_Trans (iTransId INT AUTO_INCREMENT PRIMARY KEY, iDocNo INT NOT NULL, iDocType INT NOT NULL, iDate DATE, iAccount INT NOT NULL DEFAULT 0,
  iApproved INT NOT NULL DEFAULT 0, iSuspended INT NOT NULL DEFAULT 0, iCreatedOn INT, iCreatedBy INT, iModifiedOn INT, iModifiedBy INT,
  iApprovedOn INT, iApprovedBy INT);
CREATE TABLE te_Trans (iTransId INT PRIMARY KEY, sNarration VARCHAR(1000));
CREATE TABLE t_TransDetails (iTransDtId INT AUTO_INCREMENT PRIMARY KEY, iTransId INT NOT NULL, iFixedAsset INT NOT NULL DEFAULT 0,
  iTag1 INT NOT NULL DEFAULT 0, iTag2 INT NOT NULL DEFAULT 0, iTag3 INT NOT NULL DEFAULT 0, iTag4 INT NOT NULL DEFAULT 0, iTag5 INT NOT NULL DEFAULT 0,
  iTag6 INT NOT NULL DEFAULT 0, iTag7 INT NOT NULL DEFAULT 0, iTag8 INT NOT NULL DEFAULT 0, iTag9 INT NOT NULL DEFAULT 0, iTag10 INT NOT NULL DEFAULT 0,
  iApproved INT NOT NULL DEFAULT 0, KEY (iTransId), KEY (iFixedAsset));
CREATE TABLE t_TransInv (iTransDtId INT PRIMARY KEY, iTransId INT NOT NULL, fQty DOUBLE NOT NULL DEFAULT 0, fRate DOUBLE NOT NULL DEFAULT 0);
CREATE TABLE te_TransDetails (iTransDtId INT PRIMARY KEY, iTransId INT NOT NULL, iAssetType INT NOT NULL DEFAULT 0, sRemarks VARCHAR(500),
  sPoNo VARCHAR(100), sAssetName VARCHAR(200), sTaxCode VARCHAR(50), fVat DOUBLE NOT NULL DEFAULT 0, iLinkId INT NOT NULL DEFAULT 0, iReturnDate DATE);

-- Depreciation (document type 6)
CREATE TABLE t_Depreciation (iTransId INT AUTO_INCREMENT PRIMARY KEY, iDocNo INT NOT NULL, iDate DATE, iMonth INT NOT NULL, iYear INT NOT NULL,
  iAssetType INT NOT NULL DEFAULT 0, sNarration VARCHAR(1000), iSuspended INT NOT NULL DEFAULT 0, iCreatedBy INT, iModifiedBy INT);
CREATE TABLE t_DepreciationDetails (iId INT AUTO_INCREMENT PRIMARY KEY, iTransId INT NOT NULL, iFixedAsset INT NOT NULL, iTag1 INT NOT NULL DEFAULT 0,
  iTag2 INT NOT NULL DEFAULT 0, iSINo INT NOT NULL DEFAULT 0, fAmt DOUBLE NOT NULL DEFAULT 0, dFdate DATE, dTdate DATE, KEY (iTransId), KEY (iFixedAsset));

-- Disposal (document type 7)
CREATE TABLE t_Disposal (iTransId INT AUTO_INCREMENT PRIMARY KEY, iDocNo INT NOT NULL, iDate DATE, iCompany INT NOT NULL DEFAULT 0,
  iProject INT NOT NULL DEFAULT 0, iAllocation INT NOT NULL DEFAULT 0, sNarration VARCHAR(1000), iSuspended INT NOT NULL DEFAULT 0, iUser INT);
CREATE TABLE t_DisposalDetails (iId INT AUTO_INCREMENT PRIMARY KEY, iTransId INT NOT NULL, iEmployee INT NOT NULL DEFAULT 0, iAsset INT NOT NULL,
  fQty DOUBLE NOT NULL DEFAULT 0, fAssetValue DOUBLE NOT NULL DEFAULT 0, fAmt DOUBLE NOT NULL DEFAULT 0, sRemarks VARCHAR(500), KEY (iTransId), KEY (iAsset));

-- Shapes of the table-valued parameters ([dbo].[<name>]), columns in the callers' DataTable order.
-- These stay empty: during a call the SQL Server stand-in shadows them with a temporary table named after the parameter.
CREATE TABLE t_t_Trans_Type (iTransId INT, iDocNo INT, iDocType INT, iDate VARCHAR(30), iAccount INT, iApproved INT, iSuspended INT,
  iCreatedOn INT, iCreatedBy INT, iModifiedOn INT, iModifiedBy INT, iApprovedOn INT, iApprovedBy INT);
CREATE TABLE t_te_Trans_Type (iTransId INT, sNarration VARCHAR(1000));
CREATE TABLE t_t_TransDetails_Type (iTransDtId INT, iTransId INT, iFixedAsset INT, iTag1 INT, iTag2 INT, iTag3 INT, iTag4 INT, iTag5 INT,
  iTag6 INT, iTag7 INT, iTag8 INT, iTag9 INT, iTag10 INT, iApproved INT);
CREATE TABLE t_t_TransInv_Type (iTransDtId INT, iTransId INT, fQty DOUBLE, fRate DOUBLE);
CREATE TABLE t_te_TransDetails_Type (iTransDtId INT, iTransId INT, iAssetType INT, sRemarks VARCHAR(500), sPoNo VARCHAR(100),
  sAssetName VARCHAR(200), sTaxCode VARCHAR(50), fVat DOUBLE, iLinkId INT);
CREATE TABLE t_te_TransDetails1_Type (iTransDtId INT, iTransId INT, sRemarks VARCHAR(500), iReturnDate VARCHAR(30));
CREATE TABLE t_t_TransDetails_Depreciation_Type (iFixedAsset INT, iTag1 INT, iTag2 INT, iSINo INT, fAmt DOUBLE, iFdate VARCHAR(30), iTdate VARCHAR(30));
CREATE TABLE t_t_TransDispos_DetailsType (iEmployee INT, iAsset INT, fQty DOUBLE, fAssetValue DOUBLE, fAmt DOUBLE, sRemarks VARCHAR(500));

-- Store quantity of each fixed asset per warehouse, from the saved documents (suspended ones left out):
-- receipt (1), return (3) and opening (4) bring it in at iTag3; an issue (2) takes it from iTag3;
-- a transfer (5) takes it from iTag3 to iTag7; a disposal takes it from the asset's own warehouse.
CREATE VIEW v_Stock AS
SELECT d.iFixedAsset AS iAsset, CASE WHEN t.iDocType = 5 AND s.n = 2 THEN d.iTag7 ELSE d.iTag3 END AS iWarehouse,
  CASE WHEN t.iDocType IN (1, 3, 4) OR s.n = 2 THEN i.fQty ELSE -i.fQty END AS fQty, t.iTransId, t.iDocType
FROM t_Trans t JOIN t_TransDetails d ON d.iTransId = t.iTransId JOIN t_TransInv i ON i.iTransDtId = d.iTransDtId
JOIN (SELECT 1 AS n UNION ALL SELECT 2) s ON s.n = 1 OR t.iDocType = 5
WHERE t.iSuspended = 0 AND t.iDocType BETWEEN 1 AND 5 AND d.iFixedAsset <> 0
UNION ALL
SELECT dd.iAsset, a.iWarehouse, -dd.fQty, p.iTransId, 7
FROM t_Disposal p JOIN t_DisposalDetails dd ON dd.iTransId = p.iTransId JOIN m_FixedAsset a ON a.iId = dd.iAsset
WHERE p.iSuspended = 0;
