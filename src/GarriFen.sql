-- GarriFen 单据所需的存储过程 (MariaDB 代替 SQL Server), 由 db.sh 载入
CREATE TABLE IF NOT EXISTS tSysBillNo (BillType VARCHAR(20) PRIMARY KEY, LastNo INT NOT NULL);
CREATE TABLE IF NOT EXISTS tSysProcLog (Id INT AUTO_INCREMENT PRIMARY KEY, ProcName VARCHAR(50), BillNo VARCHAR(20), YwType VARCHAR(20), UserCode VARCHAR(20));

DELIMITER //
-- 取新单据号: 单据类型加流水号, 计数器在一条语句中加一, 号码不会重复
CREATE OR REPLACE PROCEDURE sSysGetBillNo(IN ps_BillType VARCHAR(20), OUT ps_BillNo VARCHAR(20))
BEGIN
  INSERT INTO tSysBillNo (BillType, LastNo) VALUES (ps_BillType, LAST_INSERT_ID(1))
    ON DUPLICATE KEY UPDATE LastNo = LAST_INSERT_ID(LastNo + 1);
  SET ps_BillNo = CONCAT(ps_BillType, LPAD(LAST_INSERT_ID(), 6, '0'));
END //

-- 保存后、删除前、删除后: 记录调用并返回成功
CREATE OR REPLACE PROCEDURE sMsSysAfterSave(IN ps_BillNo VARCHAR(20), IN ps_YwType VARCHAR(20), IN ps_UserCode VARCHAR(20),
  IN ps_UserName VARCHAR(50), OUT pi_Result INT, OUT ps_Message VARCHAR(2000))
BEGIN
  INSERT INTO tSysProcLog (ProcName, BillNo, YwType, UserCode) VALUES ('sMsSysAfterSave', ps_BillNo, ps_YwType, ps_UserCode);
  SET pi_Result = 1, ps_Message = '';
END //

CREATE OR REPLACE PROCEDURE sMsSysBeforeDelete(IN ps_BillNo VARCHAR(20), IN ps_YwType VARCHAR(20), IN ps_UserCode VARCHAR(20),
  IN ps_UserName VARCHAR(50), OUT pi_Result INT, OUT ps_Message VARCHAR(2000))
BEGIN
  INSERT INTO tSysProcLog (ProcName, BillNo, YwType, UserCode) VALUES ('sMsSysBeforeDelete', ps_BillNo, ps_YwType, ps_UserCode);
  SET pi_Result = 1, ps_Message = '';
END //

CREATE OR REPLACE PROCEDURE sMsSysAfterDelete(IN ps_BillNo VARCHAR(20), IN ps_YwType VARCHAR(20), IN ps_UserCode VARCHAR(20),
  IN ps_UserName VARCHAR(50), OUT pi_Result INT, OUT ps_Message VARCHAR(2000))
BEGIN
  INSERT INTO tSysProcLog (ProcName, BillNo, YwType, UserCode) VALUES ('sMsSysAfterDelete', ps_BillNo, ps_YwType, ps_UserCode);
  SET pi_Result = 1, ps_Message = '';
END //
DELIMITER ;
