-- Security: login, menus and action buttons by role.
DELIMITER $$

-- Always one row: the user's iId, or iId = -1 when the login name and password don't match an active user.
-- The login sa matches on its name alone: its password is Web.config's wsap setting, which UserLogin checks.
CREATE OR REPLACE PROCEDURE xsp_s_UserLogin(sLoginName VARCHAR(100), sPassword VARCHAR(100))
BEGIN
  SELECT COALESCE(MAX(u.iId), -1) AS iId,
         IF(COUNT(u.iId) > 0, 'User Exists', 'Incorrect UserName or PassWord') AS UserExists,
         COALESCE(MAX(u.sUserName), 'Failed') AS sUserName, COALESCE(MAX(u.iRoleId), 0) AS iRoleId
  FROM s_User u WHERE u.sLoginName = sLoginName AND (u.sPassword = sPassword OR u.sLoginName = 'sa') AND u.iStatus = 0;
END$$

CREATE OR REPLACE PROCEDURE xsp_GetMenus()
BEGIN
  SELECT m.iId, m.sName, m.sUrl, m.iParent, m.iOrder FROM s_Menu m ORDER BY m.iParent, m.iOrder, m.iId;
END$$

CREATE OR REPLACE PROCEDURE xsp_s_GetRoleId(uId INT)
BEGIN
  SELECT u.iRoleId FROM s_User u WHERE u.iId = uId;
END$$

CREATE OR REPLACE PROCEDURE xsp_getMainMenu(rId VARCHAR(20))
BEGIN
  SELECT m.iId, m.sName, m.sUrl, m.iOrder FROM s_Menu m JOIN s_RoleMenu r ON r.iMenuId = m.iId
  WHERE r.iRoleId = CAST(rId AS INT) AND m.iParent = 0 ORDER BY m.iOrder, m.iId;
END$$

CREATE OR REPLACE PROCEDURE xsp_getSubMenu(rId VARCHAR(20), iParent INT)
BEGIN
  SELECT m.iId, m.sName, m.sUrl, m.iParent, m.iOrder FROM s_Menu m JOIN s_RoleMenu r ON r.iMenuId = m.iId
  WHERE r.iRoleId = CAST(rId AS INT) AND m.iParent = iParent ORDER BY m.iOrder, m.iId;
END$$

CREATE OR REPLACE PROCEDURE xsp_s_GetActionBtns(uId INT, rId VARCHAR(20))
BEGIN
  SELECT rb.iMenuId, b.iId AS iButton, b.sName FROM s_RoleButton rb JOIN s_Button b ON b.iId = rb.iButton
  JOIN s_User u ON u.iRoleId = rb.iRoleId
  WHERE u.iId = uId AND rb.iRoleId = CAST(rId AS INT) ORDER BY rb.iMenuId, b.iId;
END$$

DELIMITER ;

-- Seed: the administrator role and user, the menus (sub-menu ids are the iMaster / iMenu numbers the code uses) and buttons.
INSERT IGNORE INTO s_Role (iId, sName) VALUES (1, 'Administrator');
INSERT IGNORE INTO s_User (iId, sLoginName, sPassword, sUserName, iRoleId) VALUES (1, 'admin', 'admin@123', 'Administrator', 1),
 (2, 'sa', '', 'System Administrator', 1);
INSERT IGNORE INTO s_Menu (iId, sName, sUrl, iParent, iOrder) VALUES
 (1, 'Masters', NULL, 0, 1), (2, 'Transactions', NULL, 0, 2), (3, 'Reports', NULL, 0, 3), (4, 'Dashboard', 'dashboard', 0, 4),
 (5, 'Fixed Asset', 'fixed-asset', 1, 1), (6, 'Asset Category', 'asset-category', 1, 2), (39, 'Asset Sub Category', 'asset-sub-category', 1, 3),
 (7, 'Condition', 'condition', 1, 4), (8, 'Allocation Type', 'allocation-type', 1, 5), (9, 'Room', 'room', 1, 6),
 (10, 'Location', 'location', 1, 7), (11, 'Floor', 'floor', 1, 8), (12, 'Building', 'building', 1, 9), (13, 'Employee', 'employee', 1, 10),
 (14, 'Company', 'company', 1, 11), (15, 'Account', 'account', 1, 12), (16, 'Project', 'project', 1, 13), (17, 'Warehouse', 'warehouse', 1, 14),
 (25, 'Department', 'department', 1, 15),
 (18, 'Goods Receipt', 'goods-receipt', 2, 1), (19, 'Issue', 'issue', 2, 2), (20, 'Return', 'return', 2, 3), (21, 'Opening', 'opening', 2, 4),
 (22, 'Transfer', 'transfer', 2, 5), (23, 'Depreciation', 'depreciation', 2, 6), (24, 'Disposal', 'disposal', 2, 7),
 (26, 'Transaction Report', 'transaction-report', 3, 1), (27, 'Asset Master Report', 'asset-master-report', 3, 2),
 (28, 'Asset Register', 'asset-register', 3, 3), (29, 'Depreciation Report', 'depreciation-report', 3, 4),
 (30, 'Disposal Report', 'disposal-report', 3, 5), (53, 'Project-wise Depreciation', 'project-depreciation', 3, 6),
 (54, 'Depreciation Register', 'depreciation-register', 3, 7), (37, 'Account Report', 'master-report/37', 3, 8),
 (40, 'Asset Category Report', 'master-report/40', 3, 9), (41, 'Allocation Type Report', 'master-report/41', 3, 10),
 (42, 'Company Report', 'master-report/42', 3, 11), (43, 'Condition Report', 'master-report/43', 3, 12),
 (44, 'Department Report', 'master-report/44', 3, 13), (45, 'Employee Report', 'master-report/45', 3, 14),
 (46, 'Floor Report', 'master-report/46', 3, 15), (47, 'Location Report', 'master-report/47', 3, 16),
 (48, 'Project Report', 'master-report/48', 3, 17), (49, 'Warehouse Report', 'master-report/49', 3, 18),
 (50, 'Building Report', 'master-report/50', 3, 19), (51, 'Room Report', 'master-report/51', 3, 20),
 (52, 'Asset Sub Category Report', 'master-report/52', 3, 21);
INSERT IGNORE INTO s_RoleMenu (iRoleId, iMenuId) SELECT 1, m.iId FROM s_Menu m;
INSERT IGNORE INTO s_Button (iId, sName) VALUES (1, 'New'), (2, 'Save'), (3, 'Edit'), (4, 'Delete'), (5, 'Print'), (6, 'Suspend');
INSERT IGNORE INTO s_RoleButton (iRoleId, iMenuId, iButton) SELECT 1, m.iId, b.iId FROM s_Menu m CROSS JOIN s_Button b WHERE m.iParent <> 0;
