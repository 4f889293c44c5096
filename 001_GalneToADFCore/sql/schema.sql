-- The SystemDatabase of GalneTo ADF for MariaDB: its tables, the stored procedures that the core
-- business objects call, and the system parameters they read.
--
-- Procedures take their parameters by the names the code gives them (less the @). Inside them,
-- columns are named through their table's alias, since a parameter named like a column would
-- otherwise be read in its place. A row's RowVersion changes on every insert and update; an
-- update or delete that gives an older RowVersion than the row's is refused.
--
-- Load it with: mysql SystemDatabase < schema.sql

CREATE TABLE SystemParameter (
  SystemParameterID INT NOT NULL PRIMARY KEY,
  Component VARCHAR(100) NOT NULL,
  Name VARCHAR(100) NOT NULL,
  Value VARCHAR(250) NOT NULL,
  DataType VARCHAR(50) NOT NULL,
  Description VARCHAR(500) NOT NULL,
  RowVersion BINARY(8) NOT NULL
);

CREATE TABLE SystemApplication (
  SystemApplicationID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(100) NOT NULL,
  Description VARCHAR(500) NOT NULL,
  TargetURL VARCHAR(500) NOT NULL,
  ImageURL VARCHAR(500) NOT NULL,
  Active BOOLEAN NOT NULL,
  SortOrder INT NOT NULL,
  RowVersion BINARY(8) NOT NULL
);

CREATE TABLE SystemAuditControl (
  TableName VARCHAR(128) NOT NULL PRIMARY KEY,
  AuditInsertIndicator BOOLEAN NOT NULL,
  AuditUpdateIndicator BOOLEAN NOT NULL,
  AuditDeleteIndicator BOOLEAN NOT NULL,
  DaysToKeep INT NOT NULL,
  RowVersion BINARY(8) NOT NULL
);

-- Which stored procedures are logged for which users ("SelectAll" for every one).
CREATE TABLE SystemLogControl (
  StoredProcedureName VARCHAR(128) NOT NULL,
  UserName VARCHAR(256) NOT NULL,
  RowVersion BINARY(8) NOT NULL,
  PRIMARY KEY (StoredProcedureName, UserName)
);

DELIMITER //

-- Refuses a change made from an older RowVersion than the row's.
CREATE PROCEDURE pSystemRowVersionCheck(IN Changed INT)
BEGIN
  IF Changed = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The row has been changed or deleted by another user since it was read.';
  END IF;
END //

CREATE PROCEDURE pSystemParameterReadAll(IN UserName VARCHAR(256))
BEGIN
  SELECT p.SystemParameterID, p.Component, p.Name, p.Value, p.DataType, p.Description, p.RowVersion
  FROM SystemParameter p ORDER BY p.SystemParameterID;
END //

CREATE PROCEDURE pSystemParameterRead(IN SystemParameterID INT, IN UserName VARCHAR(256))
BEGIN
  SELECT p.SystemParameterID, p.Component, p.Name, p.Value, p.DataType, p.Description, p.RowVersion
  FROM SystemParameter p WHERE p.SystemParameterID = SystemParameterID;
END //

CREATE PROCEDURE pSystemParameterUpdate(IN SystemParameterID INT, IN `Value` VARCHAR(250), IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  UPDATE SystemParameter p SET p.Value = `Value`, p.RowVersion = NewVersion
  WHERE p.SystemParameterID = SystemParameterID AND p.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
END //

CREATE PROCEDURE pSystemApplicationReadAll(IN UserName VARCHAR(256))
BEGIN
  SELECT a.SystemApplicationID, a.Name, a.Description, a.TargetURL, a.ImageURL, a.Active, a.SortOrder, a.RowVersion
  FROM SystemApplication a ORDER BY a.SortOrder, a.SystemApplicationID;
END //

CREATE PROCEDURE pSystemApplicationRead(IN SystemApplicationID INT, IN UserName VARCHAR(256))
BEGIN
  SELECT a.SystemApplicationID, a.Name, a.Description, a.TargetURL, a.ImageURL, a.Active, a.SortOrder, a.RowVersion
  FROM SystemApplication a WHERE a.SystemApplicationID = SystemApplicationID;
END //

CREATE PROCEDURE pSystemApplicationInsert(OUT SystemApplicationID INT, IN Name VARCHAR(100), IN Description VARCHAR(500),
  IN TargetURL VARCHAR(500), IN ImageURL VARCHAR(500), IN Active BOOLEAN, IN SortOrder INT, IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemApplication (Name, Description, TargetURL, ImageURL, Active, SortOrder, RowVersion)
  VALUES (Name, Description, TargetURL, ImageURL, Active, SortOrder, RowVersion);
  SET SystemApplicationID = LAST_INSERT_ID();
END //

CREATE PROCEDURE pSystemApplicationUpdate(IN SystemApplicationID INT, IN Name VARCHAR(100), IN Description VARCHAR(500),
  IN TargetURL VARCHAR(500), IN ImageURL VARCHAR(500), IN Active BOOLEAN, IN SortOrder INT, IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  UPDATE SystemApplication a SET a.Name = Name, a.Description = Description, a.TargetURL = TargetURL, a.ImageURL = ImageURL,
    a.Active = Active, a.SortOrder = SortOrder, a.RowVersion = NewVersion
  WHERE a.SystemApplicationID = SystemApplicationID AND a.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
END //

CREATE PROCEDURE pSystemApplicationDelete(IN SystemApplicationID INT, IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DELETE a FROM SystemApplication a WHERE a.SystemApplicationID = SystemApplicationID AND a.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
END //

CREATE PROCEDURE pSystemAuditControlReadAll(IN UserName VARCHAR(256))
BEGIN
  SELECT c.TableName, c.AuditInsertIndicator, c.AuditUpdateIndicator, c.AuditDeleteIndicator, c.DaysToKeep, c.RowVersion
  FROM SystemAuditControl c ORDER BY c.TableName;
END //

CREATE PROCEDURE pSystemAuditControlRead(IN TableName VARCHAR(128), IN UserName VARCHAR(256))
BEGIN
  SELECT c.TableName, c.AuditInsertIndicator, c.AuditUpdateIndicator, c.AuditDeleteIndicator, c.DaysToKeep, c.RowVersion
  FROM SystemAuditControl c WHERE c.TableName = TableName;
END //

CREATE PROCEDURE pSystemAuditControlInsert(IN TableName VARCHAR(128), IN AuditInsertIndicator BOOLEAN, IN AuditUpdateIndicator BOOLEAN,
  IN AuditDeleteIndicator BOOLEAN, IN DaysToKeep INT, IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemAuditControl (TableName, AuditInsertIndicator, AuditUpdateIndicator, AuditDeleteIndicator, DaysToKeep, RowVersion)
  VALUES (TableName, AuditInsertIndicator, AuditUpdateIndicator, AuditDeleteIndicator, DaysToKeep, RowVersion);
END //

CREATE PROCEDURE pSystemAuditControlUpdate(IN TableName VARCHAR(128), IN AuditInsertIndicator BOOLEAN, IN AuditUpdateIndicator BOOLEAN,
  IN AuditDeleteIndicator BOOLEAN, IN DaysToKeep INT, IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  UPDATE SystemAuditControl c SET c.AuditInsertIndicator = AuditInsertIndicator, c.AuditUpdateIndicator = AuditUpdateIndicator,
    c.AuditDeleteIndicator = AuditDeleteIndicator, c.DaysToKeep = DaysToKeep, c.RowVersion = NewVersion
  WHERE c.TableName = TableName AND c.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
END //

CREATE PROCEDURE pSystemAuditControlDelete(IN TableName VARCHAR(128), IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DELETE c FROM SystemAuditControl c WHERE c.TableName = TableName AND c.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
END //

CREATE PROCEDURE pSystemLogControlReadAll(IN UserName VARCHAR(256))
BEGIN
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l ORDER BY l.StoredProcedureName, l.UserName;
END //

CREATE PROCEDURE pSystemLogControlReadByStoredProcedureName(IN StoredProcedureName VARCHAR(128), IN SystemUserName VARCHAR(256))
BEGIN
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l
  WHERE l.StoredProcedureName = StoredProcedureName ORDER BY l.UserName;
END //

CREATE PROCEDURE pSystemLogControlReadByUserName(IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256))
BEGIN
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l
  WHERE l.UserName = UserName ORDER BY l.StoredProcedureName;
END //

CREATE PROCEDURE pSystemLogControlRead(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256))
BEGIN
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l
  WHERE l.StoredProcedureName = StoredProcedureName AND l.UserName = UserName;
END //

CREATE PROCEDURE pSystemLogControlInsert(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemLogControl (StoredProcedureName, UserName, RowVersion) VALUES (StoredProcedureName, UserName, RowVersion);
END //

CREATE PROCEDURE pSystemLogControlUpdate(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  UPDATE SystemLogControl l SET l.RowVersion = NewVersion
  WHERE l.StoredProcedureName = StoredProcedureName AND l.UserName = UserName AND l.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
END //

CREATE PROCEDURE pSystemLogControlDelete(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DELETE l FROM SystemLogControl l
  WHERE l.StoredProcedureName = StoredProcedureName AND l.UserName = UserName AND l.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
END //

DELIMITER ;

-- The system parameters, pointing at this machine: the mail server, log folders beside the
-- program that runs ("logs/Batch", "logs/Web") and the local event logs (".").
INSERT INTO SystemParameter (SystemParameterID, Component, Name, Value, DataType, Description, RowVersion) VALUES
  (100, 'LDAP', 'LDAPDirectory', 'LDAP://127.0.0.1', 'String', 'Directory that the users come from', RANDOM_BYTES(8)),
  (110, 'LDAP', 'LDAPUserID', 'adf', 'String', 'User that reads the directory', RANDOM_BYTES(8)),
  (120, 'LDAP', 'LDAPUserPassword', 'adf', 'String', 'Password of that user', RANDOM_BYTES(8)),
  (500, 'Cache', 'CacheEnabled', 'FALSE', 'Boolean', 'Whether lists are cached', RANDOM_BYTES(8)),
  (501, 'Cache', 'CacheLastClearDate', '2026-01-01', 'String', 'When the cache was last cleared', RANDOM_BYTES(8)),
  (510, 'Website', 'WebsiteHomePage', '~/Default.aspx', 'String', 'Home page of the website', RANDOM_BYTES(8)),
  (600, 'Website', 'ApplicationLogUNC', 'logs/Web', 'String', 'Folder of the website''s log files', RANDOM_BYTES(8)),
  (610, 'Website', 'WebEventLogComputerName', '.', 'String', 'Computer of the website''s event log', RANDOM_BYTES(8)),
  (620, 'Website', 'WebEventLogName', 'ADFWeb', 'String', 'Event log of the website', RANDOM_BYTES(8)),
  (630, 'Website', 'WebEventLogSource', 'ADFWebsite', 'String', 'Event source of the website', RANDOM_BYTES(8)),
  (700, 'Timings', 'StoredProcedureTimeWarningThreshold', '5000', 'Integer', 'Milliseconds after which a procedure call is slow', RANDOM_BYTES(8)),
  (701, 'Timings', 'ReportTimeWarningThreshold', '30000', 'Integer', 'Milliseconds after which a report is slow', RANDOM_BYTES(8)),
  (1010, 'Batch', 'BatchExecuteApplicationLogging', 'FALSE', 'Boolean', 'Whether application messages are logged', RANDOM_BYTES(8)),
  (1011, 'Batch', 'BatchExecuteDatabaseLogging', 'FALSE', 'Boolean', 'Whether database calls are logged', RANDOM_BYTES(8)),
  (1012, 'Batch', 'BatchExecuteCSLALogging', 'FALSE', 'Boolean', 'Whether data portal calls are logged', RANDOM_BYTES(8)),
  (1020, 'Batch', 'BatchExecuteSMTPServer', '127.0.0.1', 'String', 'Mail server', RANDOM_BYTES(8)),
  (1030, 'Batch', 'BatchExecuteEMailSender', 'adf@localhost', 'String', 'Sender of the mails', RANDOM_BYTES(8)),
  (1050, 'Batch', 'BatchExecuteLogUNC', 'logs/Batch', 'String', 'Folder of the batch log files', RANDOM_BYTES(8)),
  (1060, 'Batch', 'BatchEventLogComputerName', '.', 'String', 'Computer of the batch event log', RANDOM_BYTES(8)),
  (1070, 'Batch', 'BatchEventLogName', 'ADFBatch', 'String', 'Event log of the batch', RANDOM_BYTES(8)),
  (1080, 'Batch', 'BatchEventLogSource', 'ADFBatchExecute', 'String', 'Event source of the batch', RANDOM_BYTES(8));
