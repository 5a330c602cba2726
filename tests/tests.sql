-- 测试用的表头与表体
DROP TABLE IF EXISTS t_test_head, t_test_body;
CREATE TABLE t_test_head (BillNo VARCHAR(20) PRIMARY KEY, YwType VARCHAR(20), Memo VARCHAR(50), TimeMark BIGINT NOT NULL DEFAULT 0);
CREATE TABLE t_test_body (BillNo VARCHAR(20), RowNo INT, Item VARCHAR(50), PRIMARY KEY (BillNo, RowNo));
CREATE TRIGGER t_test_head_timemark BEFORE UPDATE ON t_test_head FOR EACH ROW SET NEW.TimeMark = OLD.TimeMark + 1;
-- 业务类型为 NO 的单据被保存后处理拒绝
DROP TRIGGER IF EXISTS tSysProcLog_refuse;
DELIMITER //
CREATE TRIGGER tSysProcLog_refuse BEFORE INSERT ON tSysProcLog FOR EACH ROW
  IF NEW.YwType = 'NO' THEN SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = '不允许保存'; END IF //
DELIMITER ;
