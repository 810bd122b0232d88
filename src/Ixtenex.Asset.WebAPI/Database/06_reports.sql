-- Reports, dashboard and the goods-receipt PDF (read only).
-- Report filters: 0 (or empty text) means "all". Suspended documents are left out.
-- Depreciable filter: 1 = depreciable assets only, any other non-zero value = non-depreciable only.
-- Search text (@Condition/@condition) matches the asset's (or project's) name or code.
-- Column prefixes follow ReportController, which removes, renames and strips columns by name.

DELIMITER $$

-- A report date sent as 'yyyy-MM-dd' text; empty or null gives the fallback, anything else that isn't a date is an error.
CREATE OR REPLACE FUNCTION r_Date(t VARCHAR(30), fallback DATE) RETURNS DATE DETERMINISTIC
BEGIN
  DECLARE d DATE DEFAULT IF(TRIM(t) REGEXP '^[0-9]{4}-[0-9]{1,2}-[0-9]{1,2}', CAST(TRIM(t) AS DATE), NULL);
  IF d IS NULL AND TRIM(t) <> '' THEN
    SIGNAL SQLSTATE '22007' SET MESSAGE_TEXT = 'Invalid date (yyyy-MM-dd expected)';
  END IF;
  RETURN IFNULL(d, fallback);
END$$

-- The document lines of the transaction reports into the temporary table r_TransLines.
CREATE OR REPLACE PROCEDURE r_FillTransLines(pDocType INT, pAsset INT, pCompany INT, pSupplier INT, pWarehouse INT, pProject INT,
  pCategory INT, pFrom VARCHAR(30), pTo VARCHAR(30), pLocation INT, pDepreciable INT, pDocNo INT, pEmployee INT, pSearch VARCHAR(200))
BEGIN
  DROP TEMPORARY TABLE IF EXISTS r_TransLines;
  CREATE TEMPORARY TABLE r_TransLines AS
  SELECT t.iTransId, t.iDocType, t.iDocNo, t.iDate, t.iAccount, t.iApproved, e.sNarration, d.iTransDtId, d.iFixedAsset,
    d.iTag1, d.iTag2, d.iTag3, d.iTag4, d.iTag5, d.iTag6, d.iTag7, IFNULL(v.fQty, 0) AS fQty, IFNULL(v.fRate, 0) AS fRate,
    IFNULL(x.fVat, 0) AS fVat, x.sPoNo, x.sRemarks, x.iReturnDate, a.sCode AS sAssetCode,
    COALESCE(NULLIF(x.sAssetName, ''), a.sName) AS sAssetName, COALESCE(NULLIF(a.iAssetType, 0), x.iAssetType, 0) AS iCategory
  FROM t_Trans t
  JOIN t_TransDetails d ON d.iTransId = t.iTransId
  LEFT JOIN te_Trans e ON e.iTransId = t.iTransId
  LEFT JOIN t_TransInv v ON v.iTransDtId = d.iTransDtId
  LEFT JOIN te_TransDetails x ON x.iTransDtId = d.iTransDtId
  LEFT JOIN m_FixedAsset a ON a.iId = d.iFixedAsset
  LEFT JOIN m_AssetCategory c ON c.iId = COALESCE(NULLIF(a.iAssetType, 0), x.iAssetType)
  WHERE t.iDocType = pDocType AND t.iSuspended = 0
    AND t.iDate BETWEEN r_Date(pFrom, '1000-01-01') AND r_Date(pTo, '9999-12-31')
    AND (IFNULL(pAsset, 0) = 0 OR d.iFixedAsset = pAsset)
    AND (IFNULL(pCompany, 0) = 0 OR d.iTag1 = pCompany)
    AND (IFNULL(pProject, 0) = 0 OR d.iTag2 = pProject)
    AND (IFNULL(pWarehouse, 0) = 0 OR d.iTag3 = pWarehouse)
    AND (IFNULL(pEmployee, 0) = 0 OR d.iTag4 = pEmployee)
    AND (IFNULL(pLocation, 0) = 0 OR d.iTag5 = pLocation)
    AND (IFNULL(pSupplier, 0) = 0 OR t.iAccount = pSupplier)
    AND (IFNULL(pDocNo, 0) = 0 OR t.iDocNo = pDocNo)
    AND (IFNULL(pCategory, 0) = 0 OR COALESCE(NULLIF(a.iAssetType, 0), x.iAssetType) = pCategory)
    AND (IFNULL(pDepreciable, 0) = 0 OR COALESCE(a.bDepreciable, c.bDepreciable, 0) = (pDepreciable = 1))
    AND (IFNULL(pSearch, '') = '' OR a.sName LIKE CONCAT('%', pSearch, '%') OR a.sCode LIKE CONCAT('%', pSearch, '%')
      OR x.sAssetName LIKE CONCAT('%', pSearch, '%'));
END$$

-- GetTransReport: the code removes the i-columns up to iAssetType and renames hsName/hcName/hpName.
CREATE OR REPLACE PROCEDURE xsp_R_GetTransReportReceipt(fId INT, iCompany INT, iSupplier INT, iWarehouse INT, iProject INT, DocType INT,
  iAssetType INT, fDate VARCHAR(30), tDate VARCHAR(30), iLocation INT, Depreciable INT, DocNo INT, iEmployee INT, `Condition` VARCHAR(200))
BEGIN
  CALL r_FillTransLines(1, fId, iCompany, iSupplier, iWarehouse, iProject, iAssetType, fDate, tDate, iLocation, Depreciable, DocNo, iEmployee, `Condition`);
  SELECT r.iTransId, r.iApproved, r.iDocType, r.iAccount AS iSupplier, r.iTag1 AS iCompany, r.iTag2 AS iProject, r.iFixedAsset,
    r.iTag3 AS iWarehouse, r.iCategory AS iAssetType, s.sName AS hsName, c.sName AS hcName, p.sName AS hpName,
    r.iDocNo, r.iDate, r.sAssetCode, r.sAssetName, g.sName AS sCategory, w.sName AS sWarehouse, l.sName AS sLocation,
    r.sPoNo, r.fQty, r.fRate, r.fVat, r.fQty * r.fRate + r.fVat AS fAmount, r.sRemarks, r.sNarration
  FROM r_TransLines r
  LEFT JOIN m_Account s ON s.iId = r.iAccount LEFT JOIN m_Company c ON c.iId = r.iTag1 LEFT JOIN m_Project p ON p.iId = r.iTag2
  LEFT JOIN m_AssetCategory g ON g.iId = r.iCategory LEFT JOIN m_Warehouse w ON w.iId = r.iTag3 LEFT JOIN m_Location l ON l.iId = r.iTag5
  ORDER BY r.iDate, r.iDocNo, r.iTransDtId;
  DROP TEMPORARY TABLE r_TransLines;
END$$

-- Issues (2) and returns (3).
CREATE OR REPLACE PROCEDURE xsp_R_GetTransReport(fId INT, iCompany INT, iSupplier INT, iWarehouse INT, iProject INT, DocType INT,
  iAssetType INT, fDate VARCHAR(30), tDate VARCHAR(30), iLocation INT, Depreciable INT, DocNo INT, iEmployee INT, `Condition` VARCHAR(200))
BEGIN
  CALL r_FillTransLines(DocType, fId, iCompany, iSupplier, iWarehouse, iProject, iAssetType, fDate, tDate, iLocation, Depreciable, DocNo, iEmployee, `Condition`);
  SELECT r.iTransId, r.iApproved, r.iDocType, r.iAccount AS iSupplier, r.iTag1 AS iCompany, r.iTag2 AS iProject, r.iFixedAsset,
    r.iTag3 AS iWarehouse, r.iCategory AS iAssetType, s.sName AS hsName, c.sName AS hcName, p.sName AS hpName,
    r.iDocNo, r.iDate, IF(r.iDocType = 3, 'Return', 'Issue') AS sDocument, r.sAssetCode, r.sAssetName, g.sName AS sCategory,
    w.sName AS sWarehouse, m.sName AS sEmployee, l.sName AS sLocation, n.sName AS sDepartment, r.fQty, r.iReturnDate,
    r.sRemarks, r.sNarration
  FROM r_TransLines r
  LEFT JOIN m_Account s ON s.iId = r.iAccount LEFT JOIN m_Company c ON c.iId = r.iTag1 LEFT JOIN m_Project p ON p.iId = r.iTag2
  LEFT JOIN m_AssetCategory g ON g.iId = r.iCategory LEFT JOIN m_Warehouse w ON w.iId = r.iTag3 LEFT JOIN m_Employee m ON m.iId = r.iTag4
  LEFT JOIN m_Location l ON l.iId = r.iTag5 LEFT JOIN m_Department n ON n.iId = r.iTag6
  ORDER BY r.iDate, r.iDocNo, r.iTransDtId;
  DROP TEMPORARY TABLE r_TransLines;
END$$

-- Openings (4): the code only renames hcName and hpName.
CREATE OR REPLACE PROCEDURE xsp_R_GetTransReportOpening(fId INT, iCompany INT, iSupplier INT, iWarehouse INT, iProject INT, DocType INT,
  iAssetType INT, fDate VARCHAR(30), tDate VARCHAR(30), iLocation INT, Depreciable INT, DocNo INT, iEmployee INT, `Condition` VARCHAR(200))
BEGIN
  CALL r_FillTransLines(4, fId, iCompany, iSupplier, iWarehouse, iProject, iAssetType, fDate, tDate, iLocation, Depreciable, DocNo, iEmployee, `Condition`);
  SELECT c.sName AS hcName, p.sName AS hpName, r.iDocNo, r.iDate, r.sAssetCode, r.sAssetName, g.sName AS sCategory,
    w.sName AS sWarehouse, m.sName AS sEmployee, l.sName AS sLocation, r.fQty, r.fRate, r.fQty * r.fRate AS fAmount,
    r.sRemarks, r.sNarration
  FROM r_TransLines r
  LEFT JOIN m_Company c ON c.iId = r.iTag1 LEFT JOIN m_Project p ON p.iId = r.iTag2 LEFT JOIN m_AssetCategory g ON g.iId = r.iCategory
  LEFT JOIN m_Warehouse w ON w.iId = r.iTag3 LEFT JOIN m_Employee m ON m.iId = r.iTag4 LEFT JOIN m_Location l ON l.iId = r.iTag5
  ORDER BY r.iDate, r.iDocNo, r.iTransDtId;
  DROP TEMPORARY TABLE r_TransLines;
END$$

-- Transfers (5): from iTag3 to iTag7.
CREATE OR REPLACE PROCEDURE xsp_R_GetTransReportTransfer(fId INT, iCompany INT, iSupplier INT, iWarehouse INT, iProject INT, DocType INT,
  iAssetType INT, fDate VARCHAR(30), tDate VARCHAR(30), iLocation INT, Depreciable INT, DocNo INT, iEmployee INT, `Condition` VARCHAR(200))
BEGIN
  CALL r_FillTransLines(5, fId, iCompany, iSupplier, iWarehouse, iProject, iAssetType, fDate, tDate, iLocation, Depreciable, DocNo, iEmployee, `Condition`);
  SELECT r.iTransId, r.iApproved, r.iDocType, r.iAccount AS iSupplier, r.iTag1 AS iCompany, r.iTag2 AS iProject, r.iFixedAsset,
    r.iTag3 AS iWarehouse, r.iCategory AS iAssetType, s.sName AS hsName, c.sName AS hcName, p.sName AS hpName,
    r.iDocNo, r.iDate, r.sAssetCode, r.sAssetName, g.sName AS sCategory, w.sName AS sFromWarehouse, t.sName AS sToWarehouse,
    m.sName AS sEmployee, l.sName AS sLocation, r.fQty, r.sRemarks, r.sNarration
  FROM r_TransLines r
  LEFT JOIN m_Account s ON s.iId = r.iAccount LEFT JOIN m_Company c ON c.iId = r.iTag1 LEFT JOIN m_Project p ON p.iId = r.iTag2
  LEFT JOIN m_AssetCategory g ON g.iId = r.iCategory LEFT JOIN m_Warehouse w ON w.iId = r.iTag3 LEFT JOIN m_Warehouse t ON t.iId = r.iTag7
  LEFT JOIN m_Employee m ON m.iId = r.iTag4 LEFT JOIN m_Location l ON l.iId = r.iTag5
  ORDER BY r.iDate, r.iDocNo, r.iTransDtId;
  DROP TEMPORARY TABLE r_TransLines;
END$$

-- GetMasterReport: the code strips s/i and removes Id (and iCompany, iLocation, iBuilding/iFloor where the report has them).
CREATE OR REPLACE PROCEDURE xsp_R_GetAccountReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName, y.sName AS sAccountType, m.iCreditDays, m.fCreditLimit AS CreditLimit, m.sAddress1,
  m.sAddress2, m.sCity, m.sPhone, m.sMailId, m.sFax, m.sContactPerson, m.sTRNNo
FROM m_Account m LEFT JOIN m_AccountType y ON y.iId = m.iAcType ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetAssetCategoryReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName, IF(m.bDepreciable, 'Yes', 'No') AS sDepreciable FROM m_AssetCategory m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetAssetSubCategoryReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_AssetSubCategory m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetAllocationTypeReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_AllocationType m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetCompanyReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_Company m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetConditionReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_Condition m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetDepartmentReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_Department m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetEmployeeReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_Employee m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetFloorReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_Floor m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetLocationReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName FROM m_Location m ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetProjectReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName, m.iCompany, c.sName AS sCompany, m.fLongitude AS Longitude, m.fLatitude AS Latitude
FROM m_Project m LEFT JOIN m_Company c ON c.iId = m.iCompany ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetWarehouseReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName, m.iCompany, c.sName AS sCompany
FROM m_Warehouse m LEFT JOIN m_Company c ON c.iId = m.iCompany ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetBuildingReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName, m.iLocation, l.sName AS sLocation
FROM m_Building m LEFT JOIN m_Location l ON l.iId = m.iLocation ORDER BY m.sName$$

CREATE OR REPLACE PROCEDURE xsp_R_GetRoomReport()
SELECT m.iId, m.sCode, m.sName, m.sAltName, m.iBuilding, b.sName AS sBuilding, m.iFloor, f.sName AS sFloor
FROM m_Room m LEFT JOIN m_Building b ON b.iId = m.iBuilding LEFT JOIN m_Floor f ON f.iId = m.iFloor ORDER BY m.sName$$

-- Reached by iMaster 5: nothing is removed, so only the names of the linked masters.
CREATE OR REPLACE PROCEDURE xsp_R_GetFixedAssetReport()
SELECT a.iId, a.sCode, a.sName, a.sAltName, a.sBarcode, a.sRegNo, g.sName AS sCategory, u.sName AS sSubCategory, c.sName AS sCompany,
  p.sName AS sProject, l.sName AS sLocation, w.sName AS sWarehouse, s.sName AS sSupplier, a.dPurchaseDate AS PurchaseDate,
  a.fPurchaseValue AS PurchaseValue, a.fQty AS Qty, IF(a.bDepreciable, 'Yes', 'No') AS sDepreciable
FROM m_FixedAsset a
LEFT JOIN m_AssetCategory g ON g.iId = a.iAssetType LEFT JOIN m_AssetSubCategory u ON u.iId = a.iAssetSubCategory
LEFT JOIN m_Company c ON c.iId = a.iCompany LEFT JOIN m_Project p ON p.iId = a.iProject LEFT JOIN m_Location l ON l.iId = a.iLocation
LEFT JOIN m_Warehouse w ON w.iId = a.iWarehouse LEFT JOIN m_Account s ON s.iId = a.iSupplier
ORDER BY a.sName$$

-- Assets as entered in the master; the dates bound the purchase date.
CREATE OR REPLACE PROCEDURE xsp_R_GetAssetMasterReport(aId INT, iCompany INT, iSupplier INT, iWarehouse INT, iProject INT,
  fDate VARCHAR(30), tDate VARCHAR(30), iLocation INT, Depreciable INT, `Condition` VARCHAR(200))
SELECT a.iId, a.sCode, a.sName, a.sAltName, a.sBarcode, a.sRegNo, g.sName AS sCategory, u.sName AS sSubCategory, c.sName AS sCompany,
  p.sName AS sProject, l.sName AS sLocation, w.sName AS sWarehouse, s.sName AS sSupplier, a.dPurchaseDate AS PurchaseDate,
  a.fPurchaseValue, a.fCumDeprValue, a.fInsuredValue, a.fScrapValue, a.fLifePeriod, a.fQty, a.bDepreciable, a.sInvNo, a.sModel, a.sMake
FROM m_FixedAsset a
LEFT JOIN m_AssetCategory g ON g.iId = a.iAssetType LEFT JOIN m_AssetSubCategory u ON u.iId = a.iAssetSubCategory
LEFT JOIN m_Company c ON c.iId = a.iCompany LEFT JOIN m_Project p ON p.iId = a.iProject LEFT JOIN m_Location l ON l.iId = a.iLocation
LEFT JOIN m_Warehouse w ON w.iId = a.iWarehouse LEFT JOIN m_Account s ON s.iId = a.iSupplier
WHERE (IFNULL(aId, 0) = 0 OR a.iAssetType = aId)
  AND (IFNULL(iCompany, 0) = 0 OR a.iCompany = iCompany)
  AND (IFNULL(iSupplier, 0) = 0 OR a.iSupplier = iSupplier)
  AND (IFNULL(iWarehouse, 0) = 0 OR a.iWarehouse = iWarehouse)
  AND (IFNULL(iProject, 0) = 0 OR a.iProject = iProject)
  AND (IFNULL(iLocation, 0) = 0 OR a.iLocation = iLocation)
  AND (IFNULL(Depreciable, 0) = 0 OR a.bDepreciable = (Depreciable = 1))
  AND (NULLIF(fDate, '') IS NULL OR a.dPurchaseDate >= r_Date(fDate, NULL))
  AND (NULLIF(tDate, '') IS NULL OR a.dPurchaseDate <= r_Date(tDate, NULL))
  AND (IFNULL(`Condition`, '') = '' OR a.sName LIKE CONCAT('%', `Condition`, '%') OR a.sCode LIKE CONCAT('%', `Condition`, '%'))
ORDER BY a.sName$$

-- Where each asset is now: its latest document line (a transfer puts it in iTag7), with its store quantity (v_Stock).
CREATE OR REPLACE PROCEDURE xsp_R_GetAssetRegisterReport_Result(fId INT, iCompany INT, iLocation INT, iEmployee INT, iWarehouse INT,
  iProject INT, iDepartment INT)
SELECT r.iTransId, a.sCode AS sAssetCode, a.sName AS sAssetName, g.sName AS sCategory,
  ELT(r.iDocType, 'Goods Receipt', 'Issue', 'Return', 'Opening', 'Transfer') AS sDocument, r.iDocNo, r.iDate,
  c.sName AS sCompany, p.sName AS sProject, w.sName AS sWarehouse, m.sName AS sEmployee, l.sName AS sLocation, n.sName AS sDepartment,
  r.fQty, IFNULL(k.fStock, 0) AS fStock, a.fPurchaseValue AS fValue
FROM (SELECT t.iTransId, t.iDocType, t.iDocNo, t.iDate, d.iFixedAsset, d.iTag1, d.iTag2, IF(t.iDocType = 5, d.iTag7, d.iTag3) AS iStore,
        d.iTag4, d.iTag5, d.iTag6, IFNULL(v.fQty, 0) AS fQty,
        ROW_NUMBER() OVER (PARTITION BY d.iFixedAsset ORDER BY t.iDate DESC, t.iTransId DESC, d.iTransDtId DESC) AS iRow
      FROM t_Trans t JOIN t_TransDetails d ON d.iTransId = t.iTransId LEFT JOIN t_TransInv v ON v.iTransDtId = d.iTransDtId
      WHERE t.iSuspended = 0 AND t.iDocType BETWEEN 1 AND 5 AND d.iFixedAsset <> 0) r
JOIN m_FixedAsset a ON a.iId = r.iFixedAsset
LEFT JOIN (SELECT s.iAsset, SUM(s.fQty) AS fStock FROM v_Stock s GROUP BY s.iAsset) k ON k.iAsset = r.iFixedAsset
LEFT JOIN m_AssetCategory g ON g.iId = a.iAssetType LEFT JOIN m_Company c ON c.iId = r.iTag1 LEFT JOIN m_Project p ON p.iId = r.iTag2
LEFT JOIN m_Warehouse w ON w.iId = r.iStore LEFT JOIN m_Employee m ON m.iId = r.iTag4 LEFT JOIN m_Location l ON l.iId = r.iTag5
LEFT JOIN m_Department n ON n.iId = r.iTag6
WHERE r.iRow = 1
  AND (IFNULL(fId, 0) = 0 OR r.iFixedAsset = fId)
  AND (IFNULL(iCompany, 0) = 0 OR r.iTag1 = iCompany)
  AND (IFNULL(iProject, 0) = 0 OR r.iTag2 = iProject)
  AND (IFNULL(iWarehouse, 0) = 0 OR r.iStore = iWarehouse)
  AND (IFNULL(iEmployee, 0) = 0 OR r.iTag4 = iEmployee)
  AND (IFNULL(iLocation, 0) = 0 OR r.iTag5 = iLocation)
  AND (IFNULL(iDepartment, 0) = 0 OR r.iTag6 = iDepartment)
ORDER BY a.sName$$

-- Per asset, by document date: Opening = accumulated depreciation entered with the asset + depreciation posted before @Fdate,
-- Depreciation = posted from @Fdate to @Tdate, closing = Opening + Depreciation, depreciationBalance = value left.
CREATE OR REPLACE PROCEDURE xsp_r_Depreciation(iAssetType INT, Fdate VARCHAR(30), Tdate VARCHAR(30), `condition` VARCHAR(200))
SELECT q.*, q.Opening + q.Depreciation AS closing, q.PurchaseValue - q.Opening - q.Depreciation AS depreciationBalance
FROM (SELECT a.sCode, a.sName, g.sName AS sCategory, a.dPurchaseDate AS PurchaseDate, a.fPurchaseValue AS PurchaseValue,
        a.fCumDeprValue + IFNULL(x.fBefore, 0) AS Opening, IFNULL(x.fIn, 0) AS Depreciation
      FROM m_FixedAsset a
      LEFT JOIN m_AssetCategory g ON g.iId = a.iAssetType
      LEFT JOIN (SELECT dd.iFixedAsset, SUM(IF(h.iDate < r_Date(Fdate, '1000-01-01'), dd.fAmt, 0)) AS fBefore,
                   SUM(IF(h.iDate BETWEEN r_Date(Fdate, '1000-01-01') AND r_Date(Tdate, '9999-12-31'), dd.fAmt, 0)) AS fIn
                 FROM t_Depreciation h JOIN t_DepreciationDetails dd ON dd.iTransId = h.iTransId
                 WHERE h.iSuspended = 0 GROUP BY dd.iFixedAsset) x ON x.iFixedAsset = a.iId
      WHERE (a.bDepreciable = 1 OR x.iFixedAsset IS NOT NULL)
        AND (a.dPurchaseDate IS NULL OR a.dPurchaseDate <= r_Date(Tdate, '9999-12-31'))
        AND (IFNULL(iAssetType, 0) = 0 OR a.iAssetType = iAssetType)
        AND (IFNULL(`condition`, '') = '' OR a.sName LIKE CONCAT('%', `condition`, '%') OR a.sCode LIKE CONCAT('%', `condition`, '%'))
     ) q
ORDER BY q.sName$$

-- Each depreciation posting line dated from @fdate to @tdate (iMenu 54).
CREATE OR REPLACE PROCEDURE xsp_R_DepreciationRegister(iCompany INT, iProject INT, iAssetCategory INT, iAsset INT,
  fdate VARCHAR(30), tdate VARCHAR(30), `condition` VARCHAR(200))
SELECT h.iDocNo, h.iDate AS docDate, a.sCode AS sAssetCode, a.sName AS sAssetName, g.sName AS sCategory, c.sName AS sCompany,
  p.sName AS sProject, dd.dFdate AS FromDate, dd.dTdate AS ToDate, dd.fAmt AS fAmount, h.sNarration
FROM t_Depreciation h
JOIN t_DepreciationDetails dd ON dd.iTransId = h.iTransId
JOIN m_FixedAsset a ON a.iId = dd.iFixedAsset
LEFT JOIN m_AssetCategory g ON g.iId = a.iAssetType LEFT JOIN m_Company c ON c.iId = dd.iTag1 LEFT JOIN m_Project p ON p.iId = dd.iTag2
WHERE h.iSuspended = 0 AND h.iDate BETWEEN r_Date(fdate, '1000-01-01') AND r_Date(tdate, '9999-12-31')
  AND (IFNULL(iCompany, 0) = 0 OR dd.iTag1 = iCompany)
  AND (IFNULL(iProject, 0) = 0 OR dd.iTag2 = iProject)
  AND (IFNULL(iAssetCategory, 0) = 0 OR a.iAssetType = iAssetCategory)
  AND (IFNULL(iAsset, 0) = 0 OR dd.iFixedAsset = iAsset)
  AND (IFNULL(`condition`, '') = '' OR a.sName LIKE CONCAT('%', `condition`, '%') OR a.sCode LIKE CONCAT('%', `condition`, '%'))
ORDER BY h.iDate, h.iDocNo, dd.iSINo$$

-- Depreciation dated from @fdate to @tdate per company and project (iMenu 53).
CREATE OR REPLACE PROCEDURE xsp_R_ProjectWiseDepreciation(iCompany INT, iProject INT, iAssetCategory INT, iAsset INT,
  fdate VARCHAR(30), tdate VARCHAR(30), `condition` VARCHAR(200))
SELECT c.sName AS sCompany, p.sName AS sProject, COUNT(DISTINCT dd.iFixedAsset) AS iAssets, SUM(dd.fAmt) AS fAmount
FROM t_Depreciation h
JOIN t_DepreciationDetails dd ON dd.iTransId = h.iTransId
JOIN m_FixedAsset a ON a.iId = dd.iFixedAsset
LEFT JOIN m_Company c ON c.iId = dd.iTag1 LEFT JOIN m_Project p ON p.iId = dd.iTag2
WHERE h.iSuspended = 0 AND h.iDate BETWEEN r_Date(fdate, '1000-01-01') AND r_Date(tdate, '9999-12-31')
  AND (IFNULL(iCompany, 0) = 0 OR dd.iTag1 = iCompany)
  AND (IFNULL(iProject, 0) = 0 OR dd.iTag2 = iProject)
  AND (IFNULL(iAssetCategory, 0) = 0 OR a.iAssetType = iAssetCategory)
  AND (IFNULL(iAsset, 0) = 0 OR dd.iFixedAsset = iAsset)
  AND (IFNULL(`condition`, '') = '' OR p.sName LIKE CONCAT('%', `condition`, '%') OR p.sCode LIKE CONCAT('%', `condition`, '%'))
GROUP BY dd.iTag1, dd.iTag2, c.sName, p.sName
ORDER BY c.sName, p.sName$$

-- Disposal lines; the code removes iTransId and iAsset and strips s/i. @iAssetType comes as text.
CREATE OR REPLACE PROCEDURE xsp_r_AssetDisposal(fId INT, iCompany INT, iProject INT, iAssetType VARCHAR(20), fdate VARCHAR(30),
  tdate VARCHAR(30), Depreciable INT, DocNo INT, iEmployee INT, iAllocation INT, `condition` VARCHAR(200))
SELECT h.iTransId, dd.iAsset, h.iDocNo, h.iDate, c.sName AS sCompany, p.sName AS sProject, o.sName AS sAllocation, m.sName AS sEmployee,
  a.sCode AS sAssetCode, a.sName AS sAssetName, g.sName AS sCategory, dd.fQty AS Qty, dd.fAssetValue AS AssetValue, dd.fAmt AS Amount,
  dd.sRemarks, h.sNarration
FROM t_Disposal h
JOIN t_DisposalDetails dd ON dd.iTransId = h.iTransId
JOIN m_FixedAsset a ON a.iId = dd.iAsset
LEFT JOIN m_AssetCategory g ON g.iId = a.iAssetType LEFT JOIN m_Company c ON c.iId = h.iCompany LEFT JOIN m_Project p ON p.iId = h.iProject
LEFT JOIN m_AllocationType o ON o.iId = h.iAllocation LEFT JOIN m_Employee m ON m.iId = dd.iEmployee
WHERE h.iSuspended = 0 AND h.iDate BETWEEN r_Date(fdate, '1000-01-01') AND r_Date(tdate, '9999-12-31')
  AND (IFNULL(fId, 0) = 0 OR dd.iAsset = fId)
  AND (IFNULL(iCompany, 0) = 0 OR h.iCompany = iCompany)
  AND (IFNULL(iProject, 0) = 0 OR h.iProject = iProject)
  AND (IFNULL(NULLIF(iAssetType, ''), '0') = '0' OR a.iAssetType = CAST(iAssetType AS SIGNED))
  AND (IFNULL(Depreciable, 0) = 0 OR a.bDepreciable = (Depreciable = 1))
  AND (IFNULL(DocNo, 0) = 0 OR h.iDocNo = DocNo)
  AND (IFNULL(iEmployee, 0) = 0 OR dd.iEmployee = iEmployee)
  AND (IFNULL(iAllocation, 0) = 0 OR h.iAllocation = iAllocation)
  AND (IFNULL(`condition`, '') = '' OR a.sName LIKE CONCAT('%', `condition`, '%') OR a.sCode LIKE CONCAT('%', `condition`, '%'))
ORDER BY h.iDate, h.iDocNo, dd.iId$$

-- Dashboard: six one-row counts; "new" = dated in the current month (assets by purchase date).
CREATE OR REPLACE PROCEDURE xsp_d_getTotalCount()
BEGIN
  DECLARE m1 DATE DEFAULT DATE_FORMAT(CURDATE(), '%Y-%m-01');
  DECLARE m2 DATE DEFAULT m1 + INTERVAL 1 MONTH;
  SELECT COUNT(*) AS Count FROM m_FixedAsset a WHERE a.dPurchaseDate >= m1 AND a.dPurchaseDate < m2;
  SELECT COUNT(*) AS Count FROM m_FixedAsset;
  SELECT COUNT(*) AS Count FROM t_Trans t WHERE t.iDocType = 1 AND t.iSuspended = 0 AND t.iDate >= m1 AND t.iDate < m2;
  SELECT COUNT(*) AS Count FROM t_Trans t WHERE t.iDocType = 2 AND t.iSuspended = 0 AND t.iDate >= m1 AND t.iDate < m2;
  SELECT COUNT(*) AS Count FROM t_Trans t WHERE t.iDocType = 3 AND t.iSuspended = 0 AND t.iDate >= m1 AND t.iDate < m2;
  SELECT COUNT(*) AS Count FROM t_Trans t WHERE t.iDocType = 5 AND t.iSuspended = 0 AND t.iDate >= m1 AND t.iDate < m2;
END$$

-- Purchase value of the assets by category and by company.
CREATE OR REPLACE PROCEDURE xsp_d_getAssetCategoryValue()
SELECT g.sName AS Category, COUNT(*) AS Assets, SUM(a.fPurchaseValue) AS Value
FROM m_FixedAsset a JOIN m_AssetCategory g ON g.iId = a.iAssetType GROUP BY g.iId, g.sName ORDER BY g.sName$$

CREATE OR REPLACE PROCEDURE xsp_d_getCompanyValue()
SELECT c.sName AS Company, COUNT(*) AS Assets, SUM(a.fPurchaseValue) AS Value
FROM m_FixedAsset a JOIN m_Company c ON c.iId = a.iCompany GROUP BY c.iId, c.sName ORDER BY c.sName$$

-- Goods-receipt PDF: header (company and project of its first line) and lines.
CREATE OR REPLACE PROCEDURE xsp_Rp_GettransReceiptHeader(tId INT)
SELECT t.iDocNo, t.iDate, c.sName AS hcName, p.sName AS hpName, s.sName AS hsName, e.sNarration
FROM t_Trans t
LEFT JOIN te_Trans e ON e.iTransId = t.iTransId
LEFT JOIN m_Account s ON s.iId = t.iAccount
LEFT JOIN t_TransDetails d ON d.iTransDtId = (SELECT MIN(f.iTransDtId) FROM t_TransDetails f WHERE f.iTransId = t.iTransId)
LEFT JOIN m_Company c ON c.iId = d.iTag1 LEFT JOIN m_Project p ON p.iId = d.iTag2
WHERE t.iTransId = tId AND t.iDocType = 1$$

CREATE OR REPLACE PROCEDURE xsp_Rp_GettransReceiptBody(tId INT)
SELECT COALESCE(NULLIF(x.sAssetName, ''), a.sName, '') AS sAssetName, IFNULL(v.fQty, 0) AS fQty, IFNULL(v.fRate, 0) AS fRate,
  IFNULL(x.fVat, 0) AS fVat, IFNULL(x.sPoNo, '') AS sPoNo
FROM t_TransDetails d
LEFT JOIN t_TransInv v ON v.iTransDtId = d.iTransDtId
LEFT JOIN te_TransDetails x ON x.iTransDtId = d.iTransDtId
LEFT JOIN m_FixedAsset a ON a.iId = d.iFixedAsset
WHERE d.iTransId = tId
ORDER BY d.iTransDtId$$

DELIMITER ;
