-- The SystemDatabase of GalneTo ADF for MariaDB: its tables, the stored procedures that the core
-- business objects call, and the system parameters they read.
--
-- Procedures take their parameters by the names the code gives them (less the @). Inside them,
-- columns are named through their table's alias, since a parameter named like a column would
-- otherwise be read in its place. A row's RowVersion changes on every insert and update; an
-- update or delete that gives an older RowVersion than the row's is refused.
--
-- Every procedure that reads or changes the data logs its call in SystemLog (its name, the user
-- it was called for and its time in milliseconds) when a SystemLogControl row names that
-- procedure (or "All Stored Procedures") and that user (or "All Users"); the timings are read
-- from there.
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

-- The report catalogue: a report's category is its path of names separated by ";".
CREATE TABLE SystemReport (
  SystemReportID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  ReportCategory VARCHAR(500) NOT NULL,
  ReportName VARCHAR(256) NOT NULL,
  ReportServerURL VARCHAR(500) NOT NULL,
  ReportPath VARCHAR(500) NOT NULL,
  ReportDescription VARCHAR(1000) NOT NULL,
  ReportImageURL VARCHAR(500) NOT NULL,
  TargetURL VARCHAR(500) NOT NULL,
  SystemReportIDforCounterpartySearch INT NOT NULL,
  SystemReportIDforCounterpartyGroupSearch INT NOT NULL,
  SystemReportIDforFacilitySearch INT NOT NULL,
  SystemReportIDforCollateralSearch INT NOT NULL,
  ShowCustomParameterPromptToolBar BOOLEAN NOT NULL,
  Active BOOLEAN NOT NULL,
  SortOrder INT NOT NULL,
  RowVersion BINARY(8) NOT NULL
);

CREATE TABLE SystemReportParameter (
  SystemReportParameterID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  SystemReportID INT NOT NULL,
  ParameterName VARCHAR(128) NOT NULL,
  Visible BOOLEAN NOT NULL,
  DisplayName VARCHAR(256) NOT NULL,
  SystemReportParameterType VARCHAR(128) NOT NULL,
  DataSourceClassName VARCHAR(256) NOT NULL,
  SystemUserSettingTypeID INT NOT NULL,
  DefaultValue VARCHAR(500) NOT NULL,
  RowVersion BINARY(8) NOT NULL,
  FOREIGN KEY (SystemReportID) REFERENCES SystemReport (SystemReportID) ON DELETE CASCADE
);

CREATE TABLE SystemRole (
  SystemRoleID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  Name VARCHAR(128) NOT NULL,
  Status SMALLINT NOT NULL,
  LdapDescription VARCHAR(256) NOT NULL,
  LdapPath VARCHAR(500) NOT NULL,
  Active BOOLEAN NOT NULL,
  RowVersion BINARY(8) NOT NULL
);

-- The users, as the directory gives them (read only here).
CREATE TABLE SystemUser (
  GlobalStaffID INT NOT NULL PRIMARY KEY,
  UserID VARCHAR(128) NOT NULL,
  Email VARCHAR(256) NOT NULL,
  FirstName VARCHAR(128) NOT NULL,
  LastName VARCHAR(128) NOT NULL,
  EmployeeType VARCHAR(64) NOT NULL,
  Division VARCHAR(128) NOT NULL,
  CostCentre VARCHAR(64) NOT NULL,
  Region VARCHAR(64) NOT NULL,
  Country VARCHAR(64) NOT NULL,
  Department VARCHAR(128) NOT NULL,
  Unit VARCHAR(128) NOT NULL,
  JobRole VARCHAR(128) NOT NULL,
  FullName VARCHAR(256) NOT NULL,
  GCIS2ID INT NOT NULL,
  RowVersion BINARY(8) NOT NULL
);

CREATE TABLE SystemRoleUser (
  SystemRoleID INT NOT NULL,
  GlobalStaffID INT NOT NULL,
  RowVersion BINARY(8) NOT NULL,
  PRIMARY KEY (SystemRoleID, GlobalStaffID),
  FOREIGN KEY (SystemRoleID) REFERENCES SystemRole (SystemRoleID) ON DELETE CASCADE
);

-- The catalogue of this database's stored procedures, each with a number of its own.
CREATE TABLE SystemStoredProcedure (
  id INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  name VARCHAR(128) NOT NULL UNIQUE
);

-- The call log: a procedure's calls (StoredProcedureName) or a report's runs (ReportName).
CREATE TABLE SystemLog (
  SystemLogID INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
  StoredProcedureName VARCHAR(128) NULL,
  ReportName VARCHAR(256) NULL,
  UserName VARCHAR(256) NOT NULL,
  ElapsedTimeInMilliSeconds INT NOT NULL,
  LoggedAt DATETIME NOT NULL
);

-- Each user's column layout of each report grid: its columns in their order.
CREATE TABLE SystemGridViewColumn (
  UserName VARCHAR(256) NOT NULL,
  GridViewName VARCHAR(128) NOT NULL,
  Ordinal INT NOT NULL,
  Name VARCHAR(256) NOT NULL,
  DataField VARCHAR(256) NULL,
  IsVisible BIT NOT NULL,
  ColumnWidth VARCHAR(20) NOT NULL,
  PRIMARY KEY (UserName, GridViewName, Ordinal)
);

DELIMITER //

-- Logs a call that began at Started when the log controls ask for it.
CREATE PROCEDURE pSystemLogCall(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN Started DATETIME(6))
BEGIN
  IF EXISTS (SELECT 1 FROM SystemLogControl c
             WHERE c.StoredProcedureName IN (StoredProcedureName, 'All Stored Procedures') AND c.UserName IN (UserName, 'All Users')) THEN
    INSERT INTO SystemLog (StoredProcedureName, UserName, ElapsedTimeInMilliSeconds, LoggedAt)
    VALUES (StoredProcedureName, UserName, TIMESTAMPDIFF(MICROSECOND, Started, NOW(6)) DIV 1000, NOW());
  END IF;
END //

-- Refuses a change made from an older RowVersion than the row's.
CREATE PROCEDURE pSystemRowVersionCheck(IN Changed INT)
BEGIN
  IF Changed = 0 THEN
    SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'The row has been changed or deleted by another user since it was read.';
  END IF;
END //

CREATE PROCEDURE pSystemParameterReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT p.SystemParameterID, p.Component, p.Name, p.Value, p.DataType, p.Description, p.RowVersion
  FROM SystemParameter p ORDER BY p.SystemParameterID;
  CALL pSystemLogCall('pSystemParameterReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemParameterRead(IN SystemParameterID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT p.SystemParameterID, p.Component, p.Name, p.Value, p.DataType, p.Description, p.RowVersion
  FROM SystemParameter p WHERE p.SystemParameterID = SystemParameterID;
  CALL pSystemLogCall('pSystemParameterRead', UserName, Started);
END //

CREATE PROCEDURE pSystemParameterUpdate(IN SystemParameterID INT, IN `Value` VARCHAR(250), IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemParameter p SET p.Value = `Value`, p.RowVersion = NewVersion
  WHERE p.SystemParameterID = SystemParameterID AND p.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemParameterUpdate', UserName, Started);
END //

CREATE PROCEDURE pSystemApplicationReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT a.SystemApplicationID, a.Name, a.Description, a.TargetURL, a.ImageURL, a.Active, a.SortOrder, a.RowVersion
  FROM SystemApplication a ORDER BY a.SortOrder, a.SystemApplicationID;
  CALL pSystemLogCall('pSystemApplicationReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemApplicationRead(IN SystemApplicationID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT a.SystemApplicationID, a.Name, a.Description, a.TargetURL, a.ImageURL, a.Active, a.SortOrder, a.RowVersion
  FROM SystemApplication a WHERE a.SystemApplicationID = SystemApplicationID;
  CALL pSystemLogCall('pSystemApplicationRead', UserName, Started);
END //

CREATE PROCEDURE pSystemApplicationInsert(OUT SystemApplicationID INT, IN Name VARCHAR(100), IN Description VARCHAR(500),
  IN TargetURL VARCHAR(500), IN ImageURL VARCHAR(500), IN Active BOOLEAN, IN SortOrder INT, IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemApplication (Name, Description, TargetURL, ImageURL, Active, SortOrder, RowVersion)
  VALUES (Name, Description, TargetURL, ImageURL, Active, SortOrder, RowVersion);
  SET SystemApplicationID = LAST_INSERT_ID();
  CALL pSystemLogCall('pSystemApplicationInsert', UserName, Started);
END //

CREATE PROCEDURE pSystemApplicationUpdate(IN SystemApplicationID INT, IN Name VARCHAR(100), IN Description VARCHAR(500),
  IN TargetURL VARCHAR(500), IN ImageURL VARCHAR(500), IN Active BOOLEAN, IN SortOrder INT, IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemApplication a SET a.Name = Name, a.Description = Description, a.TargetURL = TargetURL, a.ImageURL = ImageURL,
    a.Active = Active, a.SortOrder = SortOrder, a.RowVersion = NewVersion
  WHERE a.SystemApplicationID = SystemApplicationID AND a.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemApplicationUpdate', UserName, Started);
END //

CREATE PROCEDURE pSystemApplicationDelete(IN SystemApplicationID INT, IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE a FROM SystemApplication a WHERE a.SystemApplicationID = SystemApplicationID AND a.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  CALL pSystemLogCall('pSystemApplicationDelete', UserName, Started);
END //

CREATE PROCEDURE pSystemAuditControlReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT c.TableName, c.AuditInsertIndicator, c.AuditUpdateIndicator, c.AuditDeleteIndicator, c.DaysToKeep, c.RowVersion
  FROM SystemAuditControl c ORDER BY c.TableName;
  CALL pSystemLogCall('pSystemAuditControlReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemAuditControlRead(IN TableName VARCHAR(128), IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT c.TableName, c.AuditInsertIndicator, c.AuditUpdateIndicator, c.AuditDeleteIndicator, c.DaysToKeep, c.RowVersion
  FROM SystemAuditControl c WHERE c.TableName = TableName;
  CALL pSystemLogCall('pSystemAuditControlRead', UserName, Started);
END //

CREATE PROCEDURE pSystemAuditControlInsert(IN TableName VARCHAR(128), IN AuditInsertIndicator BOOLEAN, IN AuditUpdateIndicator BOOLEAN,
  IN AuditDeleteIndicator BOOLEAN, IN DaysToKeep INT, IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemAuditControl (TableName, AuditInsertIndicator, AuditUpdateIndicator, AuditDeleteIndicator, DaysToKeep, RowVersion)
  VALUES (TableName, AuditInsertIndicator, AuditUpdateIndicator, AuditDeleteIndicator, DaysToKeep, RowVersion);
  CALL pSystemLogCall('pSystemAuditControlInsert', UserName, Started);
END //

CREATE PROCEDURE pSystemAuditControlUpdate(IN TableName VARCHAR(128), IN AuditInsertIndicator BOOLEAN, IN AuditUpdateIndicator BOOLEAN,
  IN AuditDeleteIndicator BOOLEAN, IN DaysToKeep INT, IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemAuditControl c SET c.AuditInsertIndicator = AuditInsertIndicator, c.AuditUpdateIndicator = AuditUpdateIndicator,
    c.AuditDeleteIndicator = AuditDeleteIndicator, c.DaysToKeep = DaysToKeep, c.RowVersion = NewVersion
  WHERE c.TableName = TableName AND c.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemAuditControlUpdate', UserName, Started);
END //

CREATE PROCEDURE pSystemAuditControlDelete(IN TableName VARCHAR(128), IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE c FROM SystemAuditControl c WHERE c.TableName = TableName AND c.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  CALL pSystemLogCall('pSystemAuditControlDelete', UserName, Started);
END //

CREATE PROCEDURE pSystemLogControlReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l ORDER BY l.StoredProcedureName, l.UserName;
  CALL pSystemLogCall('pSystemLogControlReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemLogControlReadByStoredProcedureName(IN StoredProcedureName VARCHAR(128), IN SystemUserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l
  WHERE l.StoredProcedureName = StoredProcedureName ORDER BY l.UserName;
  CALL pSystemLogCall('pSystemLogControlReadByStoredProcedureName', SystemUserName, Started);
END //

CREATE PROCEDURE pSystemLogControlReadByUserName(IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l
  WHERE l.UserName = UserName ORDER BY l.StoredProcedureName;
  CALL pSystemLogCall('pSystemLogControlReadByUserName', SystemUserName, Started);
END //

CREATE PROCEDURE pSystemLogControlRead(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.StoredProcedureName, l.UserName, l.RowVersion FROM SystemLogControl l
  WHERE l.StoredProcedureName = StoredProcedureName AND l.UserName = UserName;
  CALL pSystemLogCall('pSystemLogControlRead', SystemUserName, Started);
END //

CREATE PROCEDURE pSystemLogControlInsert(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemLogControl (StoredProcedureName, UserName, RowVersion) VALUES (StoredProcedureName, UserName, RowVersion);
  CALL pSystemLogCall('pSystemLogControlInsert', SystemUserName, Started);
END //

CREATE PROCEDURE pSystemLogControlUpdate(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemLogControl l SET l.RowVersion = NewVersion
  WHERE l.StoredProcedureName = StoredProcedureName AND l.UserName = UserName AND l.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemLogControlUpdate', SystemUserName, Started);
END //

CREATE PROCEDURE pSystemLogControlDelete(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256), IN SystemUserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE l FROM SystemLogControl l
  WHERE l.StoredProcedureName = StoredProcedureName AND l.UserName = UserName AND l.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  CALL pSystemLogCall('pSystemLogControlDelete', SystemUserName, Started);
END //

CREATE PROCEDURE pSystemReportReadAll(IN PageNumber INT, IN RecordsPerPage VARCHAR(10), IN UserName VARCHAR(256))
BEGIN
  DECLARE PageSize INT DEFAULT CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Skipped INT DEFAULT (GREATEST(PageNumber, 1) - 1) * CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT r.SystemReportID, r.ReportCategory, r.ReportName, r.ReportServerURL, r.ReportPath, r.ReportDescription, r.ReportImageURL, r.TargetURL,
    r.SystemReportIDforCounterpartySearch, r.SystemReportIDforCounterpartyGroupSearch, r.SystemReportIDforFacilitySearch, r.SystemReportIDforCollateralSearch,
    r.ShowCustomParameterPromptToolBar, r.Active, r.SortOrder, r.RowVersion,
    (SELECT COUNT(*) FROM SystemReport) AS NumberOfRecords
  FROM SystemReport r ORDER BY r.SortOrder, r.SystemReportID LIMIT Skipped, PageSize;
  CALL pSystemLogCall('pSystemReportReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemReportRead(IN SystemReportID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT r.SystemReportID, r.ReportCategory, r.ReportName, r.ReportServerURL, r.ReportPath, r.ReportDescription, r.ReportImageURL, r.TargetURL,
    r.SystemReportIDforCounterpartySearch, r.SystemReportIDforCounterpartyGroupSearch, r.SystemReportIDforFacilitySearch, r.SystemReportIDforCollateralSearch,
    r.ShowCustomParameterPromptToolBar, r.Active, r.SortOrder, r.RowVersion, 1 AS NumberOfRecords
  FROM SystemReport r WHERE r.SystemReportID = SystemReportID;
  CALL pSystemLogCall('pSystemReportRead', UserName, Started);
END //

CREATE PROCEDURE pSystemReportInsert(OUT SystemReportID INT, IN ReportCategory VARCHAR(500), IN ReportName VARCHAR(256), IN ReportServerURL VARCHAR(500), IN ReportPath VARCHAR(500),
  IN ReportDescription VARCHAR(1000), IN ReportImageURL VARCHAR(500), IN TargetURL VARCHAR(500), IN SystemReportIDforCounterpartySearch INT,
  IN SystemReportIDforCounterpartyGroupSearch INT, IN SystemReportIDforFacilitySearch INT, IN SystemReportIDforCollateralSearch INT,
  IN ShowCustomParameterPromptToolBar BOOLEAN, IN Active BOOLEAN, IN SortOrder INT, IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemReport (ReportCategory, ReportName, ReportServerURL, ReportPath, ReportDescription, ReportImageURL, TargetURL,
    SystemReportIDforCounterpartySearch, SystemReportIDforCounterpartyGroupSearch, SystemReportIDforFacilitySearch, SystemReportIDforCollateralSearch,
    ShowCustomParameterPromptToolBar, Active, SortOrder, RowVersion)
  VALUES (ReportCategory, ReportName, ReportServerURL, ReportPath, ReportDescription, ReportImageURL, TargetURL,
    SystemReportIDforCounterpartySearch, SystemReportIDforCounterpartyGroupSearch, SystemReportIDforFacilitySearch, SystemReportIDforCollateralSearch,
    ShowCustomParameterPromptToolBar, Active, SortOrder, RowVersion);
  SET SystemReportID = LAST_INSERT_ID();
  CALL pSystemLogCall('pSystemReportInsert', UserName, Started);
END //

CREATE PROCEDURE pSystemReportUpdate(IN SystemReportID INT, IN ReportCategory VARCHAR(500), IN ReportName VARCHAR(256), IN ReportServerURL VARCHAR(500), IN ReportPath VARCHAR(500),
  IN ReportDescription VARCHAR(1000), IN ReportImageURL VARCHAR(500), IN TargetURL VARCHAR(500), IN SystemReportIDforCounterpartySearch INT,
  IN SystemReportIDforCounterpartyGroupSearch INT, IN SystemReportIDforFacilitySearch INT, IN SystemReportIDforCollateralSearch INT,
  IN ShowCustomParameterPromptToolBar BOOLEAN, IN Active BOOLEAN, IN SortOrder INT, IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemReport r SET r.ReportCategory = ReportCategory, r.ReportName = ReportName, r.ReportServerURL = ReportServerURL,
    r.ReportPath = ReportPath, r.ReportDescription = ReportDescription, r.ReportImageURL = ReportImageURL, r.TargetURL = TargetURL,
    r.SystemReportIDforCounterpartySearch = SystemReportIDforCounterpartySearch, r.SystemReportIDforCounterpartyGroupSearch = SystemReportIDforCounterpartyGroupSearch,
    r.SystemReportIDforFacilitySearch = SystemReportIDforFacilitySearch, r.SystemReportIDforCollateralSearch = SystemReportIDforCollateralSearch,
    r.ShowCustomParameterPromptToolBar = ShowCustomParameterPromptToolBar, r.Active = Active, r.SortOrder = SortOrder, r.RowVersion = NewVersion
  WHERE r.SystemReportID = SystemReportID AND r.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemReportUpdate', UserName, Started);
END //

CREATE PROCEDURE pSystemReportDelete(IN SystemReportID INT, IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE r FROM SystemReport r WHERE r.SystemReportID = SystemReportID AND r.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  CALL pSystemLogCall('pSystemReportDelete', UserName, Started);
END //

CREATE PROCEDURE pSystemReportReadAllCategory(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT r.ReportCategory, MIN(r.SortOrder) AS Sorting FROM SystemReport r WHERE r.Active GROUP BY r.ReportCategory;
  CALL pSystemLogCall('pSystemReportReadAllCategory', UserName, Started);
END //

CREATE PROCEDURE pSystemReportParameterReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT p.SystemReportParameterID, p.SystemReportID, p.ParameterName, p.Visible, p.DisplayName, p.SystemReportParameterType, p.DataSourceClassName,
    p.SystemUserSettingTypeID, p.DefaultValue, p.RowVersion
  FROM SystemReportParameter p ORDER BY p.SystemReportID, p.SystemReportParameterID;
  CALL pSystemLogCall('pSystemReportParameterReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemReportParameterReadBySystemReportID(IN SystemReportID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT p.SystemReportParameterID, p.SystemReportID, p.ParameterName, p.Visible, p.DisplayName, p.SystemReportParameterType, p.DataSourceClassName,
    p.SystemUserSettingTypeID, p.DefaultValue, p.RowVersion
  FROM SystemReportParameter p WHERE p.SystemReportID = SystemReportID ORDER BY p.SystemReportParameterID;
  CALL pSystemLogCall('pSystemReportParameterReadBySystemReportID', UserName, Started);
END //

CREATE PROCEDURE pSystemReportParameterRead(IN SystemReportParameterID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT p.SystemReportParameterID, p.SystemReportID, p.ParameterName, p.Visible, p.DisplayName, p.SystemReportParameterType, p.DataSourceClassName,
    p.SystemUserSettingTypeID, p.DefaultValue, p.RowVersion
  FROM SystemReportParameter p WHERE p.SystemReportParameterID = SystemReportParameterID;
  CALL pSystemLogCall('pSystemReportParameterRead', UserName, Started);
END //

CREATE PROCEDURE pSystemReportParameterInsert(OUT SystemReportParameterID INT, IN SystemReportID INT, IN ParameterName VARCHAR(128), IN Visible BOOLEAN, IN DisplayName VARCHAR(256),
  IN SystemReportParameterType VARCHAR(128), IN DataSourceClassName VARCHAR(256), IN SystemUserSettingTypeID INT, IN DefaultValue VARCHAR(500),
  IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemReportParameter (SystemReportID, ParameterName, Visible, DisplayName, SystemReportParameterType, DataSourceClassName,
    SystemUserSettingTypeID, DefaultValue, RowVersion)
  VALUES (SystemReportID, ParameterName, Visible, DisplayName, SystemReportParameterType, DataSourceClassName, SystemUserSettingTypeID, DefaultValue, RowVersion);
  SET SystemReportParameterID = LAST_INSERT_ID();
  CALL pSystemLogCall('pSystemReportParameterInsert', UserName, Started);
END //

CREATE PROCEDURE pSystemReportParameterUpdate(IN SystemReportParameterID INT, IN SystemReportID INT, IN ParameterName VARCHAR(128), IN Visible BOOLEAN, IN DisplayName VARCHAR(256),
  IN SystemReportParameterType VARCHAR(128), IN DataSourceClassName VARCHAR(256), IN SystemUserSettingTypeID INT, IN DefaultValue VARCHAR(500),
  IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemReportParameter p SET p.SystemReportID = SystemReportID, p.ParameterName = ParameterName, p.Visible = Visible,
    p.DisplayName = DisplayName, p.SystemReportParameterType = SystemReportParameterType, p.DataSourceClassName = DataSourceClassName,
    p.SystemUserSettingTypeID = SystemUserSettingTypeID, p.DefaultValue = DefaultValue, p.RowVersion = NewVersion
  WHERE p.SystemReportParameterID = SystemReportParameterID AND p.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemReportParameterUpdate', UserName, Started);
END //

CREATE PROCEDURE pSystemReportParameterDelete(IN SystemReportParameterID INT, IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE p FROM SystemReportParameter p WHERE p.SystemReportParameterID = SystemReportParameterID AND p.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  CALL pSystemLogCall('pSystemReportParameterDelete', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT o.SystemRoleID, o.Name, o.Status, o.LdapDescription, o.LdapPath, o.Active, o.RowVersion FROM SystemRole o ORDER BY o.Name;
  CALL pSystemLogCall('pSystemRoleReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleReadByGlobalStaffID(IN GlobalStaffID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT o.SystemRoleID, o.Name, o.Status, o.LdapDescription, o.LdapPath, o.Active, o.RowVersion FROM SystemRole o
  JOIN SystemRoleUser ru ON ru.SystemRoleID = o.SystemRoleID WHERE ru.GlobalStaffID = GlobalStaffID ORDER BY o.Name;
  CALL pSystemLogCall('pSystemRoleReadByGlobalStaffID', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleRead(IN SystemRoleID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT o.SystemRoleID, o.Name, o.Status, o.LdapDescription, o.LdapPath, o.Active, o.RowVersion FROM SystemRole o WHERE o.SystemRoleID = SystemRoleID;
  CALL pSystemLogCall('pSystemRoleRead', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleInsert(OUT SystemRoleID INT, IN Name VARCHAR(128), IN Status SMALLINT, IN LdapDescription VARCHAR(256), IN LdapPath VARCHAR(500), IN Active BOOLEAN, IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemRole (Name, Status, LdapDescription, LdapPath, Active, RowVersion) VALUES (Name, Status, LdapDescription, LdapPath, Active, RowVersion);
  SET SystemRoleID = LAST_INSERT_ID();
  CALL pSystemLogCall('pSystemRoleInsert', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUpdate(IN SystemRoleID INT, IN Name VARCHAR(128), IN Status SMALLINT, IN LdapDescription VARCHAR(256), IN LdapPath VARCHAR(500), IN Active BOOLEAN, IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemRole o SET o.Name = Name, o.Status = Status, o.LdapDescription = LdapDescription, o.LdapPath = LdapPath, o.Active = Active,
    o.RowVersion = NewVersion
  WHERE o.SystemRoleID = SystemRoleID AND o.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemRoleUpdate', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleDelete(IN SystemRoleID INT, IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE o FROM SystemRole o WHERE o.SystemRoleID = SystemRoleID AND o.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  CALL pSystemLogCall('pSystemRoleDelete', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUserReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT ru.SystemRoleID, ru.GlobalStaffID, ru.RowVersion FROM SystemRoleUser ru ORDER BY ru.SystemRoleID, ru.GlobalStaffID;
  CALL pSystemLogCall('pSystemRoleUserReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUserReadBySystemRoleID(IN SystemRoleID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT ru.SystemRoleID, ru.GlobalStaffID, ru.RowVersion FROM SystemRoleUser ru WHERE ru.SystemRoleID = SystemRoleID ORDER BY ru.GlobalStaffID;
  CALL pSystemLogCall('pSystemRoleUserReadBySystemRoleID', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUserReadByGlobalStaffID(IN GlobalStaffID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT ru.SystemRoleID, ru.GlobalStaffID, ru.RowVersion FROM SystemRoleUser ru WHERE ru.GlobalStaffID = GlobalStaffID ORDER BY ru.SystemRoleID;
  CALL pSystemLogCall('pSystemRoleUserReadByGlobalStaffID', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUserRead(IN SystemRoleID INT, IN GlobalStaffID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT ru.SystemRoleID, ru.GlobalStaffID, ru.RowVersion FROM SystemRoleUser ru
  WHERE ru.SystemRoleID = SystemRoleID AND ru.GlobalStaffID = GlobalStaffID;
  CALL pSystemLogCall('pSystemRoleUserRead', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUserInsert(IN SystemRoleID INT, IN GlobalStaffID INT, IN UserName VARCHAR(256), OUT RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SET RowVersion = RANDOM_BYTES(8);
  INSERT INTO SystemRoleUser (SystemRoleID, GlobalStaffID, RowVersion) VALUES (SystemRoleID, GlobalStaffID, RowVersion);
  CALL pSystemLogCall('pSystemRoleUserInsert', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUserUpdate(IN SystemRoleID INT, IN GlobalStaffID INT, IN UserName VARCHAR(256), INOUT RowVersion BINARY(8))
BEGIN
  DECLARE NewVersion BINARY(8) DEFAULT RANDOM_BYTES(8);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  UPDATE SystemRoleUser ru SET ru.RowVersion = NewVersion
  WHERE ru.SystemRoleID = SystemRoleID AND ru.GlobalStaffID = GlobalStaffID AND ru.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  SET RowVersion = NewVersion;
  CALL pSystemLogCall('pSystemRoleUserUpdate', UserName, Started);
END //

CREATE PROCEDURE pSystemRoleUserDelete(IN SystemRoleID INT, IN GlobalStaffID INT, IN UserName VARCHAR(256), IN RowVersion BINARY(8))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE ru FROM SystemRoleUser ru WHERE ru.SystemRoleID = SystemRoleID AND ru.GlobalStaffID = GlobalStaffID AND ru.RowVersion = RowVersion;
  CALL pSystemRowVersionCheck(ROW_COUNT());
  CALL pSystemLogCall('pSystemRoleUserDelete', UserName, Started);
END //

CREATE PROCEDURE pSystemUserReadAll(IN PageNumber INT, IN RecordsPerPage VARCHAR(10), IN UserName VARCHAR(256))
BEGIN
  DECLARE PageSize INT DEFAULT CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Skipped INT DEFAULT (GREATEST(PageNumber, 1) - 1) * CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT u.GlobalStaffID, u.UserID, u.Email, u.FirstName, u.LastName, u.EmployeeType, u.Division, u.CostCentre, u.Region, u.Country, u.Department,
    u.Unit, u.JobRole, u.FullName, u.GCIS2ID, u.RowVersion,
    (SELECT COUNT(*) FROM SystemUser) AS NumberOfRecords
  FROM SystemUser u ORDER BY u.FullName, u.GlobalStaffID LIMIT Skipped, PageSize;
  CALL pSystemLogCall('pSystemUserReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemUserRead(IN GlobalStaffID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT u.GlobalStaffID, u.UserID, u.Email, u.FirstName, u.LastName, u.EmployeeType, u.Division, u.CostCentre, u.Region, u.Country, u.Department,
    u.Unit, u.JobRole, u.FullName, u.GCIS2ID, u.RowVersion, 1 AS NumberOfRecords FROM SystemUser u WHERE u.GlobalStaffID = GlobalStaffID;
  CALL pSystemLogCall('pSystemUserRead', UserName, Started);
END //

CREATE PROCEDURE pSystemUserReadBySystemRoleID(IN SystemRoleID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT u.GlobalStaffID, u.UserID, u.Email, u.FirstName, u.LastName, u.EmployeeType, u.Division, u.CostCentre, u.Region, u.Country, u.Department,
    u.Unit, u.JobRole, u.FullName, u.GCIS2ID, u.RowVersion,
    (SELECT COUNT(*) FROM SystemRoleUser c WHERE c.SystemRoleID = SystemRoleID) AS NumberOfRecords
  FROM SystemUser u JOIN SystemRoleUser ru ON ru.GlobalStaffID = u.GlobalStaffID
  WHERE ru.SystemRoleID = SystemRoleID ORDER BY u.FullName, u.GlobalStaffID;
  CALL pSystemLogCall('pSystemUserReadBySystemRoleID', UserName, Started);
END //

CREATE PROCEDURE pSystemReportTimingReadAll(IN PageNumber INT, IN RecordsPerPage VARCHAR(10), IN UserName VARCHAR(256))
BEGIN
  DECLARE PageSize INT DEFAULT CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Skipped INT DEFAULT (GREATEST(PageNumber, 1) - 1) * CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.ReportName, CAST(AVG(l.ElapsedTimeInMilliSeconds) AS SIGNED) AS ElapsedTimeInMilliSeconds, COUNT(*) AS NumberOfCalls,
    (SELECT COUNT(DISTINCT c.ReportName) FROM SystemLog c) AS NumberOfRecords
  FROM SystemLog l WHERE l.ReportName IS NOT NULL GROUP BY l.ReportName ORDER BY l.ReportName LIMIT Skipped, PageSize;
  CALL pSystemLogCall('pSystemReportTimingReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemReportTimingRead(IN ReportName VARCHAR(256), IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.ReportName, CAST(AVG(l.ElapsedTimeInMilliSeconds) AS SIGNED) AS ElapsedTimeInMilliSeconds, COUNT(*) AS NumberOfCalls, 1 AS NumberOfRecords
  FROM SystemLog l WHERE l.ReportName = ReportName GROUP BY l.ReportName;
  CALL pSystemLogCall('pSystemReportTimingRead', UserName, Started);
END //

CREATE PROCEDURE pSystemStoredProcedureTimingReadAll(IN PageNumber INT, IN RecordsPerPage VARCHAR(10), IN UserName VARCHAR(256))
BEGIN
  DECLARE PageSize INT DEFAULT CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Skipped INT DEFAULT (GREATEST(PageNumber, 1) - 1) * CAST(RecordsPerPage AS UNSIGNED);
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.StoredProcedureName, CAST(AVG(l.ElapsedTimeInMilliSeconds) AS SIGNED) AS ElapsedTimeInMilliSeconds, COUNT(*) AS NumberOfCalls,
    (SELECT COUNT(DISTINCT c.StoredProcedureName) FROM SystemLog c) AS NumberOfRecords
  FROM SystemLog l WHERE l.StoredProcedureName IS NOT NULL GROUP BY l.StoredProcedureName ORDER BY l.StoredProcedureName LIMIT Skipped, PageSize;
  CALL pSystemLogCall('pSystemStoredProcedureTimingReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemStoredProcedureTimingRead(IN StoredProcedureName VARCHAR(128), IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT l.StoredProcedureName, CAST(AVG(l.ElapsedTimeInMilliSeconds) AS SIGNED) AS ElapsedTimeInMilliSeconds, COUNT(*) AS NumberOfCalls, 1 AS NumberOfRecords
  FROM SystemLog l WHERE l.StoredProcedureName = StoredProcedureName GROUP BY l.StoredProcedureName;
  CALL pSystemLogCall('pSystemStoredProcedureTimingRead', UserName, Started);
END //

CREATE PROCEDURE pSystemLogDeleteByReportName(IN ReportName VARCHAR(256), IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE l FROM SystemLog l WHERE l.ReportName = ReportName;
  CALL pSystemLogCall('pSystemLogDeleteByReportName', UserName, Started);
END //

CREATE PROCEDURE pSystemLogDeleteByStoredProcedureName(IN StoredProcedureNameIn VARCHAR(128), IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE l FROM SystemLog l WHERE l.StoredProcedureName = StoredProcedureNameIn;
  CALL pSystemLogCall('pSystemLogDeleteByStoredProcedureName', UserName, Started);
END //

-- The catalogue takes in the procedures that are new since it was last read.
CREATE PROCEDURE pSystemStoredProcedureReadAll(IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  INSERT IGNORE INTO SystemStoredProcedure (name)
    SELECT r.ROUTINE_NAME FROM information_schema.ROUTINES r WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_TYPE = 'PROCEDURE' ORDER BY r.ROUTINE_NAME;
  SELECT s.name, s.id FROM SystemStoredProcedure s ORDER BY s.name;
  CALL pSystemLogCall('pSystemStoredProcedureReadAll', UserName, Started);
END //

CREATE PROCEDURE pSystemStoredProcedureRead(IN ID INT, IN UserName VARCHAR(256))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT s.name, s.id FROM SystemStoredProcedure s WHERE s.id = ID;
  CALL pSystemLogCall('pSystemStoredProcedureRead', UserName, Started);
END //

CREATE PROCEDURE pSystemGridViewColumnRead(IN UserName VARCHAR(256), IN GridViewName VARCHAR(128))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  SELECT c.Name, c.DataField, c.IsVisible, c.ColumnWidth FROM SystemGridViewColumn c
  WHERE c.UserName = UserName AND c.GridViewName = GridViewName ORDER BY c.Ordinal;
  CALL pSystemLogCall('pSystemGridViewColumnRead', UserName, Started);
END //

CREATE PROCEDURE pSystemGridViewColumnInsert(IN UserName VARCHAR(256), IN GridViewName VARCHAR(128), IN Ordinal INT,
  IN Name VARCHAR(256), IN DataField VARCHAR(256), IN IsVisible BIT, IN ColumnWidth VARCHAR(20))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  INSERT INTO SystemGridViewColumn (UserName, GridViewName, Ordinal, Name, DataField, IsVisible, ColumnWidth)
  VALUES (UserName, GridViewName, Ordinal, Name, DataField, IsVisible, ColumnWidth);
  CALL pSystemLogCall('pSystemGridViewColumnInsert', UserName, Started);
END //

CREATE PROCEDURE pSystemGridViewColumnDelete(IN UserName VARCHAR(256), IN GridViewName VARCHAR(128))
BEGIN
  DECLARE Started DATETIME(6) DEFAULT NOW(6);
  DELETE c FROM SystemGridViewColumn c WHERE c.UserName = UserName AND c.GridViewName = GridViewName;
  CALL pSystemLogCall('pSystemGridViewColumnDelete', UserName, Started);
END //

DELIMITER ;

-- The system parameters, pointing at this machine: the mail server, the log folders of the runs
-- here (/tmp/adf/logs/Batch and /tmp/adf/logs/Web) and the local event logs (".").
INSERT INTO SystemParameter (SystemParameterID, Component, Name, Value, DataType, Description, RowVersion) VALUES
  (100, 'LDAP', 'LDAPDirectory', 'LDAP://127.0.0.1', 'String', 'Directory that the users come from', RANDOM_BYTES(8)),
  (110, 'LDAP', 'LDAPUserID', 'adf', 'String', 'User that reads the directory', RANDOM_BYTES(8)),
  (120, 'LDAP', 'LDAPUserPassword', 'adf', 'String', 'Password of that user', RANDOM_BYTES(8)),
  (500, 'Cache', 'CacheEnabled', 'FALSE', 'Boolean', 'Whether lists are cached', RANDOM_BYTES(8)),
  (501, 'Cache', 'CacheLastClearDate', '2026-01-01', 'String', 'When the cache was last cleared', RANDOM_BYTES(8)),
  (510, 'Website', 'WebsiteHomePage', '~/Default.aspx', 'String', 'Home page of the website', RANDOM_BYTES(8)),
  (600, 'Website', 'ApplicationLogUNC', '/tmp/adf/logs/Web', 'String', 'Folder of the website''s log files', RANDOM_BYTES(8)),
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
  (1050, 'Batch', 'BatchExecuteLogUNC', '/tmp/adf/logs/Batch', 'String', 'Folder of the batch log files', RANDOM_BYTES(8)),
  (1060, 'Batch', 'BatchEventLogComputerName', '.', 'String', 'Computer of the batch event log', RANDOM_BYTES(8)),
  (1070, 'Batch', 'BatchEventLogName', 'ADFBatch', 'String', 'Event log of the batch', RANDOM_BYTES(8)),
  (1080, 'Batch', 'BatchEventLogSource', 'ADFBatchExecute', 'String', 'Event source of the batch', RANDOM_BYTES(8));
