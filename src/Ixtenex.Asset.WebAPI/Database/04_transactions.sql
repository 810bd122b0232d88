-- Transactions: goods receipt (1), issue (2), return (3), opening (4), transfer (5): saving, checks, navigation,
-- and deleting / suspending documents of every type (1-5 here, 6 depreciation, 7 disposal).
-- The table-valued parameters arrive as temporary tables named after them (t_t_Trans_Type, ...), one row per
-- body item in the same order; they are paired by position: each is copied in scan (= insertion) order into a temporary
-- table with an AUTO_INCREMENT rn (ROW_NUMBER() OVER () doesn't keep that order).

-- Lines of documents 1-5 with the names of what they point at.
CREATE OR REPLACE VIEW v_t_TransLines AS
SELECT d.iTransDtId, d.iTransId, d.iFixedAsset, a.sName AS sFixedAsset, a.sCode AS sFixedAssetCode,
  d.iTag1, c.sName AS sCompany, d.iTag2, p.sName AS sProject, d.iTag3, w.sName AS sWarehouse, d.iTag4, e.sName AS sEmployee,
  d.iTag5, l.sName AS sLocation, d.iTag6, dp.sName AS sDepartment, d.iTag7, w2.sName AS sToWarehouse, d.iTag8, d.iTag9, d.iTag10,
  d.iApproved, IFNULL(i.fQty, 0) AS fQty, IFNULL(i.fRate, 0) AS fRate, IFNULL(x.iAssetType, 0) AS iAssetType, ac.sName AS sAssetType,
  x.sRemarks, x.sPoNo, x.sAssetName, x.sTaxCode, IFNULL(x.fVat, 0) AS fVat, IFNULL(x.iLinkId, 0) AS iLinkId, x.iReturnDate
FROM t_TransDetails d
LEFT JOIN t_TransInv i ON i.iTransDtId = d.iTransDtId
LEFT JOIN te_TransDetails x ON x.iTransDtId = d.iTransDtId
LEFT JOIN m_FixedAsset a ON a.iId = d.iFixedAsset
LEFT JOIN m_Company c ON c.iId = d.iTag1
LEFT JOIN m_Project p ON p.iId = d.iTag2
LEFT JOIN m_Warehouse w ON w.iId = d.iTag3
LEFT JOIN m_Employee e ON e.iId = d.iTag4
LEFT JOIN m_Location l ON l.iId = d.iTag5
LEFT JOIN m_Department dp ON dp.iId = d.iTag6
LEFT JOIN m_Warehouse w2 ON w2.iId = d.iTag7
LEFT JOIN m_AssetCategory ac ON ac.iId = x.iAssetType;

DELIMITER $$

-- Saves the document sent in the TVPs t_t_Trans_Type, t_te_Trans_Type, t_t_TransDetails_Type, t_t_TransInv_Type and
-- tmp_t_te (the caller's t_te_TransDetails_Type brought to one shape, numbered rn).
-- p_edit = 0 inserts; 1 replaces the document t_t_Trans_Type.iTransId (lines sent with one of its iTransDtId keep it).
-- Returns one result set: iTransId, with no row when the document to update doesn't exist.
CREATE OR REPLACE PROCEDURE xsp_t_SaveTrans(IN p_edit INT)
BEGIN
  DECLARE v_id, v_no, v_type, v_acc, v_appr, v_user, v_n, v_cnt, v_dt INT DEFAULT 0;
  DECLARE v_date VARCHAR(30);
  SELECT IFNULL(h.iTransId, 0), IFNULL(h.iDocNo, 0), IFNULL(h.iDocType, 0), h.iDate, IFNULL(h.iAccount, 0), IFNULL(h.iApproved, 0),
    IFNULL(h.iCreatedBy, 0)
    INTO v_id, v_no, v_type, v_date, v_acc, v_appr, v_user FROM t_t_Trans_Type h LIMIT 1;
  IF p_edit = 0 THEN
    SET v_id = 0;
  ELSEIF NOT EXISTS (SELECT 1 FROM t_Trans t WHERE t.iTransId = v_id AND t.iDocType = v_type) THEN
    SET v_id = -1;
  END IF;
  IF v_id >= 0 AND v_type BETWEEN 1 AND 5 THEN
    IF v_no = 0 AND v_id = 0 THEN
      SELECT IFNULL(MAX(t.iDocNo), 0) + 1 INTO v_no FROM t_Trans t WHERE t.iDocType = v_type;
    END IF;
    IF v_id = 0 THEN
      INSERT INTO t_Trans (iDocNo, iDocType, iDate, iAccount, iApproved, iSuspended, iCreatedOn, iCreatedBy, iModifiedOn, iModifiedBy)
      VALUES (v_no, v_type, STR_TO_DATE(LEFT(NULLIF(v_date, ''), 10), '%Y-%m-%d'), v_acc, v_appr, 0, 0, v_user, 0, v_user);
      SET v_id = LAST_INSERT_ID();
    ELSE
      UPDATE t_Trans t SET t.iDocNo = IF(v_no = 0, t.iDocNo, v_no), t.iDate = STR_TO_DATE(LEFT(NULLIF(v_date, ''), 10), '%Y-%m-%d'),
        t.iAccount = v_acc, t.iApproved = v_appr, t.iModifiedBy = v_user
      WHERE t.iTransId = v_id;
    END IF;
    REPLACE INTO te_Trans (iTransId, sNarration) SELECT v_id, (SELECT n.sNarration FROM t_te_Trans_Type n LIMIT 1);

    DROP TEMPORARY TABLE IF EXISTS tmp_t_d, tmp_t_i, tmp_t_line;
    CREATE TEMPORARY TABLE tmp_t_d (rn INT AUTO_INCREMENT PRIMARY KEY) SELECT d.* FROM t_t_TransDetails_Type d;
    CREATE TEMPORARY TABLE tmp_t_i (rn INT AUTO_INCREMENT PRIMARY KEY) SELECT i.fQty, i.fRate FROM t_t_TransInv_Type i;
    -- iKeep: the line id when it is one of this document's lines, else 0 (a new line)
    CREATE TEMPORARY TABLE tmp_t_line AS
    SELECT d.rn, IFNULL(o.iTransDtId, 0) AS iKeep, 0 AS iDt, IFNULL(d.iFixedAsset, 0) AS iFixedAsset,
      IFNULL(d.iTag1, 0) AS iTag1, IFNULL(d.iTag2, 0) AS iTag2, IFNULL(d.iTag3, 0) AS iTag3, IFNULL(d.iTag4, 0) AS iTag4,
      IFNULL(d.iTag5, 0) AS iTag5, IFNULL(d.iTag6, 0) AS iTag6, IFNULL(d.iTag7, 0) AS iTag7, IFNULL(d.iTag8, 0) AS iTag8,
      IFNULL(d.iTag9, 0) AS iTag9, IFNULL(d.iTag10, 0) AS iTag10, IFNULL(d.iApproved, 0) AS iApproved,
      IFNULL(i.fQty, 0) AS fQty, IFNULL(i.fRate, 0) AS fRate, IFNULL(e.iAssetType, 0) AS iAssetType, e.sRemarks, e.sPoNo,
      e.sAssetName, e.sTaxCode, IFNULL(e.fVat, 0) AS fVat, IFNULL(e.iLinkId, 0) AS iLinkId, e.iReturnDate
    FROM tmp_t_d d
    LEFT JOIN tmp_t_i i ON i.rn = d.rn
    LEFT JOIN tmp_t_te e ON e.rn = d.rn
    LEFT JOIN t_TransDetails o ON o.iTransDtId = d.iTransDtId AND o.iTransId = v_id;

    DELETE FROM t_TransInv WHERE t_TransInv.iTransId = v_id;
    DELETE FROM te_TransDetails WHERE te_TransDetails.iTransId = v_id;
    DELETE FROM t_TransDetails WHERE t_TransDetails.iTransId = v_id;
    SELECT COUNT(*) INTO v_cnt FROM tmp_t_line;
    WHILE v_n < v_cnt DO
      SET v_n = v_n + 1;
      INSERT INTO t_TransDetails (iTransDtId, iTransId, iFixedAsset, iTag1, iTag2, iTag3, iTag4, iTag5, iTag6, iTag7, iTag8, iTag9, iTag10, iApproved)
      SELECT NULLIF(l.iKeep, 0), v_id, l.iFixedAsset, l.iTag1, l.iTag2, l.iTag3, l.iTag4, l.iTag5, l.iTag6, l.iTag7, l.iTag8, l.iTag9, l.iTag10, l.iApproved
      FROM tmp_t_line l WHERE l.rn = v_n;
      SELECT IF(l.iKeep > 0, l.iKeep, LAST_INSERT_ID()) INTO v_dt FROM tmp_t_line l WHERE l.rn = v_n;
      UPDATE tmp_t_line l SET l.iDt = v_dt WHERE l.rn = v_n;
    END WHILE;
    INSERT INTO t_TransInv (iTransDtId, iTransId, fQty, fRate) SELECT l.iDt, v_id, l.fQty, l.fRate FROM tmp_t_line l;
    INSERT INTO te_TransDetails (iTransDtId, iTransId, iAssetType, sRemarks, sPoNo, sAssetName, sTaxCode, fVat, iLinkId, iReturnDate)
    SELECT l.iDt, v_id, l.iAssetType, l.sRemarks, l.sPoNo, l.sAssetName, l.sTaxCode, l.fVat, l.iLinkId,
      STR_TO_DATE(LEFT(NULLIF(l.iReturnDate, ''), 10), '%Y-%m-%d')
    FROM tmp_t_line l;
    DROP TEMPORARY TABLE IF EXISTS tmp_t_d, tmp_t_i, tmp_t_line;
  END IF;
  DROP TEMPORARY TABLE IF EXISTS tmp_t_te;
  SELECT v_id AS iTransId FROM DUAL WHERE v_id > 0;
END$$

-- Receipt lines' extra columns (t_te_TransDetails_Type) in the common shape tmp_t_te.
CREATE OR REPLACE PROCEDURE xsp_t_TakeGRLines()
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_t_te;
  CREATE TEMPORARY TABLE tmp_t_te (rn INT AUTO_INCREMENT PRIMARY KEY)
  SELECT e.iAssetType, e.sRemarks, e.sPoNo, e.sAssetName, e.sTaxCode, e.fVat, e.iLinkId,
    CAST(NULL AS CHAR(30)) AS iReturnDate
  FROM t_te_TransDetails_Type e;
END$$

-- Issue/transfer lines' extra columns (t_te_TransDetails_Type shaped like t_te_TransDetails1_Type) in the shape tmp_t_te.
CREATE OR REPLACE PROCEDURE xsp_t_TakeIssueLines()
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_t_te;
  CREATE TEMPORARY TABLE tmp_t_te (rn INT AUTO_INCREMENT PRIMARY KEY)
  SELECT 0 AS iAssetType, e.sRemarks, CAST(NULL AS CHAR(100)) AS sPoNo, CAST(NULL AS CHAR(200)) AS sAssetName,
    CAST(NULL AS CHAR(50)) AS sTaxCode, 0 AS fVat, 0 AS iLinkId, e.iReturnDate
  FROM t_te_TransDetails_Type e;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_AddGR() BEGIN CALL xsp_t_TakeGRLines(); CALL xsp_t_SaveTrans(0); END$$
CREATE OR REPLACE PROCEDURE xsp_t_UpdateGR() BEGIN CALL xsp_t_TakeGRLines(); CALL xsp_t_SaveTrans(1); END$$
CREATE OR REPLACE PROCEDURE xsp_t_AddIssue() BEGIN CALL xsp_t_TakeIssueLines(); CALL xsp_t_SaveTrans(0); END$$
CREATE OR REPLACE PROCEDURE xsp_t_UpdateIssue() BEGIN CALL xsp_t_TakeIssueLines(); CALL xsp_t_SaveTrans(1); END$$
CREATE OR REPLACE PROCEDURE xsp_t_AddTransfer() BEGIN CALL xsp_t_TakeIssueLines(); CALL xsp_t_SaveTrans(0); END$$
CREATE OR REPLACE PROCEDURE xsp_t_UpdateTransfer() BEGIN CALL xsp_t_TakeIssueLines(); CALL xsp_t_SaveTrans(1); END$$

-- Receipt lines with a PO number (iLinkId 0: not themselves received against another line) whose quantity is not yet
-- fully taken by later lines linked to them (te_TransDetails.iLinkId = their iTransDtId). 0 = any supplier/company/project.
CREATE OR REPLACE PROCEDURE xsp_t_GetTransPendingPO_search(IN sId INT, IN cId INT, IN pId INT)
BEGIN
  SELECT * FROM (
    SELECT l.iTransDtId, l.iTransId, t.iDocNo, t.iDate, t.iAccount AS iSupplier, s.sName AS sSupplier, l.sPoNo, l.iFixedAsset,
      l.sAssetName, l.iAssetType, l.iTag1, l.sCompany, l.iTag2, l.sProject, l.iTag3, l.sWarehouse, l.fQty, l.fRate, l.fVat, l.sTaxCode,
      l.fQty - (SELECT IFNULL(SUM(i.fQty), 0) FROM te_TransDetails k JOIN t_TransInv i ON i.iTransDtId = k.iTransDtId
                JOIN t_Trans kt ON kt.iTransId = k.iTransId AND kt.iSuspended = 0
                WHERE k.iLinkId = l.iTransDtId) AS fPendingQty
    FROM v_t_TransLines l JOIN t_Trans t ON t.iTransId = l.iTransId
    LEFT JOIN m_Account s ON s.iId = t.iAccount
    WHERE t.iDocType = 1 AND t.iSuspended = 0 AND IFNULL(l.sPoNo, '') <> '' AND l.iLinkId = 0
      AND (IFNULL(sId, 0) = 0 OR t.iAccount = sId) AND (IFNULL(cId, 0) = 0 OR l.iTag1 = cId)
      AND (IFNULL(pId, 0) = 0 OR l.iTag2 = pId)) x
  WHERE x.fPendingQty > 0.000001
  ORDER BY x.iDocNo, x.iTransDtId;
END$$

-- The quantity of PO line @iLinkId (a receipt line of PO @poNo) not yet received against it; no row when none is left.
-- @cName (supplier name) and @cId (company) narrow it when given.
CREATE OR REPLACE PROCEDURE xsp_t_pendingQtyChk_new(IN poNo VARCHAR(100), IN cName VARCHAR(200), IN cId INT, IN iLinkId INT)
BEGIN
  SELECT x.fPendingQty FROM (
    SELECT i.fQty - (SELECT IFNULL(SUM(ki.fQty), 0) FROM te_TransDetails k JOIN t_TransInv ki ON ki.iTransDtId = k.iTransDtId
                     JOIN t_Trans kt ON kt.iTransId = k.iTransId AND kt.iSuspended = 0
                     WHERE k.iLinkId = d.iTransDtId) AS fPendingQty
    FROM t_TransDetails d JOIN t_Trans t ON t.iTransId = d.iTransId
    JOIN t_TransInv i ON i.iTransDtId = d.iTransDtId JOIN te_TransDetails e ON e.iTransDtId = d.iTransDtId
    LEFT JOIN m_Account s ON s.iId = t.iAccount
    WHERE d.iTransDtId = iLinkId AND t.iDocType = 1 AND t.iSuspended = 0 AND e.sPoNo = poNo
      AND (IFNULL(cName, '') = '' OR s.sName = cName) AND (IFNULL(cId, 0) = 0 OR d.iTag1 = cId)) x
  WHERE x.fPendingQty > 0.000001;
END$$

-- Links receipt line @iTransDtId of document @iTransId to fixed asset @iFixedAsset. Rows affected: 1, or 0 when no such line.
CREATE OR REPLACE PROCEDURE xsp_t_UpdateAssetId_GR(IN iDocType INT, IN iFixedAsset INT, IN iTransDtId INT, IN iTransId INT, IN fQty DOUBLE)
BEGIN
  UPDATE t_TransDetails d JOIN t_Trans t ON t.iTransId = d.iTransId
  SET d.iFixedAsset = iFixedAsset
  WHERE d.iTransDtId = iTransDtId AND d.iTransId = iTransId AND t.iDocType = IFNULL(iDocType, 1) AND iFixedAsset > 0;
END$$

-- A fixed asset with its names and the quantity in store (all warehouses).
CREATE OR REPLACE PROCEDURE xsp_t_GetAssetDetails(IN iFixedId INT)
BEGIN
  SELECT a.iId, a.sName, a.sCode, a.sBarcode, a.iAssetType, ac.sName AS sAssetType, a.iAssetSubCategory, a.iCompany, c.sName AS sCompany,
    a.iProject, p.sName AS sProject, a.iWarehouse, w.sName AS sWarehouse, a.iLocation, a.iSupplier, a.fPurchaseValue, a.fScrapValue,
    a.bDepreciable, (SELECT IFNULL(SUM(s.fQty), 0) FROM v_Stock s WHERE s.iAsset = a.iId) AS fStock
  FROM m_FixedAsset a
  LEFT JOIN m_AssetCategory ac ON ac.iId = a.iAssetType
  LEFT JOIN m_Company c ON c.iId = a.iCompany
  LEFT JOIN m_Project p ON p.iId = a.iProject
  LEFT JOIN m_Warehouse w ON w.iId = a.iWarehouse
  WHERE a.iId = iFixedId;
END$$

-- Quantity check of an issue (2) or transfer (5): one row per line whose asset, together with the document's other lines of
-- the same asset and warehouse, asks for more than is in store at the line's warehouse iTag3 (document @iTransId left out).
CREATE OR REPLACE PROCEDURE xsp_t_chk_Save_Quantity_React(IN iTransId INT, IN iDocType INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_t_qd, tmp_t_qi;
  CREATE TEMPORARY TABLE tmp_t_qd (rn INT AUTO_INCREMENT PRIMARY KEY)
    SELECT IFNULL(d.iFixedAsset, 0) AS iFixedAsset, IFNULL(d.iTag3, 0) AS iTag3 FROM t_t_TransDetails_Type d;
  CREATE TEMPORARY TABLE tmp_t_qi (rn INT AUTO_INCREMENT PRIMARY KEY) SELECT IFNULL(i.fQty, 0) AS fQty FROM t_t_TransInv_Type i;
  SELECT x.iLine, x.iFixedAsset, x.iWarehouse, x.fQty, x.fStock FROM (
    SELECT q.rn AS iLine, q.iFixedAsset, q.iTag3 AS iWarehouse, i.fQty,
      SUM(i.fQty) OVER (PARTITION BY q.iFixedAsset, q.iTag3) AS fAsked,
      (SELECT IFNULL(SUM(s.fQty), 0) FROM v_Stock s WHERE s.iAsset = q.iFixedAsset AND s.iWarehouse = q.iTag3
         AND NOT (s.iDocType <= 5 AND s.iTransId = IFNULL(iTransId, 0))) AS fStock
    FROM tmp_t_qd q JOIN tmp_t_qi i ON i.rn = q.rn) x
  WHERE x.fAsked > x.fStock + 0.000001
  ORDER BY x.iLine;
  DROP TEMPORARY TABLE IF EXISTS tmp_t_qd, tmp_t_qi;
END$$

-- Later documents (1-5, higher iTransId, not suspended) holding an asset of document @iTransId, as sent or as saved.
CREATE OR REPLACE PROCEDURE xsp_t_Transaction_Save_Check(IN iTransId INT)
BEGIN
  DROP TEMPORARY TABLE IF EXISTS tmp_t_sc;
  CREATE TEMPORARY TABLE tmp_t_sc AS SELECT d.iFixedAsset FROM t_t_TransDetails_Type d WHERE d.iFixedAsset <> 0;
  INSERT INTO tmp_t_sc SELECT d.iFixedAsset FROM t_TransDetails d WHERE d.iTransId = iTransId AND d.iFixedAsset <> 0;
  SELECT DISTINCT t.iTransId, t.iDocNo, t.iDocType, d.iFixedAsset
  FROM tmp_t_sc s JOIN t_TransDetails d ON d.iFixedAsset = s.iFixedAsset JOIN t_Trans t ON t.iTransId = d.iTransId
  WHERE t.iTransId > IFNULL(iTransId, 0) AND t.iSuspended = 0 AND t.iDocType BETWEEN 1 AND 5;
  DROP TEMPORARY TABLE IF EXISTS tmp_t_sc;
END$$

-- Posted (not suspended) depreciation of the assets sent.
CREATE OR REPLACE PROCEDURE xsp_t_Depreciation_Posting_Save_Check()
BEGIN
  SELECT DISTINCT p.iTransId, p.iDocNo, dd.iFixedAsset
  FROM t_t_TransDetails_Type d JOIN t_DepreciationDetails dd ON dd.iFixedAsset = d.iFixedAsset
  JOIN t_Depreciation p ON p.iTransId = dd.iTransId AND p.iSuspended = 0
  WHERE d.iFixedAsset <> 0;
END$$

-- One row: the asset's quantity in store (warehouse @iWarehouse, or the warehouses of company @iCompany, or everywhere when
-- both are 0; document @iTransId left out) and its depreciation posted so far (for that company/project when given).
CREATE OR REPLACE PROCEDURE xsp_t_chkgetAssetDepreciation_React(IN iAsset INT, IN iTransId INT, IN doctype INT, IN iCompany INT,
  IN iProject INT, IN iWarehouse INT)
BEGIN
  SELECT a.iId AS iAsset, a.sName, a.fPurchaseValue,
    (SELECT IFNULL(SUM(s.fQty), 0) FROM v_Stock s
     WHERE s.iAsset = a.iId AND NOT (s.iDocType <= 5 AND s.iTransId = IFNULL(iTransId, 0))
       AND (IFNULL(iWarehouse, 0) <> 0 AND s.iWarehouse = iWarehouse
         OR IFNULL(iWarehouse, 0) = 0 AND (IFNULL(iCompany, 0) = 0
           OR s.iWarehouse IN (SELECT w.iId FROM m_Warehouse w WHERE w.iCompany = iCompany)))) AS fQty,
    (SELECT IFNULL(SUM(dd.fAmt), 0) FROM t_DepreciationDetails dd JOIN t_Depreciation p ON p.iTransId = dd.iTransId AND p.iSuspended = 0
     WHERE dd.iFixedAsset = a.iId AND (IFNULL(iCompany, 0) = 0 OR dd.iTag1 = iCompany)
       AND (IFNULL(iProject, 0) = 0 OR dd.iTag2 = iProject)) AS fDepreciation
  FROM m_FixedAsset a WHERE a.iId = iAsset;
END$$

-- Summary of the documents of type @iType. Every column but `status` carries a one-letter prefix (the caller drops it).
CREATE OR REPLACE PROCEDURE xsp_t_Get_TransSummary(IN iType INT)
BEGIN
  SELECT t.iTransId, t.iDocNo, t.iDate, n.sNarration,
    GROUP_CONCAT(DISTINCT l.sCompany ORDER BY l.sCompany SEPARATOR ', ') AS sCompany,
    GROUP_CONCAT(DISTINCT l.sWarehouse ORDER BY l.sWarehouse SEPARATOR ', ') AS sWarehouse,
    IFNULL(SUM(l.fQty), 0) AS fQty, IFNULL(SUM(l.fQty * l.fRate + l.fVat), 0) AS fAmount,
    s.sName AS sSupplier, t.iApprovedBy, t.iApprovedOn, IF(t.iApproved = 1, 'Approved', 'Pending') AS status, t.iSuspended
  FROM t_Trans t
  LEFT JOIN te_Trans n ON n.iTransId = t.iTransId
  LEFT JOIN v_t_TransLines l ON l.iTransId = t.iTransId
  LEFT JOIN m_Account s ON s.iId = t.iAccount
  WHERE t.iDocType = iType
  GROUP BY t.iTransId, t.iDocNo, t.iDate, n.sNarration, s.sName, t.iApprovedBy, t.iApprovedOn, t.iApproved, t.iSuspended
  ORDER BY t.iDocNo DESC, t.iTransId DESC;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_Reciept(IN tid INT)
BEGIN
  SELECT t.iTransId, t.iDocNo, t.iDocType, t.iDate, t.iAccount, s.sName AS sAccount, n.sNarration, t.iApproved, t.iSuspended,
    t.iCreatedBy, t.iModifiedBy
  FROM t_Trans t LEFT JOIN te_Trans n ON n.iTransId = t.iTransId LEFT JOIN m_Account s ON s.iId = t.iAccount
  WHERE t.iTransId = tid AND t.iDocType = 1;
END$$

-- sName: the line's item name (the name PostTrans sends it under).
CREATE OR REPLACE PROCEDURE xsp_t_GettransBody(IN tid INT)
BEGIN
  SELECT l.iTransDtId, l.iTransId, l.iFixedAsset, l.sFixedAsset, l.iTag1, l.sCompany, l.iTag2, l.sProject, l.iTag3, l.sWarehouse,
    l.iTag4, l.sEmployee, l.iTag5, l.sLocation, l.iTag6, l.sDepartment, l.iTag7, l.iTag8, l.iTag9, l.iTag10, l.iApproved,
    l.fQty, l.fRate, l.iAssetType, l.sAssetType, l.sRemarks, l.sPoNo, l.sAssetName AS sName, l.sTaxCode, l.fVat, l.iLinkId
  FROM v_t_TransLines l WHERE l.iTransId = tid ORDER BY l.iTransDtId;
END$$

-- Header of an issue, return, opening (2-4) or transfer (5).
CREATE OR REPLACE PROCEDURE xsp_t_Get_IssueHeader(IN tid INT)
BEGIN
  SELECT t.iTransId, t.iDocNo, t.iDocType, t.iDate, n.sNarration, t.iSuspended, t.iCreatedBy, t.iModifiedBy
  FROM t_Trans t LEFT JOIN te_Trans n ON n.iTransId = t.iTransId
  WHERE t.iTransId = tid AND t.iDocType BETWEEN 2 AND 5;
END$$

-- Lines of an issue, return, opening or transfer (iTag3 warehouse / source, iTag7 a transfer's destination).
CREATE OR REPLACE PROCEDURE xsp_t_Gettrans_IssueBody(IN tid INT)
BEGIN
  SELECT l.iTransDtId, l.iTransId, l.iFixedAsset, l.sFixedAsset, l.sFixedAssetCode, l.iTag1, l.sCompany, l.iTag2, l.sProject,
    l.iTag3, l.sWarehouse, l.iTag4, l.sEmployee, l.iTag5, l.sLocation, l.iTag6, l.sDepartment, l.iTag7, l.sToWarehouse,
    l.iTag8, l.iTag9, l.iTag10, l.fQty, l.sRemarks, l.iReturnDate
  FROM v_t_TransLines l WHERE l.iTransId = tid ORDER BY l.iTransDtId;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_TransferHeader(IN tid INT) BEGIN CALL xsp_t_Get_IssueHeader(tid); END$$
CREATE OR REPLACE PROCEDURE xsp_t_Gettrans_TransferBody(IN tid INT) BEGIN CALL xsp_t_Gettrans_IssueBody(tid); END$$

-- The next free document number of type @type.
CREATE OR REPLACE PROCEDURE xsp_t_Get_Top_TransDocNo(IN type INT)
BEGIN
  SELECT IFNULL(MAX(t.iDocNo), 0) + 1 AS iDocNo FROM t_Trans t WHERE t.iDocType = type;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_Prev_DoNo_PoEdit(IN dId INT, IN iType INT)
BEGIN
  SELECT MAX(t.iDocNo) AS iDocNo FROM t_Trans t WHERE t.iDocType = iType AND t.iDocNo < dId HAVING MAX(t.iDocNo) IS NOT NULL;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_Get_Next_DoNo_PoEdit(IN dId INT, IN iType INT)
BEGIN
  SELECT MIN(t.iDocNo) AS iDocNo FROM t_Trans t WHERE t.iDocType = iType AND t.iDocNo > dId HAVING MIN(t.iDocNo) IS NOT NULL;
END$$

CREATE OR REPLACE PROCEDURE xsp_t_get_TransId(IN dno INT, IN itype INT)
BEGIN
  SELECT t.iTransId FROM t_Trans t WHERE t.iDocNo = dno AND t.iDocType = itype ORDER BY t.iTransId LIMIT 1;
END$$

-- Narrows p_ids (a comma list of ids) to the existing documents of type p_type, and sets p_blocked = 1 when something other
-- than those documents stands on one of them. 1-5: a later (higher iTransId) document 1-5, not suspended, holding one of
-- their assets; for a receipt (1) also a line received against one of its lines (iLinkId), or a depreciation (period
-- ending) or disposal of one of its assets dated on or after it. 6: a later depreciation posting of one of its assets.
-- 7: nothing.
CREATE OR REPLACE PROCEDURE xsp_t_TransBlocked(INOUT p_ids VARCHAR(4000), IN p_type INT, OUT p_blocked INT)
BEGIN
  SET p_ids = REPLACE(IFNULL(p_ids, ''), ' ', '');
  IF p_type BETWEEN 1 AND 5 THEN
    SET p_ids = (SELECT IFNULL(GROUP_CONCAT(t.iTransId), '') FROM t_Trans t WHERE FIND_IN_SET(t.iTransId, p_ids) AND t.iDocType = p_type);
    SET p_blocked = EXISTS (SELECT 1 FROM t_TransDetails d JOIN t_TransDetails k ON k.iFixedAsset = d.iFixedAsset AND k.iTransId > d.iTransId
        JOIN t_Trans kt ON kt.iTransId = k.iTransId AND kt.iSuspended = 0 AND kt.iDocType BETWEEN 1 AND 5
        WHERE FIND_IN_SET(d.iTransId, p_ids) AND d.iFixedAsset <> 0 AND NOT FIND_IN_SET(kt.iTransId, p_ids))
      OR p_type = 1 AND (
        EXISTS (SELECT 1 FROM t_TransDetails d JOIN te_TransDetails k ON k.iLinkId = d.iTransDtId
          JOIN t_Trans kt ON kt.iTransId = k.iTransId AND kt.iSuspended = 0
          WHERE FIND_IN_SET(d.iTransId, p_ids) AND NOT FIND_IN_SET(kt.iTransId, p_ids))
        OR EXISTS (SELECT 1 FROM t_Trans t JOIN t_TransDetails d ON d.iTransId = t.iTransId
          JOIN t_DepreciationDetails k ON k.iFixedAsset = d.iFixedAsset AND NOT k.dTdate < t.iDate
          JOIN t_Depreciation kt ON kt.iTransId = k.iTransId AND kt.iSuspended = 0
          WHERE FIND_IN_SET(t.iTransId, p_ids) AND d.iFixedAsset <> 0)
        OR EXISTS (SELECT 1 FROM t_Trans t JOIN t_TransDetails d ON d.iTransId = t.iTransId
          JOIN t_DisposalDetails k ON k.iAsset = d.iFixedAsset
          JOIN t_Disposal kt ON kt.iTransId = k.iTransId AND kt.iSuspended = 0 AND NOT kt.iDate < t.iDate
          WHERE FIND_IN_SET(t.iTransId, p_ids) AND d.iFixedAsset <> 0));
  ELSEIF p_type = 6 THEN
    SET p_ids = (SELECT IFNULL(GROUP_CONCAT(t.iTransId), '') FROM t_Depreciation t WHERE FIND_IN_SET(t.iTransId, p_ids));
    SET p_blocked = EXISTS (SELECT 1 FROM t_DepreciationDetails d JOIN t_DepreciationDetails k ON k.iFixedAsset = d.iFixedAsset
        AND k.iTransId > d.iTransId
        JOIN t_Depreciation kt ON kt.iTransId = k.iTransId AND kt.iSuspended = 0
        WHERE FIND_IN_SET(d.iTransId, p_ids) AND NOT FIND_IN_SET(kt.iTransId, p_ids));
  ELSEIF p_type = 7 THEN
    SET p_ids = (SELECT IFNULL(GROUP_CONCAT(t.iTransId), '') FROM t_Disposal t WHERE FIND_IN_SET(t.iTransId, p_ids));
    SET p_blocked = 0;
  ELSE
    SET p_ids = '', p_blocked = 0;
  END IF;
  IF p_blocked = 1 THEN
    SET p_ids = '';
  END IF;
END$$

-- Deletes the documents @trId (one id or a comma list) of type @iDoctype; nothing when one of them is blocked.
-- The caller gets the CALL's rows-affected count, which MariaDB sums over the procedure's statements (SELECT ... INTO
-- counts 1): so nothing here but the deletes may touch rows, and a refusal gives 0.
CREATE OR REPLACE PROCEDURE xsp_t_t_WebDeleteTrans(IN trId VARCHAR(4000), IN uId INT, IN iDoctype INT)
BEGIN
  DECLARE v_ids VARCHAR(4000) DEFAULT trId;
  DECLARE v_blocked INT;
  CALL xsp_t_TransBlocked(v_ids, iDoctype, v_blocked);
  IF iDoctype = 6 THEN
    DELETE d FROM t_DepreciationDetails d WHERE FIND_IN_SET(d.iTransId, v_ids);
    DELETE t FROM t_Depreciation t WHERE FIND_IN_SET(t.iTransId, v_ids);
  ELSEIF iDoctype = 7 THEN
    DELETE d FROM t_DisposalDetails d WHERE FIND_IN_SET(d.iTransId, v_ids);
    DELETE t FROM t_Disposal t WHERE FIND_IN_SET(t.iTransId, v_ids);
  ELSE
    DELETE d, i, x FROM t_TransDetails d LEFT JOIN t_TransInv i ON i.iTransDtId = d.iTransDtId
      LEFT JOIN te_TransDetails x ON x.iTransDtId = d.iTransDtId
      WHERE FIND_IN_SET(d.iTransId, v_ids);
    DELETE n FROM te_Trans n WHERE FIND_IN_SET(n.iTransId, v_ids);
    DELETE t FROM t_Trans t WHERE FIND_IN_SET(t.iTransId, v_ids);
  END IF;
END$$

-- Suspends the documents @trId of type @iDocType (same refusal and row count as deleting).
CREATE OR REPLACE PROCEDURE xsp_t_t_WebSuspendtrans(IN trId VARCHAR(4000), IN uId INT, IN iDocType INT)
BEGIN
  DECLARE v_ids VARCHAR(4000) DEFAULT trId;
  DECLARE v_blocked INT;
  CALL xsp_t_TransBlocked(v_ids, iDocType, v_blocked);
  IF iDocType = 6 THEN
    UPDATE t_Depreciation t SET t.iSuspended = 1, t.iModifiedBy = uId WHERE FIND_IN_SET(t.iTransId, v_ids) AND t.iSuspended = 0;
  ELSEIF iDocType = 7 THEN
    UPDATE t_Disposal t SET t.iSuspended = 1 WHERE FIND_IN_SET(t.iTransId, v_ids) AND t.iSuspended = 0;
  ELSE
    UPDATE t_Trans t SET t.iSuspended = 1, t.iModifiedBy = uId WHERE FIND_IN_SET(t.iTransId, v_ids) AND t.iSuspended = 0;
  END IF;
END$$

DELIMITER ;
