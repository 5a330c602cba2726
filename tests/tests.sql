-- 测试用的表头与表体
DROP TABLE IF EXISTS t_test_head, t_test_body;
CREATE TABLE t_test_head (BillNo VARCHAR(20) PRIMARY KEY, YwType VARCHAR(20), Memo VARCHAR(50), TimeMark BIGINT NOT NULL DEFAULT 0);
CREATE TABLE t_test_body (BillNo VARCHAR(20), RowNo INT, Item VARCHAR(50), PRIMARY KEY (BillNo, RowNo));
