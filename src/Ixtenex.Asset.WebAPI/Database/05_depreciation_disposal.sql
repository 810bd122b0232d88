-- Depreciation (document type 6) and disposal (document type 7).
-- A posting's doc number is the next free one of its own table; suspended documents keep theirs and stay visible
-- in the summaries and the navigation, but their amounts/quantities no longer count.

DELIMITER $$

-- The depreciation a month still owes, into tmp_DeprRows: one row per depreciable asset of the category purchased by
-- the month's end and not yet depreciated for that month (postings other than pTransId, suspended ones left out).
-- value = (purchase - scrap) / (life in years * 12), capped at what is left to depreciate.
CREATE OR REPLACE PROCEDURE xsp_t_DepreciationRows(pAssetType INT, pMonth INT, pYear INT, pTransId INT)
BEGIN
  DECLARE dF DATE DEFAULT MAKEDATE(pYear, 1) + INTERVAL (pMonth - 1) MONTH;
  DROP TEMPORARY TABLE IF EXISTS tmp_DeprRows;
  CREATE TEMPORARY TABLE tmp_DeprRows AS
  SELECT a.iId AS iAsset, a.sName, a.sCode, a.iCompany, a.iProject,
    ROUND(LEAST((a.fPurchaseValue - a.fScrapValue) / (a.fLifePeriod * 12),
      a.fPurchaseValue - a.fScrapValue - a.fCumDeprValue - COALESCE(p.fPosted, 0)), 2) AS `value`,
    dF AS dFdate, LAST_DAY(dF) AS dTdate
  FROM m_FixedAsset a
  LEFT JOIN (SELECT dd.iFixedAsset, SUM(dd.fAmt) AS fPosted, MAX(dd.dFdate = dF) AS bThisMonth
    FROM t_DepreciationDetails dd JOIN t_Depreciation d ON d.iTransId = dd.iTransId
    WHERE d.iSuspended = 0 AND d.iTransId <> COALESCE(pTransId, 0) GROUP BY dd.iFixedAsset) p ON p.iFixedAsset = a.iId
  WHERE pMonth BETWEEN 1 AND 12 AND a.bDepreciable = 1 AND a.iAssetType = pAssetType AND a.fLifePeriod > 0
    AND a.dPurchaseDate <= LAST_DAY(dF) AND COALESCE(p.bThisMonth, 0) = 0
    -- an asset disposed of before the month, with nothing of it left in stock, no longer depreciates
    AND NOT (EXISTS (SELECT 1 FROM t_DisposalDetails dd JOIN t_Disposal x ON x.iTransId = dd.iTransId
                     WHERE dd.iAsset = a.iId AND x.iSuspended = 0 AND x.iDate < dF)
             AND COALESCE((SELECT SUM(s.fQty) FROM v_Stock s WHERE s.iAsset = a.iId), 0) <= 0)
  HAVING `value` > 0
  ORDER BY a.iId;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Depreciation(iAssetType INT, iMonth INT, iYear INT)
BEGIN
  CALL xsp_t_DepreciationRows(iAssetType, iMonth, iYear, 0);
  SELECT iAsset, sName, sCode, iCompany, iProject, `value`, dFdate, dTdate FROM tmp_DeprRows ORDER BY iAsset;
  DROP TEMPORARY TABLE tmp_DeprRows;
END$$

-- The lines of posting pTransId: the rows sent that the month still owes (their amounts and order), then whatever
-- else it owes (on an update: this posting's own assets, which the load leaves out as already posted).
-- Expects tmp_DeprRows from xsp_t_DepreciationRows(..., pTransId).
CREATE OR REPLACE PROCEDURE xsp_t_DepreciationSaveLines(pTransId INT)
BEGIN
  DELETE FROM t_DepreciationDetails WHERE t_DepreciationDetails.iTransId = pTransId;
  INSERT INTO t_DepreciationDetails (iTransId, iFixedAsset, iTag1, iTag2, iSINo, fAmt, dFdate, dTdate)
  SELECT pTransId, r.iAsset, r.iCompany, r.iProject, ROW_NUMBER() OVER (ORDER BY t.iSINo),
    ROUND(LEAST(t.fAmt, r.`value`), 2), r.dFdate, r.dTdate
  FROM t_t_TransDetails_Depreciation_Type t JOIN tmp_DeprRows r ON r.iAsset = t.iFixedAsset
  WHERE t.fAmt > 0;
  INSERT INTO t_DepreciationDetails (iTransId, iFixedAsset, iTag1, iTag2, iSINo, fAmt, dFdate, dTdate)
  SELECT pTransId, r.iAsset, r.iCompany, r.iProject,
    (SELECT COUNT(*) FROM t_DepreciationDetails x WHERE x.iTransId = pTransId) + ROW_NUMBER() OVER (ORDER BY r.iAsset),
    r.`value`, r.dFdate, r.dTdate
  FROM tmp_DeprRows r
  WHERE NOT EXISTS (SELECT 1 FROM t_DepreciationDetails x WHERE x.iTransId = pTransId AND x.iFixedAsset = r.iAsset);
  DROP TEMPORARY TABLE tmp_DeprRows;
END$$

-- Refused (no row) when the month owes nothing for the category.
CREATE OR REPLACE PROCEDURE xsp_t_AddDepreciation(iMonth INT, iYear INT, iCreatedBy INT, iDate VARCHAR(30), iAssetType INT,
  sNarration VARCHAR(1000))
BEGIN
  DECLARE vId INT;
  CALL xsp_t_DepreciationRows(iAssetType, iMonth, iYear, 0);
  IF EXISTS (SELECT 1 FROM tmp_DeprRows) THEN
    INSERT INTO t_Depreciation (iDocNo, iDate, iMonth, iYear, iAssetType, sNarration, iCreatedBy)
    SELECT COALESCE(MAX(d.iDocNo), 0) + 1, COALESCE(CAST(NULLIF(iDate, '') AS DATE), CURDATE()), iMonth, iYear, iAssetType,
      sNarration, iCreatedBy
    FROM t_Depreciation d;
    SET vId = LAST_INSERT_ID();
    CALL xsp_t_DepreciationSaveLines(vId);
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmp_DeprRows;
  SELECT vId AS iTransId FROM DUAL WHERE vId IS NOT NULL;
END$$

-- Replaces the header and the lines; refused (no row) for a missing or suspended posting, or one left with no line.
CREATE OR REPLACE PROCEDURE xsp_t_UpdateDepreciation(iTransId INT, iMonth INT, iYear INT, iModifiedBy INT, iDate VARCHAR(30),
  iAssetType INT, sNarration VARCHAR(1000))
BEGIN
  DECLARE vId INT;
  SET vId = (SELECT d.iTransId FROM t_Depreciation d WHERE d.iTransId = iTransId AND d.iSuspended = 0);
  CALL xsp_t_DepreciationRows(iAssetType, iMonth, iYear, vId);
  IF vId IS NOT NULL AND EXISTS (SELECT 1 FROM tmp_DeprRows) THEN
    UPDATE t_Depreciation d SET d.iMonth = iMonth, d.iYear = iYear, d.iAssetType = iAssetType, d.sNarration = sNarration,
      d.iModifiedBy = iModifiedBy, d.iDate = COALESCE(CAST(NULLIF(iDate, '') AS DATE), d.iDate)
    WHERE d.iTransId = vId;
    CALL xsp_t_DepreciationSaveLines(vId);
  ELSE
    SET vId = NULL;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmp_DeprRows;
  SELECT vId AS iTransId FROM DUAL WHERE vId IS NOT NULL;
END$$

-- Insert (@iTransId 0) or update (the lines replaced). Refused (no row) when there is no line, a quantity is not
-- positive, an asset would be disposed beyond its stock (this disposal's own lines set aside), or the disposal to
-- update is missing or suspended.
CREATE OR REPLACE PROCEDURE xsp_t_InUpDisposalAsset(iTransId INT, iDate VARCHAR(30), iCompany INT, iProject INT,
  iAllocation INT, sNarration VARCHAR(1000), iUser INT)
BEGIN
  DECLARE vId INT DEFAULT NULLIF(iTransId, 0);
  DECLARE vOk INT DEFAULT 0;
  IF vId IS NULL OR EXISTS (SELECT 1 FROM t_Disposal p WHERE p.iTransId = vId AND p.iSuspended = 0) THEN
    SELECT COUNT(*) > 0 AND COALESCE(SUM(q.fMin <= 0 OR q.fQty > COALESCE(s.fStock, 0) + 1e-6), 0) = 0 INTO vOk
    FROM (SELECT t.iAsset, SUM(t.fQty) AS fQty, MIN(t.fQty) AS fMin FROM t_t_TransDispos_DetailsType t GROUP BY t.iAsset) q
    LEFT JOIN (SELECT v.iAsset, SUM(v.fQty) AS fStock FROM v_Stock v WHERE NOT (v.iDocType = 7 AND v.iTransId <=> vId)
      GROUP BY v.iAsset) s ON s.iAsset = q.iAsset;
  END IF;
  IF vOk THEN
    IF vId IS NULL THEN
      INSERT INTO t_Disposal (iDocNo, iDate, iCompany, iProject, iAllocation, sNarration, iUser)
      SELECT COALESCE(MAX(p.iDocNo), 0) + 1, COALESCE(CAST(NULLIF(iDate, '') AS DATE), CURDATE()), COALESCE(iCompany, 0),
        COALESCE(iProject, 0), COALESCE(iAllocation, 0), sNarration, iUser
      FROM t_Disposal p;
      SET vId = LAST_INSERT_ID();
    ELSE
      UPDATE t_Disposal p SET p.iDate = COALESCE(CAST(NULLIF(iDate, '') AS DATE), p.iDate), p.iCompany = COALESCE(iCompany, 0),
        p.iProject = COALESCE(iProject, 0), p.iAllocation = COALESCE(iAllocation, 0), p.sNarration = sNarration, p.iUser = iUser
      WHERE p.iTransId = vId;
      DELETE FROM t_DisposalDetails WHERE t_DisposalDetails.iTransId = vId;
    END IF;
    INSERT INTO t_DisposalDetails (iTransId, iEmployee, iAsset, fQty, fAssetValue, fAmt, sRemarks)
    SELECT vId, COALESCE(t.iEmployee, 0), t.iAsset, t.fQty, ROUND(COALESCE(t.fAssetValue, 0), 2), ROUND(COALESCE(t.fAmt, 0), 2),
      t.sRemarks
    FROM t_t_TransDispos_DetailsType t;
  END IF;
  SELECT vId AS iTransId FROM DUAL WHERE vOk;
END$$

-- Stock of each asset (all warehouses) and its depreciation so far (opening + non-suspended postings).
CREATE OR REPLACE VIEW v_AssetBalance AS
SELECT a.iId AS iAsset, COALESCE(s.fStock, 0) AS fStock, a.fPurchaseValue,
  a.fCumDeprValue + COALESCE(p.fPosted, 0) AS fDepreciation
FROM m_FixedAsset a
LEFT JOIN (SELECT v.iAsset, SUM(v.fQty) AS fStock FROM v_Stock v GROUP BY v.iAsset) s ON s.iAsset = a.iId
LEFT JOIN (SELECT dd.iFixedAsset, SUM(dd.fAmt) AS fPosted FROM t_DepreciationDetails dd
  JOIN t_Depreciation d ON d.iTransId = dd.iTransId WHERE d.iSuspended = 0 GROUP BY dd.iFixedAsset) p ON p.iFixedAsset = a.iId$$

-- The company's assets (all with @iCompany 0) with stock left, searched as every lookup (xfn_Match: @iType 1 name, 2 code).
CREATE OR REPLACE PROCEDURE xsp_t_GetDisposalFixedAsset(`Condition` VARCHAR(200), iType INT, iCompany INT)
BEGIN
  SELECT a.iId, a.sName, a.sCode, a.sBarcode, a.iCompany, a.iProject, a.iWarehouse, b.fStock AS fQty, b.fPurchaseValue,
    b.fDepreciation, ROUND(b.fPurchaseValue - b.fDepreciation, 2) AS fAssetValue
  FROM m_FixedAsset a JOIN v_AssetBalance b ON b.iAsset = a.iId
  WHERE b.fStock > 0 AND (COALESCE(iCompany, 0) = 0 OR a.iCompany = iCompany)
    AND xfn_Match(a.sName, a.sCode, `Condition`, iType)
  ORDER BY a.sName;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_disposalchkgetAssetDepreciation(iAsset INT)
BEGIN
  SELECT b.iAsset, b.fStock AS fQty FROM v_AssetBalance b WHERE b.iAsset = iAsset AND b.fStock > 0;
END$$

CREATE OR REPLACE PROCEDURE xsp_getAssetDisposalValue(iAsset INT)
BEGIN
  SELECT b.iAsset, b.fPurchaseValue, ROUND(b.fDepreciation, 2) AS fDepreciation,
    ROUND(b.fPurchaseValue - b.fDepreciation, 2) AS fAssetValue, b.fStock AS fQty
  FROM v_AssetBalance b WHERE b.iAsset = iAsset;
END$$

-- Navigation. Summary columns all carry a one-letter prefix (the caller drops it).
CREATE OR REPLACE PROCEDURE xsp_t_Get_Depreciation_Summary()
BEGIN
  SELECT d.iTransId, d.iDocNo, d.iDate AS dDate, d.iMonth, d.iYear, c.sName AS sCategory, d.sNarration,
    ROUND(COALESCE(SUM(dd.fAmt), 0), 2) AS fAmount, d.iSuspended
  FROM t_Depreciation d LEFT JOIN m_AssetCategory c ON c.iId = d.iAssetType
  LEFT JOIN t_DepreciationDetails dd ON dd.iTransId = d.iTransId
  GROUP BY d.iTransId ORDER BY d.iDocNo DESC;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_DisposalSummary()
BEGIN
  SELECT p.iTransId, p.iDocNo, p.iDate AS dDate, c.sName AS sCompany, pr.sName AS sProject, al.sName AS sAllocation,
    p.sNarration, ROUND(COALESCE(SUM(dd.fAmt), 0), 2) AS fAmount, p.iSuspended
  FROM t_Disposal p LEFT JOIN m_Company c ON c.iId = p.iCompany LEFT JOIN m_Project pr ON pr.iId = p.iProject
  LEFT JOIN m_AllocationType al ON al.iId = p.iAllocation LEFT JOIN t_DisposalDetails dd ON dd.iTransId = p.iTransId
  GROUP BY p.iTransId ORDER BY p.iDocNo DESC;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_WebGet_Depreciation_Header(tid INT)
BEGIN
  SELECT d.iTransId, d.iDocNo, d.iDate, d.iMonth, d.iYear, d.iAssetType, c.sName AS sAssetType, d.sNarration, d.iSuspended
  FROM t_Depreciation d LEFT JOIN m_AssetCategory c ON c.iId = d.iAssetType WHERE d.iTransId = tid;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_Depreciation_Body(tid INT)
BEGIN
  SELECT dd.iSINo, dd.iFixedAsset, a.sName AS sAssetName, a.sCode AS sAssetCode, dd.iTag1 AS iCompany, c.sName AS sCompany,
    dd.iTag2 AS iProject, p.sName AS sProject, dd.fAmt, dd.dFdate, dd.dTdate
  FROM t_DepreciationDetails dd LEFT JOIN m_FixedAsset a ON a.iId = dd.iFixedAsset
  LEFT JOIN m_Company c ON c.iId = dd.iTag1 LEFT JOIN m_Project p ON p.iId = dd.iTag2
  WHERE dd.iTransId = tid ORDER BY dd.iSINo;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_GetTransDisposal(iTransId INT)
BEGIN
  SELECT p.iTransId, p.iDocNo, p.iDate, p.iCompany, c.sName AS sCompany, p.iProject, pr.sName AS sProject, p.iAllocation,
    al.sName AS sAllocation, p.sNarration, p.iUser, p.iSuspended
  FROM t_Disposal p LEFT JOIN m_Company c ON c.iId = p.iCompany LEFT JOIN m_Project pr ON pr.iId = p.iProject
  LEFT JOIN m_AllocationType al ON al.iId = p.iAllocation
  WHERE p.iTransId = iTransId;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_GetTransDisposalBody(iTransId INT)
BEGIN
  SELECT dd.iEmployee, e.sName AS sEmployee, dd.iAsset AS iFixedAsset, a.sName AS sAssetName, a.sCode AS sAssetCode, dd.fQty,
    dd.fAssetValue, dd.fAmt, dd.sRemarks
  FROM t_DisposalDetails dd LEFT JOIN m_FixedAsset a ON a.iId = dd.iAsset LEFT JOIN m_Employee e ON e.iId = dd.iEmployee
  WHERE dd.iTransId = iTransId ORDER BY dd.iId;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_Top_DepreciationsDocNo()
BEGIN
  SELECT COALESCE(MAX(d.iDocNo), 0) + 1 AS iDocNo FROM t_Depreciation d;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_Top_Disposal_DocNo()
BEGIN
  SELECT COALESCE(MAX(p.iDocNo), 0) + 1 AS iDocNo FROM t_Disposal p;
END$$

-- Previous / next doc number (@tId holds a doc number); no row at either end.
CREATE OR REPLACE PROCEDURE xsp_t_Get_Prev_DoNo_Depreciation(tId INT)
BEGIN
  SELECT d.iDocNo FROM t_Depreciation d WHERE d.iDocNo < tId ORDER BY d.iDocNo DESC LIMIT 1;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_Next_DoNo_Depreciation(tId INT)
BEGIN
  SELECT d.iDocNo FROM t_Depreciation d WHERE d.iDocNo > tId ORDER BY d.iDocNo LIMIT 1;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_WebGet_Prev_Disposal(tId INT)
BEGIN
  SELECT p.iDocNo FROM t_Disposal p WHERE p.iDocNo < tId ORDER BY p.iDocNo DESC LIMIT 1;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_WebGet_Next_Disposal(tId INT)
BEGIN
  SELECT p.iDocNo FROM t_Disposal p WHERE p.iDocNo > tId ORDER BY p.iDocNo LIMIT 1;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_get_Depreciation_TransId(dno INT)
BEGIN
  SELECT d.iTransId FROM t_Depreciation d WHERE d.iDocNo = dno;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_getDisposalTransId(iDocNo INT)
BEGIN
  SELECT p.iTransId FROM t_Disposal p WHERE p.iDocNo = iDocNo;
END$$

DELIMITER ;
