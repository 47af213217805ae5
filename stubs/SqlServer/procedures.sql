-- Part of the SQL Server stand-in: the tables (created in every database when it is first opened) and the
-- stored procedures that the back end calls, in SQLite's SQL over @parameters (a parameter not sent is NULL;
-- the last result set goes back). A section runs to the next "-- TABLE" or "-- PROCEDURE" line.
-- TABLE sysjobs
CREATE TABLE IF NOT EXISTS sysjobs (job_id INTEGER PRIMARY KEY, name NVARCHAR(128) NOT NULL UNIQUE, enabled INT, description NVARCHAR(512), category_name NVARCHAR(128), date_created DATETIME, date_modified DATETIME);
-- TABLE sysjobsteps
CREATE TABLE IF NOT EXISTS sysjobsteps (job_id INT NOT NULL, step_id INT NOT NULL, step_name NVARCHAR(128), subsystem NVARCHAR(40), command NVARCHAR(4000), on_success_action INT, on_fail_action INT, server NVARCHAR(30), PRIMARY KEY (job_id, step_id));
-- TABLE sysschedules
CREATE TABLE IF NOT EXISTS sysschedules (schedule_id INTEGER PRIMARY KEY, name NVARCHAR(128) NOT NULL UNIQUE, enabled INT, freq_type INT, freq_interval INT, freq_subday_type INT, freq_subday_interval INT, freq_relative_interval INT, freq_recurrence_factor INT, active_start_date INT, active_end_date INT, active_start_time INT, active_end_time INT, date_created DATETIME, date_modified DATETIME);
-- TABLE sysjobschedules
CREATE TABLE IF NOT EXISTS sysjobschedules (job_id INT NOT NULL, schedule_id INT NOT NULL, PRIMARY KEY (job_id, schedule_id));
-- TABLE sysjobhistory
CREATE TABLE IF NOT EXISTS sysjobhistory (instance_id INTEGER PRIMARY KEY, job_id INT NOT NULL, step_name NVARCHAR(128), message NVARCHAR(1024), run_date DATETIME);
-- PROCEDURE sysaf_Job_Select
SELECT job_id, name, enabled, description, category_name, date_created, date_modified FROM sysjobs WHERE COALESCE(@Job_Name, '') = '' OR name = @Job_Name ORDER BY name;
-- PROCEDURE sysaf_Job_Add
SELECT raiserror('The job ''' || @Job_Name || ''' already exists.') FROM sysjobs WHERE name = @Job_Name;
INSERT INTO sysjobs (name, enabled, description, category_name, date_created, date_modified) VALUES (@Job_Name, @Enabled, @Description, @Category_Name, datetime('now', 'localtime'), datetime('now', 'localtime'));
-- PROCEDURE sysaf_Job_Update
UPDATE sysjobs SET name = @NewJob_Name, enabled = @Enabled, description = @Description, category_name = @Category_Name, date_modified = datetime('now', 'localtime') WHERE name = @Job_Name;
-- PROCEDURE sysaf_Job_Delete
DELETE FROM sysjobsteps WHERE job_id IN (SELECT job_id FROM sysjobs WHERE name = @Job_Name);
DELETE FROM sysjobschedules WHERE job_id IN (SELECT job_id FROM sysjobs WHERE name = @Job_Name);
DELETE FROM sysjobhistory WHERE job_id IN (SELECT job_id FROM sysjobs WHERE name = @Job_Name);
DELETE FROM sysjobs WHERE name = @Job_Name;
-- PROCEDURE sysaf_Job_Start
INSERT INTO sysjobhistory (job_id, step_name, message, run_date) SELECT job_id, COALESCE(NULLIF(@Step_Name, ''), (SELECT step_name FROM sysjobsteps s WHERE s.job_id = j.job_id ORDER BY step_id LIMIT 1)), 'Job started.', datetime('now', 'localtime') FROM sysjobs j WHERE name = @Job_Name;
-- PROCEDURE sysaf_Job_Stop
INSERT INTO sysjobhistory (job_id, step_name, message, run_date) SELECT job_id, NULL, 'Job stopped.', datetime('now', 'localtime') FROM sysjobs WHERE name = @Job_Name;
-- PROCEDURE sysaf_JobStep_Select
SELECT j.name AS job_name, s.step_id, s.step_name, s.subsystem, s.command, s.on_success_action, s.on_fail_action, s.server FROM sysjobsteps s JOIN sysjobs j ON j.job_id = s.job_id WHERE COALESCE(@Job_Name, '') = '' OR j.name = @Job_Name ORDER BY j.name, s.step_id;
-- PROCEDURE sysaf_JobStep_Add
INSERT INTO sysjobsteps (job_id, step_id, step_name, subsystem, command, on_success_action, on_fail_action, server) SELECT job_id, (SELECT COALESCE(MAX(step_id), 0) + 1 FROM sysjobsteps s WHERE s.job_id = j.job_id), @Step_Name, @SubSystem, @Command, @On_Success_Action, @On_Fail_Action, @Server FROM sysjobs j WHERE name = @Job_Name;
-- PROCEDURE sysaf_Schedule_Select
SELECT schedule_id, name, enabled, freq_type, freq_interval, freq_subday_type, freq_subday_interval, freq_relative_interval, freq_recurrence_factor, active_start_date, active_end_date, active_start_time, active_end_time, date_created, date_modified FROM sysschedules ORDER BY name;
-- PROCEDURE sysaf_Schedule_Add
INSERT INTO sysschedules (name, enabled, freq_type, freq_interval, freq_subday_type, freq_subday_interval, freq_relative_interval, freq_recurrence_factor, active_start_date, active_end_date, active_start_time, active_end_time, date_created, date_modified) VALUES (@Schedule_Name, @Enabled, @Freq_Type, @Freq_Interval, @Freq_Subday_Type, @Freq_Subday_Interval, @Freq_Relative_Interval, @Freq_Recurrence_Factor, @Active_Start_Date, @Active_End_Date, @Active_Start_Time, @Active_End_Time, datetime('now', 'localtime'), datetime('now', 'localtime'));
-- PROCEDURE sysaf_Schedule_Update
UPDATE sysschedules SET name = COALESCE(NULLIF(@NewSchedule_Name, ''), name), enabled = @Enabled, freq_type = @Freq_Type, freq_interval = @Freq_Interval, freq_subday_type = @Freq_Subday_Type, freq_subday_interval = @Freq_Subday_Interval, freq_relative_interval = @Freq_Relative_Interval, freq_recurrence_factor = @Freq_Recurrence_Factor, active_start_date = @Active_Start_Date, active_end_date = @Active_End_Date, active_start_time = @Active_Start_Time, active_end_time = @Active_End_Time, date_modified = datetime('now', 'localtime') WHERE name = @Schedule_Name;
-- PROCEDURE sysaf_Schedule_Delete
SELECT raiserror('The schedule ''' || @Schedule_Name || ''' is used by a job: detach it first or use ForceDelete.') FROM sysschedules s WHERE s.name = @Schedule_Name AND COALESCE(@Force_Delete, 0) = 0 AND EXISTS (SELECT 1 FROM sysjobschedules js WHERE js.schedule_id = s.schedule_id) LIMIT 1;
DELETE FROM sysjobschedules WHERE schedule_id IN (SELECT schedule_id FROM sysschedules WHERE name = @Schedule_Name);
DELETE FROM sysschedules WHERE name = @Schedule_Name;
-- PROCEDURE sysaf_Schedule_Attach
INSERT OR IGNORE INTO sysjobschedules (job_id, schedule_id) SELECT j.job_id, s.schedule_id FROM sysjobs j, sysschedules s WHERE j.name = @Job_Name AND s.name = @Schedule_Name;
-- PROCEDURE sysaf_Schedule_Detach
DELETE FROM sysjobschedules WHERE job_id IN (SELECT job_id FROM sysjobs WHERE name = @Job_Name) AND schedule_id IN (SELECT schedule_id FROM sysschedules WHERE name = @Schedule_Name);
-- PROCEDURE sysaf_JobSchedule_Select
SELECT j.name AS job_name, s.schedule_id, s.name, s.enabled, s.freq_type, s.freq_interval, s.freq_subday_type, s.freq_subday_interval, s.freq_relative_interval, s.freq_recurrence_factor, s.active_start_date, s.active_end_date, s.active_start_time, s.active_end_time FROM sysjobschedules js JOIN sysjobs j ON j.job_id = js.job_id JOIN sysschedules s ON s.schedule_id = js.schedule_id WHERE COALESCE(@Job_Name, '') = '' OR j.name = @Job_Name ORDER BY j.name, s.name;
-- PROCEDURE sysaf_JobHistory_Select
SELECT h.instance_id, j.name AS job_name, h.step_name, h.message, h.run_date FROM sysjobhistory h JOIN sysjobs j ON j.job_id = h.job_id WHERE COALESCE(@Job_Name, '') = '' OR j.name = @Job_Name ORDER BY h.instance_id;
-- PROCEDURE sysaf_JobHistory_Delete
DELETE FROM sysjobhistory WHERE job_id IN (SELECT job_id FROM sysjobs WHERE COALESCE(@Job_Name, '') = '' OR name = @Job_Name);
-- TABLE AnalysisObjectMaster
CREATE TABLE IF NOT EXISTS AnalysisObjectMaster (AnalysisObject_Id INTEGER PRIMARY KEY, AnalysisObject_Name VARCHAR(50), AnalysisObject_Description VARCHAR(100), AnalysisObject_PackageName VARCHAR(150), AnalysisObject_Standard TINYINT, AnalysisObject_HistoryType INT, AnalysisObject_HistoryPeriod INT);
-- PROCEDURE sysaf_AnalysisObjectMaster_Select
SELECT * FROM AnalysisObjectMaster WHERE (IFNULL(@AnalysisObject_Id, 0) IN (0, '') OR AnalysisObject_Id = @AnalysisObject_Id) AND (IFNULL(@AnalysisObject_Name, 0) IN (0, '') OR AnalysisObject_Name = @AnalysisObject_Name) ORDER BY AnalysisObject_Id;
-- PROCEDURE sysaf_AnalysisObjectMaster_Update
INSERT INTO AnalysisObjectMaster (AnalysisObject_Name, AnalysisObject_Description, AnalysisObject_PackageName, AnalysisObject_Standard, AnalysisObject_HistoryType, AnalysisObject_HistoryPeriod) SELECT @AnalysisObject_Name, @AnalysisObject_Description, @AnalysisObject_PackageName, @AnalysisObject_Standard, @AnalysisObject_HistoryType, @AnalysisObject_HistoryPeriod WHERE IFNULL(@AnalysisObject_Id, 0) <= 0;
UPDATE AnalysisObjectMaster SET AnalysisObject_Name = @AnalysisObject_Name, AnalysisObject_Description = @AnalysisObject_Description, AnalysisObject_PackageName = @AnalysisObject_PackageName, AnalysisObject_Standard = @AnalysisObject_Standard, AnalysisObject_HistoryType = @AnalysisObject_HistoryType, AnalysisObject_HistoryPeriod = @AnalysisObject_HistoryPeriod WHERE AnalysisObject_Id = @AnalysisObject_Id;
SELECT * FROM AnalysisObjectMaster WHERE AnalysisObject_Id = CASE WHEN IFNULL(@AnalysisObject_Id, 0) <= 0 THEN last_insert_rowid() ELSE @AnalysisObject_Id END;
-- PROCEDURE sysaf_AnalysisObjectMaster_Delete
DELETE FROM AnalysisObjectMaster WHERE AnalysisObject_Id = @AnalysisObject_Id;
-- TABLE AnalysisObjectCubes
CREATE TABLE IF NOT EXISTS AnalysisObjectCubes (AnalysisObject_Id BIGINT, Cube_Id BIGINT);
-- PROCEDURE sysaf_AnalysisObjectCubes_Select
SELECT * FROM AnalysisObjectCubes WHERE (IFNULL(@AnalysisObject_Id, 0) IN (0, '') OR AnalysisObject_Id = @AnalysisObject_Id) AND (IFNULL(@Cube_Id, 0) IN (0, '') OR Cube_Id = @Cube_Id) ORDER BY AnalysisObject_Id, Cube_Id;
-- PROCEDURE sysaf_AnalysisObjectCubes_Update
INSERT INTO AnalysisObjectCubes (AnalysisObject_Id, Cube_Id) SELECT @AnalysisObject_Id, @Cube_Id WHERE NOT EXISTS (SELECT 1 FROM AnalysisObjectCubes WHERE AnalysisObject_Id = @AnalysisObject_Id AND Cube_Id = @Cube_Id);
-- PROCEDURE sysaf_AnalysisObjectCubes_Delete
DELETE FROM AnalysisObjectCubes WHERE AnalysisObject_Id = @AnalysisObject_Id;
-- TABLE AnalysisObjectDimensions
CREATE TABLE IF NOT EXISTS AnalysisObjectDimensions (AnalysisObject_Id BIGINT, Dimension_Id BIGINT);
-- PROCEDURE sysaf_AnalysisObjectDimensions_Select
SELECT * FROM AnalysisObjectDimensions WHERE (IFNULL(@AnalysisObject_Id, 0) IN (0, '') OR AnalysisObject_Id = @AnalysisObject_Id) AND (IFNULL(@Dimension_Id, 0) IN (0, '') OR Dimension_Id = @Dimension_Id) ORDER BY AnalysisObject_Id, Dimension_Id;
-- PROCEDURE sysaf_AnalysisObjectDimensions_Update
INSERT INTO AnalysisObjectDimensions (AnalysisObject_Id, Dimension_Id) SELECT @AnalysisObject_Id, @Dimension_Id WHERE NOT EXISTS (SELECT 1 FROM AnalysisObjectDimensions WHERE AnalysisObject_Id = @AnalysisObject_Id AND Dimension_Id = @Dimension_Id);
-- PROCEDURE sysaf_AnalysisObjectDimensions_Delete
DELETE FROM AnalysisObjectDimensions WHERE AnalysisObject_Id = @AnalysisObject_Id;
-- TABLE BookMaster
CREATE TABLE IF NOT EXISTS BookMaster (Book_Id INTEGER PRIMARY KEY, Site_Id BIGINT, Book_Description VARCHAR(250), Book_Author VARCHAR(100), Book_AuthorCode VARCHAR(10), Book_HasPassword BIT, Book_Password VARCHAR(50));
-- PROCEDURE sysaf_BookMaster_Select
SELECT * FROM BookMaster WHERE (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) AND (IFNULL(@Book_Id, 0) IN (0, '') OR Book_Id = @Book_Id) ORDER BY Book_Id;
-- PROCEDURE sysaf_BookMaster_Update
INSERT INTO BookMaster (Site_Id, Book_Description, Book_Author, Book_AuthorCode, Book_HasPassword, Book_Password) SELECT @Site_Id, @Book_Description, @Book_Author, @Book_AuthorCode, @Book_HasPassword, @Book_Password WHERE IFNULL(@Book_Id, 0) <= 0;
UPDATE BookMaster SET Site_Id = @Site_Id, Book_Description = @Book_Description, Book_Author = @Book_Author, Book_AuthorCode = @Book_AuthorCode, Book_HasPassword = @Book_HasPassword, Book_Password = @Book_Password WHERE Book_Id = @Book_Id;
SELECT * FROM BookMaster WHERE Book_Id = CASE WHEN IFNULL(@Book_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Book_Id END;
-- PROCEDURE sysaf_BookMaster_Delete
DELETE FROM BookMaster WHERE Book_Id = @Book_Id OR Site_Id = @Site_Id;
-- TABLE BookCategory
CREATE TABLE IF NOT EXISTS BookCategory (Category_Id INTEGER PRIMARY KEY, Book_Id BIGINT, Category_Description VARCHAR(250));
-- PROCEDURE sysaf_BookCategory_Select
SELECT * FROM BookCategory WHERE (IFNULL(@Book_Id, 0) IN (0, '') OR Book_Id = @Book_Id) AND (IFNULL(@Category_Id, 0) IN (0, '') OR Category_Id = @Category_Id) ORDER BY Category_Id;
-- PROCEDURE sysaf_BookCategory_Update
INSERT INTO BookCategory (Book_Id, Category_Description) SELECT @Book_Id, @Category_Description WHERE IFNULL(@Category_Id, 0) <= 0;
UPDATE BookCategory SET Book_Id = @Book_Id, Category_Description = @Category_Description WHERE Category_Id = @Category_Id;
SELECT * FROM BookCategory WHERE Category_Id = CASE WHEN IFNULL(@Category_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Category_Id END;
-- PROCEDURE sysaf_BookCategory_Delete
DELETE FROM BookCategory WHERE Category_Id = @Category_Id OR Book_Id = @Book_Id;
-- TABLE BookCategoryView
CREATE TABLE IF NOT EXISTS BookCategoryView (View_Id INTEGER PRIMARY KEY, Category_Id BIGINT, View_Description VARCHAR(250), View_Source TEXT);
-- PROCEDURE sysaf_BookCategoryView_Select
SELECT * FROM BookCategoryView WHERE (IFNULL(@Category_Id, 0) IN (0, '') OR Category_Id = @Category_Id) AND (IFNULL(@View_Id, 0) IN (0, '') OR View_Id = @View_Id) ORDER BY View_Id;
-- PROCEDURE sysaf_BookCategoryView_Update
INSERT INTO BookCategoryView (Category_Id, View_Description, View_Source) SELECT @Category_Id, @View_Description, @View_Source WHERE IFNULL(@View_Id, 0) <= 0;
UPDATE BookCategoryView SET Category_Id = @Category_Id, View_Description = @View_Description, View_Source = @View_Source WHERE View_Id = @View_Id;
SELECT * FROM BookCategoryView WHERE View_Id = CASE WHEN IFNULL(@View_Id, 0) <= 0 THEN last_insert_rowid() ELSE @View_Id END;
-- PROCEDURE sysaf_BookCategoryView_Delete
DELETE FROM BookCategoryView WHERE View_Id = @View_Id OR Category_Id = @Category_Id;
-- TABLE CompanyMaster
CREATE TABLE IF NOT EXISTS CompanyMaster (Company_Id INTEGER PRIMARY KEY, Company_Code VARCHAR(10) UNIQUE, Company_LocalDescription VARCHAR(50), Company_SQLServer VARCHAR(50), Company_UseNtSecurity BIT, Company_SQLLoginId VARCHAR(50), Company_SQLPassword VARCHAR(50), Company_Database VARCHAR(50), Company_Enabled BIT, Company_UseOperCredentials BIT, Company_Version VARCHAR(10));
-- PROCEDURE sysaf_CompanyMaster_Select
SELECT * FROM CompanyMaster WHERE (IFNULL(@Company_Id, 0) IN (0, '') OR Company_Id = @Company_Id) AND (IFNULL(@Company_Code, 0) IN (0, '') OR Company_Code = @Company_Code) ORDER BY Company_Id;
-- PROCEDURE sysaf_CompanyMaster_Update
INSERT INTO CompanyMaster (Company_Code, Company_LocalDescription, Company_SQLServer, Company_UseNtSecurity, Company_SQLLoginId, Company_SQLPassword, Company_Database, Company_Enabled, Company_UseOperCredentials, Company_Version) SELECT @Company_Code, @Company_LocalDescription, @Company_SQLServer, @Company_UseNtSecurity, @Company_SQLLoginId, @Company_SQLPassword, @Company_Database, @Company_Enabled, @Company_UseOperCredentials, @Company_Version WHERE IFNULL(@Company_Id, 0) <= 0;
UPDATE CompanyMaster SET Company_Code = @Company_Code, Company_LocalDescription = @Company_LocalDescription, Company_SQLServer = @Company_SQLServer, Company_UseNtSecurity = @Company_UseNtSecurity, Company_SQLLoginId = @Company_SQLLoginId, Company_SQLPassword = @Company_SQLPassword, Company_Database = @Company_Database, Company_Enabled = @Company_Enabled, Company_UseOperCredentials = @Company_UseOperCredentials, Company_Version = @Company_Version WHERE Company_Id = @Company_Id;
SELECT * FROM CompanyMaster WHERE Company_Id = CASE WHEN IFNULL(@Company_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Company_Id END;
-- PROCEDURE sysaf_CompanyMaster_Delete
DELETE FROM CompanyMaster WHERE Company_Id = @Company_Id OR Company_Code = @Company_Code;
-- TABLE CubeMaster
CREATE TABLE IF NOT EXISTS CubeMaster (Cube_Id INTEGER PRIMARY KEY, Cube_Name VARCHAR(50));
-- PROCEDURE sysaf_CubeMaster_Select
SELECT * FROM CubeMaster WHERE (IFNULL(@Cube_Id, 0) IN (0, '') OR Cube_Id = @Cube_Id) AND (IFNULL(@Cube_Name, 0) IN (0, '') OR Cube_Name = @Cube_Name) ORDER BY Cube_Id;
-- PROCEDURE sysaf_CubeMaster_Update
INSERT INTO CubeMaster (Cube_Name) SELECT @Cube_Name WHERE IFNULL(@Cube_Id, 0) <= 0;
UPDATE CubeMaster SET Cube_Name = @Cube_Name WHERE Cube_Id = @Cube_Id;
SELECT * FROM CubeMaster WHERE Cube_Id = CASE WHEN IFNULL(@Cube_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Cube_Id END;
-- PROCEDURE sysaf_CubeMaster_Delete
DELETE FROM CubeMaster WHERE Cube_Id = @Cube_Id;
-- TABLE CubeProcedures
CREATE TABLE IF NOT EXISTS CubeProcedures (CubeProc_Id INTEGER PRIMARY KEY, Cube_Id BIGINT);
-- PROCEDURE sysaf_CubeProcedures_Select
SELECT * FROM CubeProcedures WHERE (IFNULL(@Cube_Id, 0) IN (0, '') OR Cube_Id = @Cube_Id) AND (IFNULL(@CubeProc_Id, 0) IN (0, '') OR CubeProc_Id = @CubeProc_Id) ORDER BY CubeProc_Id;
-- TABLE CubeDimensions
CREATE TABLE IF NOT EXISTS CubeDimensions (Cube_Id BIGINT, Dimension_Id BIGINT);
-- PROCEDURE sysaf_CubeDimensions_Select
SELECT * FROM CubeDimensions WHERE (IFNULL(@Cube_Id, 0) IN (0, '') OR Cube_Id = @Cube_Id) AND (IFNULL(@Dimension_Id, 0) IN (0, '') OR Dimension_Id = @Dimension_Id) ORDER BY Cube_Id, Dimension_Id;
-- TABLE DiagnosticMaster
CREATE TABLE IF NOT EXISTS DiagnosticMaster (Diagnostic_Id INTEGER PRIMARY KEY, Diagnostic_Description VARCHAR(100), Diagnostic_Type VARCHAR(50), Diagnostic_Target VARCHAR(50), Diagnostic_ReturnType VARCHAR(10), Diagnostic_StandardScript BIT, Diagnostic_Script TEXT);
-- PROCEDURE sysaf_DiagnosticMaster_Select
SELECT * FROM DiagnosticMaster WHERE (IFNULL(@Diagnostic_Id, 0) IN (0, '') OR Diagnostic_Id = @Diagnostic_Id) AND (IFNULL(@Diagnostic_Description, 0) IN (0, '') OR Diagnostic_Description = @Diagnostic_Description) ORDER BY Diagnostic_Id;
-- PROCEDURE sysaf_DiagnosticMaster_Update
INSERT INTO DiagnosticMaster (Diagnostic_Description, Diagnostic_Type, Diagnostic_Target, Diagnostic_ReturnType, Diagnostic_StandardScript, Diagnostic_Script) SELECT @Diagnostic_Description, @Diagnostic_Type, @Diagnostic_Target, @Diagnostic_ReturnType, @Diagnostic_StandardScript, @Diagnostic_Script WHERE IFNULL(@Diagnostic_Id, 0) <= 0;
UPDATE DiagnosticMaster SET Diagnostic_Description = @Diagnostic_Description, Diagnostic_Type = @Diagnostic_Type, Diagnostic_Target = @Diagnostic_Target, Diagnostic_ReturnType = @Diagnostic_ReturnType, Diagnostic_StandardScript = @Diagnostic_StandardScript, Diagnostic_Script = @Diagnostic_Script WHERE Diagnostic_Id = @Diagnostic_Id;
SELECT * FROM DiagnosticMaster WHERE Diagnostic_Id = CASE WHEN IFNULL(@Diagnostic_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Diagnostic_Id END;
-- PROCEDURE sysaf_DiagnosticMaster_Delete
DELETE FROM DiagnosticMaster WHERE Diagnostic_Id = @Diagnostic_Id;
-- TABLE DimensionMaster
CREATE TABLE IF NOT EXISTS DimensionMaster (Dimension_Id INTEGER PRIMARY KEY, Dimension_Name VARCHAR(50));
-- PROCEDURE sysaf_DimensionMaster_Select
SELECT * FROM DimensionMaster WHERE (IFNULL(@Dimension_Id, 0) IN (0, '') OR Dimension_Id = @Dimension_Id) AND (IFNULL(@Dimension_Name, 0) IN (0, '') OR Dimension_Name = @Dimension_Name) ORDER BY Dimension_Id;
-- PROCEDURE sysaf_DimensionMaster_Update
INSERT INTO DimensionMaster (Dimension_Name) SELECT @Dimension_Name WHERE IFNULL(@Dimension_Id, 0) <= 0;
UPDATE DimensionMaster SET Dimension_Name = @Dimension_Name WHERE Dimension_Id = @Dimension_Id;
SELECT * FROM DimensionMaster WHERE Dimension_Id = CASE WHEN IFNULL(@Dimension_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Dimension_Id END;
-- PROCEDURE sysaf_DimensionMaster_Delete
DELETE FROM DimensionMaster WHERE Dimension_Id = @Dimension_Id;
-- TABLE FunctionMaster
CREATE TABLE IF NOT EXISTS FunctionMaster (Function_Id INTEGER PRIMARY KEY, Function_Name VARCHAR(50));
-- PROCEDURE sysaf_FunctionMaster_Select
SELECT * FROM FunctionMaster WHERE (IFNULL(@Function_Id, 0) IN (0, '') OR Function_Id = @Function_Id) AND (IFNULL(@Function_Name, 0) IN (0, '') OR Function_Name = @Function_Name) ORDER BY Function_Id;
-- PROCEDURE sysaf_FunctionMaster_Update
INSERT INTO FunctionMaster (Function_Name) SELECT @Function_Name WHERE IFNULL(@Function_Id, 0) <= 0;
UPDATE FunctionMaster SET Function_Name = @Function_Name WHERE Function_Id = @Function_Id;
SELECT * FROM FunctionMaster WHERE Function_Id = CASE WHEN IFNULL(@Function_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Function_Id END;
-- PROCEDURE sysaf_FunctionMaster_Delete
DELETE FROM FunctionMaster WHERE Function_Id = @Function_Id;
-- TABLE TableMaster
CREATE TABLE IF NOT EXISTS TableMaster (Table_Id INTEGER PRIMARY KEY, Table_Name VARCHAR(50));
-- PROCEDURE sysaf_TableMaster_Select
SELECT * FROM TableMaster WHERE (IFNULL(@Table_Id, 0) IN (0, '') OR Table_Id = @Table_Id) AND (IFNULL(@Table_Name, 0) IN (0, '') OR Table_Name = @Table_Name) ORDER BY Table_Id;
-- PROCEDURE sysaf_TableMaster_Update
INSERT INTO TableMaster (Table_Name) SELECT @Table_Name WHERE IFNULL(@Table_Id, 0) <= 0;
UPDATE TableMaster SET Table_Name = @Table_Name WHERE Table_Id = @Table_Id;
SELECT * FROM TableMaster WHERE Table_Id = CASE WHEN IFNULL(@Table_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Table_Id END;
-- PROCEDURE sysaf_TableMaster_Delete
DELETE FROM TableMaster WHERE Table_Id = @Table_Id;
-- TABLE ViewMaster
CREATE TABLE IF NOT EXISTS ViewMaster (View_Id INTEGER PRIMARY KEY, View_Name VARCHAR(50));
-- PROCEDURE sysaf_ViewMaster_Select
SELECT * FROM ViewMaster WHERE (IFNULL(@View_Id, 0) IN (0, '') OR View_Id = @View_Id) AND (IFNULL(@View_Name, 0) IN (0, '') OR View_Name = @View_Name) ORDER BY View_Id;
-- PROCEDURE sysaf_ViewMaster_Update
INSERT INTO ViewMaster (View_Name) SELECT @View_Name WHERE IFNULL(@View_Id, 0) <= 0;
UPDATE ViewMaster SET View_Name = @View_Name WHERE View_Id = @View_Id;
SELECT * FROM ViewMaster WHERE View_Id = CASE WHEN IFNULL(@View_Id, 0) <= 0 THEN last_insert_rowid() ELSE @View_Id END;
-- PROCEDURE sysaf_ViewMaster_Delete
DELETE FROM ViewMaster WHERE View_Id = @View_Id;
-- TABLE ScriptMaster
CREATE TABLE IF NOT EXISTS ScriptMaster (Script_Id INTEGER PRIMARY KEY, Script_Type VARCHAR(50), Script_Name VARCHAR(50), Script_Description VARCHAR(250), Script_SQLVersion CHAR(4), Script_Content TEXT, Script_SiteRelease VARCHAR(10), Script_SiteVersion INT);
-- PROCEDURE sysaf_ScriptMaster_Select
SELECT * FROM ScriptMaster WHERE (IFNULL(@Script_Id, 0) IN (0, '') OR Script_Id = @Script_Id) AND (IFNULL(@Script_Type, 0) IN (0, '') OR Script_Type = @Script_Type) AND (IFNULL(@Script_Name, 0) IN (0, '') OR Script_Name = @Script_Name) ORDER BY Script_Id;
-- PROCEDURE sysaf_ScriptMaster_Update
INSERT INTO ScriptMaster (Script_Type, Script_Name, Script_Description, Script_SQLVersion, Script_Content, Script_SiteRelease, Script_SiteVersion) SELECT @Script_Type, @Script_Name, @Script_Description, @Script_SQLVersion, @Script_Content, @Script_SiteRelease, @Script_SiteVersion WHERE IFNULL(@Script_Id, 0) <= 0;
UPDATE ScriptMaster SET Script_Type = @Script_Type, Script_Name = @Script_Name, Script_Description = @Script_Description, Script_SQLVersion = @Script_SQLVersion, Script_Content = @Script_Content, Script_SiteRelease = @Script_SiteRelease, Script_SiteVersion = @Script_SiteVersion WHERE Script_Id = @Script_Id;
SELECT * FROM ScriptMaster WHERE Script_Id = CASE WHEN IFNULL(@Script_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Script_Id END;
-- PROCEDURE sysaf_ScriptMaster_Delete
DELETE FROM ScriptMaster WHERE Script_Id = @Script_Id;
-- TABLE ServerMaster
CREATE TABLE IF NOT EXISTS ServerMaster (Server_Id INTEGER PRIMARY KEY, Server_UseWebService BIT, Server_MachineName VARCHAR(100), Server_ConnectMet TINYINT, Server_AdminPort VARCHAR(50), Server_Port VARCHAR(50), Server_Stopped BIT, Server_StoppedReason VARCHAR(100));
-- PROCEDURE sysaf_ServerMaster_Select
SELECT * FROM ServerMaster ORDER BY Server_Id;
-- PROCEDURE sysaf_ServerMaster_Update
INSERT INTO ServerMaster (Server_UseWebService, Server_MachineName, Server_ConnectMet, Server_AdminPort, Server_Port, Server_Stopped, Server_StoppedReason) SELECT @Server_UseWebService, @Server_MachineName, @Server_ConnectMet, @Server_AdminPort, @Server_Port, @Server_Stopped, @Server_StoppedReason WHERE IFNULL(@Server_Id, 0) <= 0;
UPDATE ServerMaster SET Server_UseWebService = @Server_UseWebService, Server_MachineName = @Server_MachineName, Server_ConnectMet = @Server_ConnectMet, Server_AdminPort = @Server_AdminPort, Server_Port = @Server_Port, Server_Stopped = @Server_Stopped, Server_StoppedReason = @Server_StoppedReason WHERE Server_Id = @Server_Id;
SELECT * FROM ServerMaster WHERE Server_Id = CASE WHEN IFNULL(@Server_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Server_Id END;
-- PROCEDURE sysaf_ServerMaster_UpdateStatus
UPDATE ServerMaster SET Server_Stopped = @Server_Stopped, Server_StoppedReason = @Server_StoppedReason WHERE Server_Id = @Server_Id;
-- PROCEDURE sysaf_ServerMaster_Delete
DELETE FROM ServerMaster WHERE Server_Id = @Server_Id;
-- TABLE SettingsMaster
CREATE TABLE IF NOT EXISTS SettingsMaster (Setting_Id INTEGER PRIMARY KEY, User_Code VARCHAR(10), Setting_Location VARCHAR(50), Setting_Name VARCHAR(50), Setting_Value VARCHAR(5000));
-- PROCEDURE sysaf_SettingsMaster_Select
SELECT * FROM SettingsMaster WHERE (IFNULL(@Setting_Id, 0) IN (0, '') OR Setting_Id = @Setting_Id) AND (IFNULL(@User_Code, 0) IN (0, '') OR User_Code = @User_Code) AND (IFNULL(@Setting_Location, 0) IN (0, '') OR Setting_Location = @Setting_Location) ORDER BY Setting_Id;
-- PROCEDURE sysaf_SettingsMaster_Update
UPDATE SettingsMaster SET Setting_Value = @Setting_Value WHERE User_Code IS @User_Code AND Setting_Location IS @Setting_Location AND Setting_Name IS @Setting_Name;
INSERT INTO SettingsMaster (User_Code, Setting_Location, Setting_Name, Setting_Value) SELECT @User_Code, @Setting_Location, @Setting_Name, @Setting_Value WHERE changes() = 0;
SELECT * FROM SettingsMaster WHERE User_Code IS @User_Code AND Setting_Location IS @Setting_Location AND Setting_Name IS @Setting_Name;
-- PROCEDURE sysaf_SettingsMaster_Delete
DELETE FROM SettingsMaster WHERE Setting_Id = @Setting_Id OR User_Code = @User_Code;
-- TABLE SiteMaster
CREATE TABLE IF NOT EXISTS SiteMaster (Site_Id INTEGER PRIMARY KEY, Server_Id BIGINT, Site_Description VARCHAR(100), Site_Locked BIT, Site_LockedReason VARCHAR(250), Site_SQLServer VARCHAR(50), Site_SQLUseNtSecurity BIT, Site_SQLLoginId VARCHAR(50), Site_SQLPassword VARCHAR(200), Site_SQLCollation VARCHAR(50), Site_SQLDatabase VARCHAR(50), Site_StagingDatabase VARCHAR(50), Site_SubjectDatabase VARCHAR(50), Site_DatabasesCreated BIT, Site_OLAPServer VARCHAR(50), Site_OLAPVersion INT, Site_OLAPDatabase VARCHAR(50), Site_SSISServer VARCHAR(50), Site_Version VARCHAR(10));
-- PROCEDURE sysaf_SiteMaster_Select
SELECT * FROM SiteMaster WHERE (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) AND (IFNULL(@Server_Id, 0) IN (0, '') OR Server_Id = @Server_Id) AND (IFNULL(@Site_Description, 0) IN (0, '') OR Site_Description = @Site_Description) ORDER BY Site_Id;
-- PROCEDURE sysaf_SiteMaster_Update
INSERT INTO SiteMaster (Server_Id, Site_Description, Site_Locked, Site_LockedReason, Site_SQLServer, Site_SQLUseNtSecurity, Site_SQLLoginId, Site_SQLPassword, Site_SQLCollation, Site_SQLDatabase, Site_StagingDatabase, Site_SubjectDatabase, Site_DatabasesCreated, Site_OLAPServer, Site_OLAPVersion, Site_OLAPDatabase, Site_SSISServer, Site_Version) SELECT @Server_Id, @Site_Description, @Site_Locked, @Site_LockedReason, @Site_SQLServer, @Site_SQLUseNtSecurity, @Site_SQLLoginId, @Site_SQLPassword, @Site_SQLCollation, @Site_SQLDatabase, @Site_StagingDatabase, @Site_SubjectDatabase, @Site_DatabasesCreated, @Site_OLAPServer, @Site_OLAPVersion, @Site_OLAPDatabase, @Site_SSISServer, @Site_Version WHERE IFNULL(@Site_Id, 0) <= 0;
UPDATE SiteMaster SET Server_Id = @Server_Id, Site_Description = @Site_Description, Site_Locked = @Site_Locked, Site_LockedReason = @Site_LockedReason, Site_SQLServer = @Site_SQLServer, Site_SQLUseNtSecurity = @Site_SQLUseNtSecurity, Site_SQLLoginId = @Site_SQLLoginId, Site_SQLPassword = @Site_SQLPassword, Site_SQLCollation = @Site_SQLCollation, Site_SQLDatabase = @Site_SQLDatabase, Site_StagingDatabase = @Site_StagingDatabase, Site_SubjectDatabase = @Site_SubjectDatabase, Site_DatabasesCreated = @Site_DatabasesCreated, Site_OLAPServer = @Site_OLAPServer, Site_OLAPVersion = @Site_OLAPVersion, Site_OLAPDatabase = @Site_OLAPDatabase, Site_SSISServer = @Site_SSISServer, Site_Version = @Site_Version WHERE Site_Id = @Site_Id;
SELECT * FROM SiteMaster WHERE Site_Id = CASE WHEN IFNULL(@Site_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Site_Id END;
-- PROCEDURE sysaf_SiteMaster_UpdateStatus
UPDATE SiteMaster SET Site_Locked = @Site_Locked, Site_LockedReason = @Site_LockedReason WHERE Site_Id = @Site_Id;
-- PROCEDURE sysaf_SiteMaster_UpdateVersion
UPDATE SiteMaster SET Site_Version = @Site_Version WHERE Site_Id = @Site_Id;
-- PROCEDURE sysaf_SiteMaster_Delete
DELETE FROM SiteMaster WHERE Site_Id = @Site_Id;
-- TABLE SiteCompanies
CREATE TABLE IF NOT EXISTS SiteCompanies (SiteCompany_Id INTEGER PRIMARY KEY, Site_Id BIGINT, Company_Id BIGINT);
-- PROCEDURE sysaf_SiteCompanies_Select
SELECT * FROM SiteCompanies WHERE (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) AND (IFNULL(@Company_Id, 0) IN (0, '') OR Company_Id = @Company_Id) ORDER BY SiteCompany_Id;
-- PROCEDURE sysaf_SiteCompanies_Update
INSERT INTO SiteCompanies (Site_Id, Company_Id) SELECT @Site_Id, @Company_Id WHERE NOT EXISTS (SELECT 1 FROM SiteCompanies WHERE Site_Id = @Site_Id AND Company_Id = @Company_Id);
-- PROCEDURE sysaf_SiteCompanies_Delete
DELETE FROM SiteCompanies WHERE Site_Id = @Site_Id AND (@Company_Id IS NULL OR Company_Id = @Company_Id);
-- TABLE SiteUsers
CREATE TABLE IF NOT EXISTS SiteUsers (SiteUser_Id INTEGER PRIMARY KEY, Site_Id BIGINT, User_Id BIGINT);
-- PROCEDURE sysaf_SiteUsers_Select
SELECT * FROM SiteUsers WHERE (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) AND (IFNULL(@User_Id, 0) IN (0, '') OR User_Id = @User_Id) ORDER BY SiteUser_Id;
-- PROCEDURE sysaf_SiteUsers_Update
INSERT INTO SiteUsers (Site_Id, User_Id) SELECT @Site_Id, @User_Id WHERE NOT EXISTS (SELECT 1 FROM SiteUsers WHERE Site_Id = @Site_Id AND User_Id = @User_Id);
-- PROCEDURE sysaf_SiteUsers_Delete
DELETE FROM SiteUsers WHERE Site_Id = @Site_Id AND (@User_Id IS NULL OR User_Id = @User_Id);
-- TABLE SiteVersions
CREATE TABLE IF NOT EXISTS SiteVersions (SiteVersion_Id INTEGER PRIMARY KEY, SiteVersion_Date DATETIME, SiteVersion_Version VARCHAR(10));
-- PROCEDURE sysaf_SiteVersions_Select
SELECT * FROM SiteVersions WHERE (IFNULL(@SiteVersion_Id, 0) IN (0, '') OR SiteVersion_Id = @SiteVersion_Id) AND (IFNULL(@SiteVersion_Version, 0) IN (0, '') OR SiteVersion_Version = @SiteVersion_Version) ORDER BY CASE WHEN @SelectMax = 1 THEN CAST(SiteVersion_Version AS INTEGER) END DESC, CASE WHEN @SelectMax = 1 THEN CAST(substr(SiteVersion_Version, instr(SiteVersion_Version, '.') + 1) AS INTEGER) * (instr(SiteVersion_Version, '.') > 0) END DESC, SiteVersion_Id LIMIT CASE WHEN @SelectMax = 1 THEN 1 ELSE -1 END;
-- PROCEDURE sysaf_SiteVersions_Update
INSERT INTO SiteVersions (SiteVersion_Date, SiteVersion_Version) SELECT @SiteVersion_Date, @SiteVersion_Version WHERE IFNULL(@SiteVersion_Id, 0) <= 0;
UPDATE SiteVersions SET SiteVersion_Date = @SiteVersion_Date, SiteVersion_Version = @SiteVersion_Version WHERE SiteVersion_Id = @SiteVersion_Id;
SELECT * FROM SiteVersions WHERE SiteVersion_Id = CASE WHEN IFNULL(@SiteVersion_Id, 0) <= 0 THEN last_insert_rowid() ELSE @SiteVersion_Id END;
-- PROCEDURE sysaf_SiteVersions_Delete
DELETE FROM SiteVersions WHERE SiteVersion_Id = @SiteVersion_Id;
-- TABLE SourceFilters
CREATE TABLE IF NOT EXISTS SourceFilters (Filter_Id INTEGER PRIMARY KEY, Filter_Site BIGINT, Filter_Company BIGINT, Filter_Table VARCHAR(30), Filter_Value VARCHAR(20));
-- PROCEDURE sysaf_SourceFilters_Update
INSERT INTO SourceFilters (Filter_Site, Filter_Company, Filter_Table, Filter_Value) SELECT @Filter_Site, @Filter_Company, @Filter_Table, @Filter_Value WHERE IFNULL(@Filter_Id, 0) <= 0;
UPDATE SourceFilters SET Filter_Site = @Filter_Site, Filter_Company = @Filter_Company, Filter_Table = @Filter_Table, Filter_Value = @Filter_Value WHERE Filter_Id = @Filter_Id;
SELECT * FROM SourceFilters WHERE Filter_Id = CASE WHEN IFNULL(@Filter_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Filter_Id END;
-- TABLE TemplateMaster
CREATE TABLE IF NOT EXISTS TemplateMaster (Template_Id INTEGER PRIMARY KEY, Template_Name VARCHAR(50), Template_Target VARCHAR(150), Template_Standard TINYINT);
-- PROCEDURE sysaf_TemplateMaster_Select
SELECT * FROM TemplateMaster WHERE (IFNULL(@Template_Id, 0) IN (0, '') OR Template_Id = @Template_Id) ORDER BY Template_Id;
-- PROCEDURE sysaf_TemplateMaster_Update
INSERT INTO TemplateMaster (Template_Name, Template_Target, Template_Standard) SELECT @Template_Name, @Template_Target, @Template_Standard WHERE IFNULL(@Template_Id, 0) <= 0;
UPDATE TemplateMaster SET Template_Name = @Template_Name, Template_Target = @Template_Target, Template_Standard = @Template_Standard WHERE Template_Id = @Template_Id;
SELECT * FROM TemplateMaster WHERE Template_Id = CASE WHEN IFNULL(@Template_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Template_Id END;
-- PROCEDURE sysaf_TemplateMaster_Delete
DELETE FROM TemplateMaster WHERE Template_Id = @Template_Id;
-- TABLE TemplateDefinitions
CREATE TABLE IF NOT EXISTS TemplateDefinitions (TemplateDefinitions_Id INTEGER PRIMARY KEY, Template_Id BIGINT, Template_Measured VARCHAR(50), Template_OlapStatement VARCHAR(8000));
-- PROCEDURE sysaf_TemplateDefinitions_Select
SELECT * FROM TemplateDefinitions WHERE (IFNULL(@Template_Id, 0) IN (0, '') OR Template_Id = @Template_Id) ORDER BY TemplateDefinitions_Id;
-- PROCEDURE sysaf_TemplateDefinitions_Update
INSERT INTO TemplateDefinitions (Template_Id, Template_Measured, Template_OlapStatement) SELECT @Template_Id, @Template_Measured, @Template_OlapStatement WHERE IFNULL(@TemplateDefinitions_Id, 0) <= 0;
UPDATE TemplateDefinitions SET Template_Id = @Template_Id, Template_Measured = @Template_Measured, Template_OlapStatement = @Template_OlapStatement WHERE TemplateDefinitions_Id = @TemplateDefinitions_Id;
SELECT * FROM TemplateDefinitions WHERE TemplateDefinitions_Id = CASE WHEN IFNULL(@TemplateDefinitions_Id, 0) <= 0 THEN last_insert_rowid() ELSE @TemplateDefinitions_Id END;
-- PROCEDURE sysaf_TemplateDefinitions_Delete
DELETE FROM TemplateDefinitions WHERE TemplateDefinitions_Id = @TemplateDefinitions_Id OR Template_Id = @Template_Id;
-- TABLE UserMaster
CREATE TABLE IF NOT EXISTS UserMaster (User_Id INTEGER PRIMARY KEY, User_Code VARCHAR(20), User_Locked BIT, User_LoggedIn BIT, User_AutomaticLogin BIT, User_AllowViewTemplates BIT, User_AllowViewBooks BIT, User_AllowCreateBooks BIT, User_AllowChangeBooks BIT, User_AllowDeleteBooks BIT, User_AllowViewCubes BIT, User_DefaultSite BIGINT, User_CurrentSite BIGINT, User_LockedReason VARCHAR(250));
-- PROCEDURE sysaf_UserMaster_Select
SELECT * FROM UserMaster WHERE (IFNULL(@User_Id, 0) IN (0, '') OR User_Id = @User_Id) AND (IFNULL(@User_Code, 0) IN (0, '') OR User_Code = @User_Code) ORDER BY User_Id;
-- PROCEDURE sysaf_UserMaster_Update
INSERT INTO UserMaster (User_Code, User_Locked, User_LoggedIn, User_AutomaticLogin, User_AllowViewTemplates, User_AllowViewBooks, User_AllowCreateBooks, User_AllowChangeBooks, User_AllowDeleteBooks, User_AllowViewCubes, User_DefaultSite, User_CurrentSite, User_LockedReason) SELECT @User_Code, @User_Locked, @User_LoggedIn, @User_AutomaticLogin, @User_AllowViewTemplates, @User_AllowViewBooks, @User_AllowCreateBooks, @User_AllowChangeBooks, @User_AllowDeleteBooks, @User_AllowViewCubes, @User_DefaultSite, @User_CurrentSite, @User_LockedReason WHERE IFNULL(@User_Id, 0) <= 0;
UPDATE UserMaster SET User_Code = @User_Code, User_Locked = @User_Locked, User_LoggedIn = @User_LoggedIn, User_AutomaticLogin = @User_AutomaticLogin, User_AllowViewTemplates = @User_AllowViewTemplates, User_AllowViewBooks = @User_AllowViewBooks, User_AllowCreateBooks = @User_AllowCreateBooks, User_AllowChangeBooks = @User_AllowChangeBooks, User_AllowDeleteBooks = @User_AllowDeleteBooks, User_AllowViewCubes = @User_AllowViewCubes, User_DefaultSite = @User_DefaultSite, User_CurrentSite = @User_CurrentSite, User_LockedReason = @User_LockedReason WHERE User_Id = @User_Id;
SELECT * FROM UserMaster WHERE User_Id = CASE WHEN IFNULL(@User_Id, 0) <= 0 THEN last_insert_rowid() ELSE @User_Id END;
-- PROCEDURE sysaf_UserMaster_UpdateLoggedIn
UPDATE UserMaster SET User_LoggedIn = @User_LoggedIn, User_CurrentSite = @User_CurrentSite WHERE User_Id = @User_Id;
-- TABLE UserBooks
CREATE TABLE IF NOT EXISTS UserBooks (UserBook_Id INTEGER PRIMARY KEY, Site_Id BIGINT, User_Id BIGINT, Book_Id BIGINT, Enabled BIT);
-- PROCEDURE sysaf_UserBooks_Select
SELECT *, Book_Id AS Item_Id FROM UserBooks WHERE (IFNULL(@User_Id, 0) IN (0, '') OR User_Id = @User_Id) AND (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) ORDER BY UserBook_Id;
-- PROCEDURE sysaf_UserBooks_Update
UPDATE UserBooks SET Enabled = @Enabled WHERE Site_Id = @Site_Id AND User_Id = @User_Id AND Book_Id = @Book_Id;
INSERT INTO UserBooks (Site_Id, User_Id, Book_Id, Enabled) SELECT @Site_Id, @User_Id, @Book_Id, @Enabled WHERE changes() = 0;
-- PROCEDURE sysaf_UserBooks_Delete
DELETE FROM UserBooks WHERE UserBook_Id = @UserBook_Id OR User_Id = @User_Id OR Site_Id = @Site_Id OR Book_Id = @Book_Id;
-- TABLE UserCubes
CREATE TABLE IF NOT EXISTS UserCubes (UserCube_Id INTEGER PRIMARY KEY, Site_Id BIGINT, User_Id BIGINT, Cube_Id BIGINT, Enabled BIT);
-- PROCEDURE sysaf_UserCubes_Select
SELECT *, Cube_Id AS Item_Id FROM UserCubes WHERE (IFNULL(@User_Id, 0) IN (0, '') OR User_Id = @User_Id) AND (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) ORDER BY UserCube_Id;
-- PROCEDURE sysaf_UserCubes_Update
UPDATE UserCubes SET Enabled = @Enabled WHERE Site_Id = @Site_Id AND User_Id = @User_Id AND Cube_Id = @Cube_Id;
INSERT INTO UserCubes (Site_Id, User_Id, Cube_Id, Enabled) SELECT @Site_Id, @User_Id, @Cube_Id, @Enabled WHERE changes() = 0;
-- PROCEDURE sysaf_UserCubes_Delete
DELETE FROM UserCubes WHERE (IFNULL(@UserCube_Id, 0) IN (0, '') OR UserCube_Id = @UserCube_Id) AND (IFNULL(@User_Id, 0) IN (0, '') OR User_Id = @User_Id) AND (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) AND COALESCE(NULLIF(@UserCube_Id, 0), NULLIF(@User_Id, 0), NULLIF(@Site_Id, 0)) IS NOT NULL;
-- TABLE UserTemplates
CREATE TABLE IF NOT EXISTS UserTemplates (UserTemplate_Id INTEGER PRIMARY KEY, Site_Id BIGINT, User_Id BIGINT, Template_Id BIGINT, Enabled BIT);
-- PROCEDURE sysaf_UserTemplates_Select
SELECT *, Template_Id AS Item_Id FROM UserTemplates WHERE (IFNULL(@User_Id, 0) IN (0, '') OR User_Id = @User_Id) AND (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) ORDER BY UserTemplate_Id;
-- PROCEDURE sysaf_UserTemplates_Update
UPDATE UserTemplates SET Enabled = @Enabled WHERE Site_Id = @Site_Id AND User_Id = @User_Id AND Template_Id = @Template_Id;
INSERT INTO UserTemplates (Site_Id, User_Id, Template_Id, Enabled) SELECT @Site_Id, @User_Id, @Template_Id, @Enabled WHERE changes() = 0;
-- PROCEDURE sysaf_UserTemplates_Delete
DELETE FROM UserTemplates WHERE (IFNULL(@UserTemplate_Id, 0) IN (0, '') OR UserTemplate_Id = @UserTemplate_Id) AND (IFNULL(@User_Id, 0) IN (0, '') OR User_Id = @User_Id) AND (IFNULL(@Site_Id, 0) IN (0, '') OR Site_Id = @Site_Id) AND COALESCE(NULLIF(@UserTemplate_Id, 0), NULLIF(@User_Id, 0), NULLIF(@Site_Id, 0)) IS NOT NULL;
-- TABLE VariableMaster
CREATE TABLE IF NOT EXISTS VariableMaster (Variable_Id INTEGER PRIMARY KEY, Variable_Name VARCHAR(50), Variable_Description VARCHAR(100), Variable_Value TEXT);
-- PROCEDURE sysaf_VariableMaster_Select
SELECT * FROM VariableMaster WHERE (IFNULL(@Variable_Id, 0) IN (0, '') OR Variable_Id = @Variable_Id) ORDER BY Variable_Id;
-- PROCEDURE sysaf_VariableMaster_Update
INSERT INTO VariableMaster (Variable_Name, Variable_Description, Variable_Value) SELECT @Variable_Name, @Variable_Description, @Variable_Value WHERE IFNULL(@Variable_Id, 0) <= 0;
UPDATE VariableMaster SET Variable_Name = @Variable_Name, Variable_Description = @Variable_Description, Variable_Value = @Variable_Value WHERE Variable_Id = @Variable_Id;
SELECT * FROM VariableMaster WHERE Variable_Id = CASE WHEN IFNULL(@Variable_Id, 0) <= 0 THEN last_insert_rowid() ELSE @Variable_Id END;
-- PROCEDURE sysaf_VariableMaster_Delete
DELETE FROM VariableMaster WHERE Variable_Id = @Variable_Id OR Variable_Name = @Variable_Name;
-- TABLE sysssispackagefolders
CREATE TABLE IF NOT EXISTS sysssispackagefolders (folderid VARCHAR(36) PRIMARY KEY, parentfolderid VARCHAR(36), foldername NVARCHAR(128) NOT NULL);
-- TABLE sysssispackages
CREATE TABLE IF NOT EXISTS sysssispackages (id VARCHAR(38) PRIMARY KEY, name NVARCHAR(128) NOT NULL, folderid VARCHAR(36) NOT NULL, createdate DATETIME, packagedata TEXT);
-- TABLE Dim_Company
CREATE TABLE IF NOT EXISTS Dim_Company (Company_Id INTEGER PRIMARY KEY, Company_Code VARCHAR(10), Company_Name VARCHAR(50));
-- PROCEDURE Dim_Company_Select
SELECT Company_Id, Company_Code, Company_Name FROM Dim_Company WHERE (COALESCE(@Company_Id, 0) = 0 OR Company_Id = @Company_Id) AND (COALESCE(@Company_Code, '') = '' OR Company_Code = @Company_Code) ORDER BY Company_Id;
-- PROCEDURE Dim_Company_Insert
INSERT INTO Dim_Company (Company_Code, Company_Name) VALUES (@Company_Code, @Company_Name);
-- PROCEDURE Dim_Company_Update
UPDATE Dim_Company SET Company_Code = @Company_Code, Company_Name = @Company_Name WHERE Company_Id = @Company_Id;
-- TABLE Dim_Date
CREATE TABLE IF NOT EXISTS Dim_Date (Date_Id INT PRIMARY KEY, The_Date DATETIME, The_Year INT, Month_Of_Year INT, Day_Of_Month INT);
-- PROCEDURE Dim_Date_Insert
DELETE FROM Dim_Date WHERE @FirstCall = 1;
WITH RECURSIVE d(x) AS (SELECT date(@StartDate) UNION ALL SELECT date(x, '+1 day') FROM d WHERE x < date(@EndDate))
INSERT INTO Dim_Date (Date_Id, The_Date, The_Year, Month_Of_Year, Day_Of_Month)
SELECT CAST(strftime('%Y%m%d', x) AS INT), x, CAST(strftime('%Y', x) AS INT), CAST(strftime('%m', x) AS INT), CAST(strftime('%d', x) AS INT) FROM d;
-- PROCEDURE Dim_Date_Select
SELECT f.The_Date AS StartDate, l.The_Date AS EndDate FROM (SELECT The_Date FROM Dim_Date ORDER BY The_Date LIMIT 1) f, (SELECT The_Date FROM Dim_Date ORDER BY The_Date DESC LIMIT 1) l;
-- TABLE Dim_FiscalPeriodDef
CREATE TABLE IF NOT EXISTS Dim_FiscalPeriodDef (FiscalPeriod_Id INTEGER PRIMARY KEY, Month_Of_Year INT, The_Month VARCHAR(15));
-- PROCEDURE Dim_FiscalPeriodDef_Select
SELECT FiscalPeriod_Id, Month_Of_Year, The_Month FROM Dim_FiscalPeriodDef WHERE (COALESCE(@FiscalPeriod_Id, 0) = 0 OR FiscalPeriod_Id = @FiscalPeriod_Id) AND (COALESCE(@Month_Of_Year, 0) = 0 OR Month_Of_Year = @Month_Of_Year) ORDER BY Month_Of_Year;
-- PROCEDURE Dim_FiscalPeriodDef_Insert
INSERT INTO Dim_FiscalPeriodDef (Month_Of_Year, The_Month) VALUES (@Month_Of_Year, @The_Month);
-- PROCEDURE Dim_FiscalPeriodDef_Update
UPDATE Dim_FiscalPeriodDef SET The_Month = @The_Month WHERE Month_Of_Year = @Month_Of_Year;
INSERT INTO Dim_FiscalPeriodDef (Month_Of_Year, The_Month) SELECT @Month_Of_Year, @The_Month WHERE NOT EXISTS (SELECT 1 FROM Dim_FiscalPeriodDef WHERE Month_Of_Year = @Month_Of_Year);
-- TABLE DiagTables
CREATE TABLE IF NOT EXISTS DiagTables (TableName VARCHAR(128), ConvStatus INT, ConvMessage VARCHAR(2000));
-- PROCEDURE sysaf_SSISPackages_Delete
ATTACH DATABASE (SELECT substr(file, 1, length(file) - length('master.db')) || 'msdb.db' FROM pragma_database_list WHERE name = 'main') AS msdb;
DELETE FROM msdb.sysssispackages WHERE folderid IN (SELECT c.folderid FROM msdb.sysssispackagefolders r JOIN msdb.sysssispackagefolders s ON s.parentfolderid = r.folderid JOIN msdb.sysssispackagefolders c ON c.parentfolderid = s.folderid WHERE r.parentfolderid = '00000000-0000-0000-0000-000000000000' AND r.foldername = @Root_Folder_Name AND s.foldername = @Site_Folder_Name AND (COALESCE(@Comp_Folder_Name, '') = '' OR c.foldername = @Comp_Folder_Name)) AND (COALESCE(@Package_Name, '') = '' OR name = @Package_Name) AND (COALESCE(@Delete_Custom, 0) = 1 OR name LIKE 'Stage\_%' ESCAPE '\');
DETACH DATABASE msdb;
