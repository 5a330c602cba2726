-- 示例单据的表头与表体; TimeMark 代替 SQL Server 的 rowversion, 由触发器在每次修改时加一
CREATE TABLE IF NOT EXISTS t_order_head (BillNo VARCHAR(20) PRIMARY KEY, YwType VARCHAR(20), Customer VARCHAR(50), TimeMark BIGINT NOT NULL DEFAULT 0);
CREATE TABLE IF NOT EXISTS t_order_body (BillNo VARCHAR(20), RowNo INT, Goods VARCHAR(50), PRIMARY KEY (BillNo, RowNo));
CREATE OR REPLACE TRIGGER t_order_head_timemark BEFORE UPDATE ON t_order_head FOR EACH ROW SET NEW.TimeMark = OLD.TimeMark + 1;
