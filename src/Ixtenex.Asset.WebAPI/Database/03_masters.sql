-- Masters: save, summary, details and delete for each m_<Name> (Commonclass.MastersName), and the lookup lists.
DELIMITER $$

-- Saves the base columns of master table tbl: insert when id is 0/NULL, update otherwise.
-- rid = the row's id; -1 when another row of tbl has the code; -2 when name or code is empty or the row to update doesn't exist.
CREATE OR REPLACE PROCEDURE xsp_m_SaveMaster(tbl VARCHAR(64), id INT, nm VARCHAR(200), cd VARCHAR(100), alt VARCHAR(200),
  cOn INT, cBy INT, eOn INT, eBy INT, st INT, OUT rid INT)
BEGIN
  SET id = COALESCE(id, 0), @n = 0, @e = 0;
  EXECUTE IMMEDIATE CONCAT('SELECT COUNT(*) INTO @n FROM ', tbl, ' WHERE sCode = ? AND iId <> ?') USING cd, id;
  EXECUTE IMMEDIATE CONCAT('SELECT COUNT(*) INTO @e FROM ', tbl, ' WHERE iId = ?') USING id;
  IF COALESCE(nm, '') = '' OR COALESCE(cd, '') = '' OR (id <> 0 AND @e = 0) THEN SET rid = -2;
  ELSEIF @n > 0 THEN SET rid = -1;
  ELSEIF id = 0 THEN
    EXECUTE IMMEDIATE CONCAT('INSERT INTO ', tbl, ' (sName, sCode, sAltName, iCreatedOn, iCreatedBy, iStatus) VALUES (?, ?, ?, ?, ?, ?)')
      USING nm, cd, alt, COALESCE(cOn, 0), COALESCE(cBy, 0), COALESCE(st, 0);
    SET rid = LAST_INSERT_ID();
  ELSE
    EXECUTE IMMEDIATE CONCAT('UPDATE ', tbl, ' SET sName = ?, sCode = ?, sAltName = ?, iEditedOn = ?, iEditedBy = ?, iStatus = ? WHERE iId = ?')
      USING nm, cd, alt, COALESCE(eOn, 0), COALESCE(eBy, cBy, 0), COALESCE(st, 0), id;
    SET rid = id;
  END IF;
END$$

-- Lookup search: empty text matches all; mode (@iType) 1 = name contains text, 2 = code contains text, anything else = either.
CREATE OR REPLACE FUNCTION xfn_Match(nm VARCHAR(200), cd VARCHAR(100), txt VARCHAR(200), mode INT) RETURNS BOOL DETERMINISTIC
  RETURN COALESCE(txt, '') = '' OR (COALESCE(mode, 0) <> 2 AND nm LIKE CONCAT('%', txt, '%'))
    OR (COALESCE(mode, 0) <> 1 AND cd LIKE CONCAT('%', txt, '%'))$$

-- ---------- each master: summary, details, save and delete ----------
-- Summaries (GetMasterSummary drops the first letter of every column name).
CREATE OR REPLACE PROCEDURE xsp_view_FixedAsset() SELECT a.iId, a.sName, a.sCode, a.sAltName, a.sBarcode, c.sName AS sAssetType,
  o.sName AS sCompany, w.sName AS sWarehouse, a.dPurchaseDate, a.fPurchaseValue, a.fQty, a.bDepreciable
  FROM m_FixedAsset a LEFT JOIN m_AssetCategory c ON c.iId = a.iAssetType LEFT JOIN m_Company o ON o.iId = a.iCompany
  LEFT JOIN m_Warehouse w ON w.iId = a.iWarehouse ORDER BY a.iId$$
CREATE OR REPLACE PROCEDURE xsp_view_AssetCategory() SELECT iId, sName, sCode, sAltName, bDepreciable FROM m_AssetCategory ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Conditions() SELECT iId, sName, sCode, sAltName FROM m_Condition ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Condition() CALL xsp_view_Conditions()$$
CREATE OR REPLACE PROCEDURE xsp_view_AllocationType() SELECT iId, sName, sCode, sAltName FROM m_AllocationType ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Room() SELECT r.iId, r.sName, r.sCode, r.sAltName, b.sName AS sBuilding, f.sName AS sFloor
  FROM m_Room r LEFT JOIN m_Building b ON b.iId = r.iBuilding LEFT JOIN m_Floor f ON f.iId = r.iFloor ORDER BY r.iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Location() SELECT iId, sName, sCode, sAltName FROM m_Location ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Floor() SELECT iId, sName, sCode, sAltName FROM m_Floor ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Building() SELECT b.iId, b.sName, b.sCode, b.sAltName, l.sName AS sLocation
  FROM m_Building b LEFT JOIN m_Location l ON l.iId = b.iLocation ORDER BY b.iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Employee() SELECT iId, sName, sCode, sAltName FROM m_Employee ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Company() SELECT iId, sName, sCode, sAltName FROM m_Company ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Account() SELECT a.iId, a.sName, a.sCode, a.sAltName, t.sName AS sAcType, a.sCity, a.sPhone,
  a.sMailId, a.sContactPerson, a.sTRNNo FROM m_Account a LEFT JOIN m_AccountType t ON t.iId = a.iAcType ORDER BY a.iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Project() SELECT p.iId, p.sName, p.sCode, p.sAltName, c.sName AS sCompany, p.fLongitude, p.fLatitude
  FROM m_Project p LEFT JOIN m_Company c ON c.iId = p.iCompany ORDER BY p.iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Warehouse() SELECT w.iId, w.sName, w.sCode, w.sAltName, c.sName AS sCompany
  FROM m_Warehouse w LEFT JOIN m_Company c ON c.iId = w.iCompany ORDER BY w.iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Department() SELECT iId, sName, sCode, sAltName FROM m_Department ORDER BY iId$$
CREATE OR REPLACE PROCEDURE xsp_view_AssetSubCategory() SELECT iId, sName, sCode, sAltName FROM m_AssetSubCategory ORDER BY iId$$

-- Details (GetMasterDetails returns the row as it is, with the names of the masters it points to).
CREATE OR REPLACE PROCEDURE xsp_view_Edit_FixedAsset(fid INT) SELECT a.*, c.sName AS sAssetTypeName, s.sName AS sAssetSubCategoryName,
  o.sName AS sCompanyName, l.sName AS sLocationName, p.sName AS sSupplierName, w.sName AS sWarehouseName, j.sName AS sProjectName
  FROM m_FixedAsset a LEFT JOIN m_AssetCategory c ON c.iId = a.iAssetType LEFT JOIN m_AssetSubCategory s ON s.iId = a.iAssetSubCategory
  LEFT JOIN m_Company o ON o.iId = a.iCompany LEFT JOIN m_Location l ON l.iId = a.iLocation LEFT JOIN m_Account p ON p.iId = a.iSupplier
  LEFT JOIN m_Warehouse w ON w.iId = a.iWarehouse LEFT JOIN m_Project j ON j.iId = a.iProject WHERE a.iId = fid$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_AssetCategory(iId INT) SELECT m.* FROM m_AssetCategory m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Conditions(iId INT) SELECT m.* FROM m_Condition m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Condition(iId INT) CALL xsp_view_Edit_Conditions(iId)$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_AllocationType(iId INT) SELECT m.* FROM m_AllocationType m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Room(iId INT) SELECT m.*, b.sName AS sBuildingName, f.sName AS sFloorName
  FROM m_Room m LEFT JOIN m_Building b ON b.iId = m.iBuilding LEFT JOIN m_Floor f ON f.iId = m.iFloor WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Location(iId INT) SELECT m.* FROM m_Location m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Floor(iId INT) SELECT m.* FROM m_Floor m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Building(iId INT) SELECT m.*, l.sName AS sLocationName
  FROM m_Building m LEFT JOIN m_Location l ON l.iId = m.iLocation WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Employee(iId INT) SELECT m.* FROM m_Employee m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Company(iId INT) SELECT m.* FROM m_Company m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Account(iId INT) SELECT m.*, t.sName AS sAcTypeName
  FROM m_Account m LEFT JOIN m_AccountType t ON t.iId = m.iAcType WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Project(iId INT) SELECT m.*, c.sName AS sCompanyName
  FROM m_Project m LEFT JOIN m_Company c ON c.iId = m.iCompany WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Warehouse(iId INT) SELECT m.*, c.sName AS sCompanyName
  FROM m_Warehouse m LEFT JOIN m_Company c ON c.iId = m.iCompany WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_Department(iId INT) SELECT m.* FROM m_Department m WHERE m.iId = iId$$
CREATE OR REPLACE PROCEDURE xsp_view_Edit_AssetSubCategory(iId INT) SELECT m.* FROM m_AssetSubCategory m WHERE m.iId = iId$$

-- Saves. Every one declares PostMaster's set; the dedicated Post* endpoints add the master's own fields.
-- A field the caller leaves out (NULL) keeps the row's value (the column default for a new row).
CREATE OR REPLACE PROCEDURE xsp_InsUp_Condition(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_Condition', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_AllocationType(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_AllocationType', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Location(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_Location', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Floor(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_Floor', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Employee(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_Employee', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Company(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_Company', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Department(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_Department', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_AssetSubCategory(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, OUT iRId INT)
  CALL xsp_m_SaveMaster('m_AssetSubCategory', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId)$$

CREATE OR REPLACE PROCEDURE xsp_InsUp_AssetCategory(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, bDepreciable BIT, OUT iRId INT)
BEGIN
  CALL xsp_m_SaveMaster('m_AssetCategory', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId);
  UPDATE m_AssetCategory m SET m.bDepreciable = COALESCE(bDepreciable, m.bDepreciable) WHERE m.iId = iRId;
END$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Building(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, iLocation INT, OUT iRId INT)
BEGIN
  CALL xsp_m_SaveMaster('m_Building', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId);
  UPDATE m_Building m SET m.iLocation = COALESCE(iLocation, m.iLocation) WHERE m.iId = iRId;
END$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Room(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, iBuilding INT, iFloor INT, OUT iRId INT)
BEGIN
  CALL xsp_m_SaveMaster('m_Room', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId);
  UPDATE m_Room m SET m.iBuilding = COALESCE(iBuilding, m.iBuilding), m.iFloor = COALESCE(iFloor, m.iFloor) WHERE m.iId = iRId;
END$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Warehouse(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, iCompany INT, OUT iRId INT)
BEGIN
  CALL xsp_m_SaveMaster('m_Warehouse', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId);
  UPDATE m_Warehouse m SET m.iCompany = COALESCE(iCompany, m.iCompany) WHERE m.iId = iRId;
END$$
-- PostProject sends no @iType (nor @iCreatedOn/@iEditedOn/@iStatus): insert or update follows @iId.
CREATE OR REPLACE PROCEDURE xsp_InsUp_Project(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iCreatedOn INT,
  iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT, iCompany INT, Longitude DOUBLE, Latitude DOUBLE, OUT iRId INT)
BEGIN
  CALL xsp_m_SaveMaster('m_Project', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId);
  UPDATE m_Project m SET m.iCompany = COALESCE(iCompany, m.iCompany), m.fLongitude = COALESCE(Longitude, m.fLongitude),
    m.fLatitude = COALESCE(Latitude, m.fLatitude) WHERE m.iId = iRId;
END$$
CREATE OR REPLACE PROCEDURE xsp_InsUp_Account(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), iAcType INT,
  iCreditDays INT, iCreditLimit DOUBLE, iCreatedOn INT, iCreatedBy INT, iEditedOn INT, iEditedBy INT, iStatus INT, iType INT,
  sAddress1 VARCHAR(200), sAddress2 VARCHAR(200), sCity VARCHAR(100), sPhone VARCHAR(50), sMailId VARCHAR(100), sFax VARCHAR(50),
  sContactPerson VARCHAR(100), sTRNNo VARCHAR(50), OUT iRId INT)
BEGIN
  CALL xsp_m_SaveMaster('m_Account', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId);
  UPDATE m_Account m SET m.iAcType = COALESCE(iAcType, m.iAcType), m.iCreditDays = COALESCE(iCreditDays, m.iCreditDays),
    m.fCreditLimit = COALESCE(iCreditLimit, m.fCreditLimit), m.sAddress1 = COALESCE(sAddress1, m.sAddress1),
    m.sAddress2 = COALESCE(sAddress2, m.sAddress2), m.sCity = COALESCE(sCity, m.sCity), m.sPhone = COALESCE(sPhone, m.sPhone),
    m.sMailId = COALESCE(sMailId, m.sMailId), m.sFax = COALESCE(sFax, m.sFax), m.sContactPerson = COALESCE(sContactPerson, m.sContactPerson),
    m.sTRNNo = COALESCE(sTRNNo, m.sTRNNo) WHERE m.iId = iRId;
END$$
-- PostAsset sends the dates and the account/write-off numbers as text ('' or NULL = none).
CREATE OR REPLACE PROCEDURE xsp_InsUp_FixedAsset(iId INT, sName VARCHAR(200), sCode VARCHAR(100), sAltName VARCHAR(200), sBarcode VARCHAR(100),
  sRegNo VARCHAR(100), iAssetType INT, iCompany INT, iLocation INT, iSupplier INT, iWarehouse INT, iProject INT, iPurchaseDate VARCHAR(30),
  fPurchaseValue DOUBLE, fCumDeprValue DOUBLE, fInsuredValue DOUBLE, fScrapValue DOUBLE, fITDeprRate DOUBLE, fITAccr DOUBLE,
  sImagePath VARCHAR(500), bDepreciable BIT, iStatus INT, iCreatedBy INT, iType INT, iDepreciation INT, iUnitOfUsage INT, fLifePeriod DOUBLE,
  iDateOfCommencement VARCHAR(30), iWriteOfPeriodYr VARCHAR(20), iWriteOfPeriodMonth VARCHAR(20), iAssetAc VARCHAR(20), iAccumDeprAc VARCHAR(20),
  iDeprPLAc VARCHAR(20), iDisposalGain VARCHAR(20), iDisposalLoss VARCHAR(20), sModel VARCHAR(100), sMake VARCHAR(100), sDateYear VARCHAR(20),
  sSection VARCHAR(100), qty INT, iAssetSub INT, sInvNo VARCHAR(100), iCreatedOn INT, iEditedOn INT, iEditedBy INT, OUT iRId INT)
BEGIN
  CALL xsp_m_SaveMaster('m_FixedAsset', iId, sName, sCode, sAltName, iCreatedOn, iCreatedBy, iEditedOn, iEditedBy, iStatus, iRId);
  UPDATE m_FixedAsset a SET a.sBarcode = COALESCE(sBarcode, a.sBarcode), a.sRegNo = COALESCE(sRegNo, a.sRegNo),
    a.iAssetType = COALESCE(iAssetType, a.iAssetType), a.iAssetSubCategory = COALESCE(iAssetSub, a.iAssetSubCategory),
    a.iCompany = COALESCE(iCompany, a.iCompany), a.iLocation = COALESCE(iLocation, a.iLocation), a.iSupplier = COALESCE(iSupplier, a.iSupplier),
    a.iWarehouse = COALESCE(iWarehouse, a.iWarehouse), a.iProject = COALESCE(iProject, a.iProject),
    a.dPurchaseDate = IF(iPurchaseDate IS NULL, a.dPurchaseDate, CAST(NULLIF(iPurchaseDate, '') AS DATE)),
    a.fPurchaseValue = COALESCE(fPurchaseValue, a.fPurchaseValue), a.fCumDeprValue = COALESCE(fCumDeprValue, a.fCumDeprValue),
    a.fInsuredValue = COALESCE(fInsuredValue, a.fInsuredValue), a.fScrapValue = COALESCE(fScrapValue, a.fScrapValue),
    a.fITDeprRate = COALESCE(fITDeprRate, a.fITDeprRate), a.fITAccr = COALESCE(fITAccr, a.fITAccr),
    a.sImagePath = COALESCE(sImagePath, a.sImagePath), a.bDepreciable = COALESCE(bDepreciable, a.bDepreciable),
    a.iDepreciation = COALESCE(iDepreciation, a.iDepreciation), a.iUnitOfUsage = COALESCE(iUnitOfUsage, a.iUnitOfUsage),
    a.fLifePeriod = COALESCE(fLifePeriod, a.fLifePeriod),
    a.dDateOfCommencement = IF(iDateOfCommencement IS NULL, a.dDateOfCommencement, CAST(NULLIF(iDateOfCommencement, '') AS DATE)),
    a.iWriteOfPeriodYr = COALESCE(CAST(NULLIF(iWriteOfPeriodYr, '') AS INT), a.iWriteOfPeriodYr),
    a.iWriteOfPeriodMonth = COALESCE(CAST(NULLIF(iWriteOfPeriodMonth, '') AS INT), a.iWriteOfPeriodMonth),
    a.iAssetAc = COALESCE(CAST(NULLIF(iAssetAc, '') AS INT), a.iAssetAc),
    a.iAccumDeprAc = COALESCE(CAST(NULLIF(iAccumDeprAc, '') AS INT), a.iAccumDeprAc),
    a.iDeprPLAc = COALESCE(CAST(NULLIF(iDeprPLAc, '') AS INT), a.iDeprPLAc),
    a.iDisposalGain = COALESCE(CAST(NULLIF(iDisposalGain, '') AS INT), a.iDisposalGain),
    a.iDisposalLoss = COALESCE(CAST(NULLIF(iDisposalLoss, '') AS INT), a.iDisposalLoss),
    a.sModel = COALESCE(sModel, a.sModel), a.sMake = COALESCE(sMake, a.sMake), a.sDateYear = COALESCE(sDateYear, a.sDateYear),
    a.sSection = COALESCE(sSection, a.sSection), a.fQty = COALESCE(qty, a.fQty), a.sInvNo = COALESCE(sInvNo, a.sInvNo)
  WHERE a.iId = iRId;
END$$

-- Deletes: @iId is one id or a comma list. Refused (iRId = 0, nothing deleted) when any of them is in use;
-- otherwise iRId = the number of rows to delete. The DELETE runs last so the call's affected-rows count is its own.
CREATE OR REPLACE PROCEDURE xsp_Web_delete_FixedAsset(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM t_TransDetails d WHERE FIND_IN_SET(d.iFixedAsset, iId))
    OR EXISTS(SELECT 1 FROM t_DepreciationDetails d WHERE FIND_IN_SET(d.iFixedAsset, iId))
    OR EXISTS(SELECT 1 FROM t_DisposalDetails d WHERE FIND_IN_SET(d.iAsset, iId)), 0,
    (SELECT COUNT(*) FROM m_FixedAsset m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_FixedAsset m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_AssetCategory(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_FixedAsset a WHERE FIND_IN_SET(a.iAssetType, iId)), 0,
    (SELECT COUNT(*) FROM m_AssetCategory m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_AssetCategory m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Condition(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = (SELECT COUNT(*) FROM m_Condition m WHERE FIND_IN_SET(m.iId, iId));
  DELETE m FROM m_Condition m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_AllocationType(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM t_Disposal t WHERE FIND_IN_SET(t.iAllocation, iId)), 0,
    (SELECT COUNT(*) FROM m_AllocationType m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_AllocationType m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Room(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = (SELECT COUNT(*) FROM m_Room m WHERE FIND_IN_SET(m.iId, iId));
  DELETE m FROM m_Room m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Location(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_Building b WHERE FIND_IN_SET(b.iLocation, iId))
    OR EXISTS(SELECT 1 FROM m_FixedAsset a WHERE FIND_IN_SET(a.iLocation, iId))
    OR EXISTS(SELECT 1 FROM t_TransDetails d WHERE FIND_IN_SET(d.iTag5, iId)), 0,
    (SELECT COUNT(*) FROM m_Location m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Location m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Floor(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_Room r WHERE FIND_IN_SET(r.iFloor, iId)), 0,
    (SELECT COUNT(*) FROM m_Floor m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Floor m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Building(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_Room r WHERE FIND_IN_SET(r.iBuilding, iId)), 0,
    (SELECT COUNT(*) FROM m_Building m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Building m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Employee(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM t_TransDetails d WHERE FIND_IN_SET(d.iTag4, iId))
    OR EXISTS(SELECT 1 FROM t_DisposalDetails d WHERE FIND_IN_SET(d.iEmployee, iId)), 0,
    (SELECT COUNT(*) FROM m_Employee m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Employee m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Company(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_Warehouse w WHERE FIND_IN_SET(w.iCompany, iId))
    OR EXISTS(SELECT 1 FROM m_Project p WHERE FIND_IN_SET(p.iCompany, iId))
    OR EXISTS(SELECT 1 FROM m_FixedAsset a WHERE FIND_IN_SET(a.iCompany, iId))
    OR EXISTS(SELECT 1 FROM t_TransDetails d WHERE FIND_IN_SET(d.iTag1, iId)), 0,
    (SELECT COUNT(*) FROM m_Company m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Company m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Account(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM t_Trans t WHERE FIND_IN_SET(t.iAccount, iId))
    OR EXISTS(SELECT 1 FROM m_FixedAsset a WHERE FIND_IN_SET(a.iSupplier, iId) OR FIND_IN_SET(a.iAssetAc, iId)
      OR FIND_IN_SET(a.iAccumDeprAc, iId) OR FIND_IN_SET(a.iDeprPLAc, iId) OR FIND_IN_SET(a.iDisposalGain, iId)
      OR FIND_IN_SET(a.iDisposalLoss, iId)), 0,
    (SELECT COUNT(*) FROM m_Account m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Account m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Project(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_FixedAsset a WHERE FIND_IN_SET(a.iProject, iId))
    OR EXISTS(SELECT 1 FROM t_TransDetails d WHERE FIND_IN_SET(d.iTag2, iId)), 0,
    (SELECT COUNT(*) FROM m_Project m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Project m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Warehouse(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_FixedAsset a WHERE FIND_IN_SET(a.iWarehouse, iId))
    OR EXISTS(SELECT 1 FROM t_TransDetails d WHERE FIND_IN_SET(d.iTag3, iId) OR FIND_IN_SET(d.iTag7, iId)), 0,
    (SELECT COUNT(*) FROM m_Warehouse m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Warehouse m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_Department(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM t_TransDetails d WHERE FIND_IN_SET(d.iTag6, iId)), 0,
    (SELECT COUNT(*) FROM m_Department m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_Department m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$
CREATE OR REPLACE PROCEDURE xsp_Web_delete_AssetSubCategory(iId VARCHAR(4000), OUT iRId INT) BEGIN
  SET iId = REPLACE(iId, ' ', ''), iRId = IF(EXISTS(SELECT 1 FROM m_FixedAsset a WHERE FIND_IN_SET(a.iAssetSubCategory, iId)), 0,
    (SELECT COUNT(*) FROM m_AssetSubCategory m WHERE FIND_IN_SET(m.iId, iId)));
  DELETE m FROM m_AssetSubCategory m WHERE iRId > 0 AND FIND_IN_SET(m.iId, iId);
END$$

-- ---------- lookup lists (@Condition search text, @iType search mode as in xfn_Match) ----------
CREATE OR REPLACE PROCEDURE xsp_view_AssetAc(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Account m
  WHERE m.iAcType = 2 AND xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_view_AccumDeprAc(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Account m
  WHERE m.iAcType = 3 AND xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_view_DeprPLAc(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Account m
  WHERE m.iAcType = 4 AND xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransSupplier(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode, m.sTRNNo FROM m_Account m
  WHERE m.iAcType = 1 AND xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
-- Account types have no code: the id stands in for it.
CREATE OR REPLACE PROCEDURE xsp_GetAccountType(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName FROM m_AccountType m
  WHERE xfn_Match(m.sName, m.iId, `Condition`, iType) ORDER BY m.iId$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransLocation(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Location m
  WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransCompany(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Company m
  WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransAssetType(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode, m.bDepreciable
  FROM m_AssetCategory m WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransAssetSubCategory(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode
  FROM m_AssetSubCategory m WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransFloor(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Floor m
  WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransBuilding(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode, m.iLocation
  FROM m_Building m WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransRoom(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode, m.iBuilding, m.iFloor
  FROM m_Room m WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransDepartment(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Department m
  WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransEmployee(`Condition` VARCHAR(200), iType INT) SELECT m.iId, m.sName, m.sCode FROM m_Employee m
  WHERE xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetAllocationType() SELECT m.iId, m.sName, m.sCode FROM m_AllocationType m ORDER BY m.sName$$
-- iCompany 0 = every company.
CREATE OR REPLACE PROCEDURE xsp_t_GetTransProject(`Condition` VARCHAR(200), iType INT, iCompany INT) SELECT m.iId, m.sName, m.sCode, m.iCompany
  FROM m_Project m WHERE (COALESCE(iCompany, 0) = 0 OR m.iCompany = iCompany) AND xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
CREATE OR REPLACE PROCEDURE xsp_t_GetTransWarehouse(`Condition` VARCHAR(200), iType INT, iCompany INT) SELECT m.iId, m.sName, m.sCode, m.iCompany
  FROM m_Warehouse m WHERE (COALESCE(iCompany, 0) = 0 OR m.iCompany = iCompany) AND xfn_Match(m.sName, m.sCode, `Condition`, iType) ORDER BY m.sName$$
-- The company's fixed assets (iCompany 0 = every company). An issue (2) or transfer (5) lists one row per warehouse holding
-- stock, fQty = the quantity there; other documents list every asset once, at its own warehouse, fQty = its whole stock.
CREATE OR REPLACE PROCEDURE xsp_t_GetTransFixedAsset(`Condition` VARCHAR(200), iType INT, iDocType INT, iCompany INT)
BEGIN
  IF iDocType IN (2, 5) THEN
    SELECT a.iId, a.sName, a.sCode, a.iAssetType, a.bDepreciable, s.iWarehouse, w.sName AS sWarehouseName, s.fQty
    FROM m_FixedAsset a JOIN (SELECT v.iAsset, v.iWarehouse, SUM(v.fQty) AS fQty FROM v_Stock v GROUP BY v.iAsset, v.iWarehouse) s
      ON s.iAsset = a.iId LEFT JOIN m_Warehouse w ON w.iId = s.iWarehouse
    WHERE s.fQty > 0 AND (COALESCE(iCompany, 0) = 0 OR a.iCompany = iCompany) AND xfn_Match(a.sName, a.sCode, `Condition`, iType)
    ORDER BY a.sName, s.iWarehouse;
  ELSE
    SELECT a.iId, a.sName, a.sCode, a.iAssetType, a.bDepreciable, a.iWarehouse, w.sName AS sWarehouseName,
      COALESCE((SELECT SUM(v.fQty) FROM v_Stock v WHERE v.iAsset = a.iId), 0) AS fQty
    FROM m_FixedAsset a LEFT JOIN m_Warehouse w ON w.iId = a.iWarehouse
    WHERE (COALESCE(iCompany, 0) = 0 OR a.iCompany = iCompany) AND xfn_Match(a.sName, a.sCode, `Condition`, iType)
    ORDER BY a.sName;
  END IF;
END$$

DELIMITER ;

-- Account types the account lookups filter on.
INSERT IGNORE INTO m_AccountType (iId, sName) VALUES (1, 'Supplier'), (2, 'Fixed Asset'), (3, 'Accumulated Depreciation'),
  (4, 'Depreciation Expense'), (5, 'Disposal Gain / Loss');
