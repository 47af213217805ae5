/*
 * Wraps master-database stored procedures for servers, settings, sites and site-company links.
 * Each method packs its arguments into a SqlParameter array, runs one procedure through Helper,
 * and returns either a DataSet or a string that is empty on success. Every method follows the same
 * sequence. When LogClass.ServerLogRequired is set, it logs the start with its arguments and keeps
 * the returned time. It then makes the call inside try. On any exception it logs it and returns
 * Helper.ErrorDataSet or Helper.ErrorString, built from the message and stack trace, instead of
 * rethrowing. Several overloads share one select or delete procedure and differ only in which
 * parameters they send. SiteClass creates one SiteCompanyClass and one SiteUserClass in its
 * constructor and exposes them as Company and User.
 */
#region Using Directives

using System;
using System.Data;
using System.Data.SqlClient;

using BELMEVEL.Analytics.Logging;

#endregion

namespace BELMEVEL.Analytics.BusinessObjects
  {
  /// <summary>
  /// Masterdb interface functions
  /// </summary>
  public partial class MasterDb
    {
    /// <summary>
    /// Masterdb interface functions on Server master
    /// </summary>
    public partial class ServerClass
      {
      #region Class Variables

      /// <summary>
      /// Prefix for every log entry written by this class, formed from MasterDb.ClassName with
      /// .ServerClass appended, so server entries can be told apart from settings and site entries
      /// that use the same method names.
      /// </summary>
      static string ClassName = MasterDb.ClassName + ".ServerClass";

      #endregion

      /// <summary>
      /// Update Server
      /// </summary>
      /// <param name="ServerId">Server identifier</param>
      /// <param name="Remote">Remote</param>
      /// <param name="ServerName">Server name</param>
      /// <param name="ConnectionMethod">Connection method</param>
      /// <param name="AdminPort">Admin port</param>
      /// <param name="Port">Port</param>
      /// <param name="Stopped">Stopped</param>
      /// <param name="Reason">Reason</param>
      /// <returns>Dataset of results</returns>
      public DataSet Update(int ServerId, Boolean Remote, string ServerName, int ConnectionMethod, string AdminPort, string Port, bool Stopped, string Reason)
        {
        // StartTime starts as the current time but is only read by the log calls, and those are
        // all gated on the same flag, so when logging is off the value is never used.
        DateTime StartTime = DateTime.Now;
        // Text written to the log for this method; the same pattern is repeated in every method
        // below, and overloads reuse one name.
        string MethodName = "Update";
        SqlParameter[] params1;

        // WriteMethodStart returns the time that the later exception and end entries measure from.
        // It runs before try, so an exception it throws reaches the caller instead of becoming an
        // error DataSet.
        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, ServerId, Remote, ServerName, ConnectionMethod,  AdminPort, Port, Stopped, Reason);

        try
          {
          // Eight parameters in the order the log call lists them. The int identifier widens
          // without loss into BigInt. ConnectionMethod goes into TinyInt, which only holds 0 to
          // 255.
          params1 = new SqlParameter[8];
          params1[0] = Helper.NewParameter("@Server_Id",            SqlDbType.BigInt, ServerId);
          // The Remote flag is sent under the name @Server_UseWebService.
          params1[1] = Helper.NewParameter("@Server_UseWebService", SqlDbType.Bit, Remote);
          params1[2] = Helper.NewParameter("@Server_MachineName",   SqlDbType.VarChar, 100, ServerName);
          params1[3] = Helper.NewParameter("@Server_ConnectMet",    SqlDbType.TinyInt, ConnectionMethod);
          params1[4] = Helper.NewParameter("@Server_AdminPort",     SqlDbType.VarChar, 50, AdminPort);
          params1[5] = Helper.NewParameter("@Server_Port",          SqlDbType.VarChar, 50, Port);
          // Stopped and Reason go into the same two parameters that SetServerStatus sends, so
          // either method can set them.
          params1[6] = Helper.NewParameter("@Server_Stopped",       SqlDbType.Bit, Stopped);
          params1[7] = Helper.NewParameter("@Server_StoppedReason", SqlDbType.VarChar, 100, Reason); 

          // The result comes straight from CallFillDataSet with its table named ServerDetails;
          // nothing here checks or reshapes it.
          return Helper.CallFillDataSet("sysaf_ServerMaster_Update", "ServerDetails", params1);
          }
        catch (Exception e) 
          { 
          // Any failure while building parameters or calling the procedure lands here. It is
          // logged with the elapsed-time base from the start entry and turned into a DataSet
          // return value rather than rethrown.
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          // Runs after both the normal return and the error return, so each logged call also gets
          // an end entry, written after the exception entry when there was one.
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Delete a server
      /// </summary>
      /// <param name="ServerId">Server identifier</param>
      /// <returns>A empty string if success, error message if fails</returns>
      public string  Delete(int ServerId)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Delete";
        SqlParameter[] params1;

        // Same start-logging step as Update: it happens outside try, and only the id is logged.
        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, ServerId);
        
        try
          {
          params1 = new SqlParameter[1];
          params1[0] = Helper.NewParameter("@Server_Id", SqlDbType.BigInt, ServerId);

          // The procedure's result is discarded. Reaching the next line is the only success
          // signal, and the empty string then tells the caller nothing failed.
          Helper.CallExecuteNonQuery("sysaf_ServerMaster_Delete", params1);

          return string.Empty;
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          // Failure comes back as the ErrorString text rather than an exception, so a caller has
          // to inspect the returned string to learn whether the delete happened.
          return Helper.ErrorString(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Update a server status
      /// </summary>
      /// <param name="ServerId">Server identifier</param>
      /// <param name="Status">Status</param>
      /// <param name="Reason">Reason</param>
      /// <returns>A empty string if success, error message if fails</returns>
      public string SetServerStatus(int ServerId, bool Status, string Reason)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "SetServerStatus";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName,  ServerId, Status, Reason);
        

        try
          {
          // Unlike most methods here, these parameters are built directly with SqlParameter,
          // setting only Value. For the VarChar(100) reason, ADO.NET sends at most the parameter's
          // Size, so a longer Reason is cut to 100 characters.
          params1 = new SqlParameter[3];
          params1[0] = new SqlParameter("@Server_Id", SqlDbType.BigInt) { Value = ServerId };
          // Status is sent as @Server_Stopped, the parameter Update fills from its Stopped
          // argument.
          params1[1] = new SqlParameter("@Server_Stopped", SqlDbType.Bit) { Value = Status };
          params1[2] = new SqlParameter("@Server_StoppedReason", SqlDbType.VarChar, 100) { Value = Reason };

          // Only the id, stopped flag and reason are sent, so the status changes without resending
          // the name, ports or connection method that Update requires.
          Helper.CallExecuteNonQuery("sysaf_ServerMaster_UpdateStatus", params1);

          return string.Empty;
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorString(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }
      }

    /// <summary>
    /// Masterdb interface functions on Settings master
    /// </summary>
    public class SettingsClass
      {
      #region Class Variables

      /// <summary>
      /// Log prefix for settings calls, kept separate from the server and site prefixes.
      /// </summary>
      static string ClassName = MasterDb.ClassName + ".SettingsClass";

      #endregion

      /// <summary>
      /// Select all Settings
      /// </summary>
      /// <returns>Dataset of results</returns>
      public DataSet  SelectAll()
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "SelectAll";

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName);

        try
          {
          // A null parameter list means no @Setting_Id, @User_Code or @Setting_Location is sent.
          // Every settings select fills a table named SettingsDetails from the same procedure.
          return Helper.CallFillDataSet("sysaf_SettingsMaster_Select", "SettingsDetails", null);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Select a setting
      /// </summary>
      /// <param name="SettingId">Setting identifier</param>
      /// <returns>Dataset of results</returns>
      public DataSet  Select(int SettingId)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Select";
        SqlParameter[] params1;

        // All three Select overloads log under the same method name, so only the logged arguments
        // show which one ran.
        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SettingId);
        
        try
          {
          params1 = new SqlParameter[1];
          // Sends only @Setting_Id to the procedure that SelectAll calls with no parameters.
          params1[0] = Helper.NewParameter("@Setting_Id", SqlDbType.BigInt, SettingId);

          return Helper.CallFillDataSet("sysaf_SettingsMaster_Select", "SettingsDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Select all settings belonging to a user
      /// </summary>
      /// <param name="UserCode">Users code</param>
      /// <returns>Dataset of results</returns>
      public DataSet  Select(string UserCode)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Select";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, UserCode);

        try
          {
          params1 = new SqlParameter[1];
          // User codes go in as VarChar(10). Every settings method that takes UserCode uses this
          // same width.
          params1[0] = Helper.NewParameter("@User_Code", SqlDbType.VarChar, 10, UserCode);

          return Helper.CallFillDataSet("sysaf_SettingsMaster_Select", "SettingsDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Select a setting belonging to a user
      /// </summary>
      /// <param name="UserCode">Users code</param>
      /// <param name="Location">Setting location</param>
      /// <returns>Dataset of results</returns>
      public DataSet  Select(string UserCode, string Location)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Select";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, UserCode, Location);

        try
          {
          params1 = new SqlParameter[2];
          params1[0] = Helper.NewParameter("@User_Code",        SqlDbType.VarChar, 10, UserCode);
          // Sends both the user code and a VarChar(50) location, the same pair Update sends along
          // with a name and value.
          params1[1] = Helper.NewParameter("@Setting_Location", SqlDbType.VarChar, 50, Location);

          return Helper.CallFillDataSet("sysaf_SettingsMaster_Select", "SettingsDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Update a setting
      /// </summary>
      /// <param name="UserCode">Users code</param>
      /// <param name="Location">Setting location</param>
      /// <param name="Name">Setting name</param>
      /// <param name="Value">Setting value</param>
      /// <returns>Dataset of results</returns>
      public DataSet  Update(string UserCode, string Location, string Name, string Value)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Update";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, UserCode, Location, Name, Value);

        try
          {
          // No setting id is passed; the user code, location and name are what is sent to the
          // update procedure.
          params1 = new SqlParameter[4];
          params1[0] = Helper.NewParameter("@User_Code",        SqlDbType.VarChar, 10, UserCode);
          params1[1] = Helper.NewParameter("@Setting_Location", SqlDbType.VarChar, 50, Location);
          params1[2] = Helper.NewParameter("@Setting_Name",     SqlDbType.VarChar, 50, Name);
          // The value gets the widest parameter in this file, VarChar(5000), while name and
          // location are limited to 50 characters.
          params1[3] = Helper.NewParameter("@Setting_Value",    SqlDbType.VarChar, 5000, Value);

          // Returns the procedure's result under SettingsDetails, the same table name the selects
          // use.
          return Helper.CallFillDataSet("sysaf_SettingsMaster_Update", "SettingsDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Delete a setting
      /// </summary>
      /// <param name="SettingId">Setting identifier</param>
      /// <returns>A empty string if success, error message if fails</returns>
      public string  Delete(int SettingId)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Delete";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SettingId);

        try
          {
          params1 = new SqlParameter[1];
          // Delete(int) and Delete(string) call the same delete procedure; this overload sends
          // only @Setting_Id.
          params1[0] = Helper.NewParameter("@Setting_Id", SqlDbType.BigInt, SettingId);

          Helper.CallExecuteNonQuery("sysaf_SettingsMaster_Delete", params1);

          return string.Empty;
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          // As with the other deletes, the error text is returned instead of thrown, and success
          // is reported only as an empty string.
          return Helper.ErrorString(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Delete settings for a user
      /// </summary>
      /// <param name="UserCode">Users code</param>
      /// <returns>A empty string if success, error message if fails</returns>
      public string  Delete(string UserCode)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Delete";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, UserCode);
        
        try
          {
          params1 = new SqlParameter[1];
          // Sends only @User_Code, with no setting id, to the same procedure Delete(int) uses.
          params1[0] = Helper.NewParameter("@User_Code", SqlDbType.VarChar, 10, UserCode);

          Helper.CallExecuteNonQuery("sysaf_SettingsMaster_Delete", params1);

          return string.Empty;
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          // Any failure, including one from the database call, ends here and is reported as the
          // returned string.
          return Helper.ErrorString(e.Message, e.StackTrace); 
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }
      }

    /// <summary>
    /// Masterdb interface functions on Site master
    /// </summary>
    public partial class SiteClass
      {
      #region Class Variables

      /// <summary>
      /// The nested SiteCompanyClass and SiteUserClass build their log names from this prefix.
      /// </summary>
      static string ClassName = MasterDb.ClassName + ".SiteClass";

      /// <summary>
      /// Site company functions
      /// </summary>
      public SiteCompanyClass Company;

      /// <summary>
      /// Site user functions
      /// </summary>
      public SiteUserClass User;

      #endregion


      #region Classes

      /// <summary>
      /// Masterdb interface functions on Site company master
      /// </summary>
      public partial class SiteCompanyClass
        {
        /// <summary>
        /// Select all Site company records for a specific site
        /// </summary>
        /// <param name="SiteId">Site identifier</param>
        /// <returns>Dataset of results</returns>
        public DataSet  SelectBySite(int SiteId)
          {
          DateTime StartTime = DateTime.Now;
          string MethodName = "SelectBySite";
          SqlParameter[] params1;

          // ClassName is this class's own, declared in its other part, so company calls are
          // logged under SiteClass.SiteCompanyClass.
          if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SiteId);

          try
            {
            params1 = new SqlParameter[1];
            // Sends only @Site_Id. SelectByCompany below calls the same procedure with @Company_Id
            // instead, and both fill a table named SiteCompanyDetails.
            params1[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

            return Helper.CallFillDataSet("sysaf_SiteCompanies_Select", "SiteCompanyDetails", params1);
            }
          catch (Exception e) 
            { 
            if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
            return Helper.ErrorDataSet(e.Message, e.StackTrace);
            }
          finally 
            { 
            if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
            }
          }

        /// <summary>
        /// Select all Site company records for a specific company
        /// </summary>
        /// <param name="CompanyId">Company identifier</param>
        /// <returns>Dataset of results</returns>
        public DataSet  SelectByCompany(int CompanyId)
          {
          DateTime StartTime = DateTime.Now;
          string MethodName = "SelectByCompany";
          SqlParameter[] params1;

          if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, CompanyId);

          try
            {
            params1 = new SqlParameter[1];
            // Sends only @Company_Id, so the lookup runs from the company side of the same
            // site-company procedure.
            params1[0] = Helper.NewParameter("@Company_Id", SqlDbType.BigInt, CompanyId);

            return Helper.CallFillDataSet("sysaf_SiteCompanies_Select", "SiteCompanyDetails", params1);
            }
          catch (Exception e) 
            { 
            if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
            return Helper.ErrorDataSet(e.Message, e.StackTrace);
            }
          finally 
            { 
            if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
            }
          }

        /// <summary>
        /// Update the companies of a site
        /// </summary>
        /// <param name="SiteId">Site identifier</param>
        /// <param name="CompanyId">Company identifier</param>
        /// <returns>A empty string if success, error message if fails</returns>
        public string Update(int SiteId, int[] CompanyId)
          {
          DateTime StartTime = DateTime.Now;
          string MethodName = "Update";
          SqlParameter[] params1;

          // Only SiteId is logged; the company ids in the array do not appear in the start entry.
          if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SiteId);

          try
            {
            // One parameter array is built once and reused for every company. @SiteCompany_Id
            // stays -1 and @Site_Id stays SiteId on each call; only @Company_Id changes.
            params1 = new SqlParameter[3];
            params1[0] = Helper.NewParameter("@SiteCompany_Id", SqlDbType.BigInt, -1);
            params1[1] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);
            // The 0 given here is replaced before each call and is never sent on its own.
            params1[2] = Helper.NewParameter("@Company_Id", SqlDbType.BigInt, 0);
            // One procedure call per element, in array order. For {4, 7}, the procedure runs
            // twice: first with @Company_Id 4, then with 7. An empty array makes no call and still
            // returns an empty string. A null array throws at CompanyId.Length and ends in the
            // error string.
            for (int i = 0; i < CompanyId.Length; i++)
              {
              // Setting Value on the shared parameter object changes what the next call sends. An
              // exception on any call stops the loop, so later ids are not sent while earlier
              // calls have already run.
              params1[2].Value = CompanyId[i];
              Helper.CallExecuteNonQuery("sysaf_SiteCompanies_Update", params1);
              }
            return string.Empty;
            }
          catch (Exception e) 
            { 
            if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
            return Helper.ErrorString(e.Message, e.StackTrace);
            }
          finally 
            { 
            if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
            }
          }
        }

      #endregion


      /// <summary>
      /// SiteClass constructor
      /// </summary>
      public SiteClass()
        {
        // Each SiteClass gets its own pair of nested helper objects. The fields are public and not
        // read-only, so callers can replace them after construction.
        Company = new SiteCompanyClass();
        User = new SiteUserClass();
        }

      /// <summary>
      /// Select all sites
      /// </summary>
      /// <returns>Dataset of results</returns>
      public DataSet SelectAll()
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "SelectAll";

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName);

        try
          {
          // The parameterless form of the site select procedure. The overloads below send
          // @Server_Id, @Site_Id or @Site_Description to the same procedure, and all fill
          // SiteDetails.
          return Helper.CallFillDataSet("sysaf_SiteMaster_Select", "SiteDetails", null);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Select all sites belonging to a server
      /// </summary>
      /// <param name="ServerId">Server identifier</param>
      /// <returns>Dataset of results</returns>
      public DataSet SelectAll(int ServerId)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "SelectAll";
        SqlParameter[] params1;

        // Shares the logged name SelectAll with the parameterless overload, so only the logged
        // ServerId tells the two apart.
        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, ServerId);

        try
          {
          params1 = new SqlParameter[1];
          params1[0] = Helper.NewParameter("@Server_Id", SqlDbType.BigInt, ServerId);

          return Helper.CallFillDataSet("sysaf_SiteMaster_Select", "SiteDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Select a site
      /// </summary>
      /// <param name="SiteId">Site identifier</param>
      /// <returns>Dataset of results</returns>
      public DataSet Select(int SiteId)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Select";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SiteId);

        try
          {
          params1 = new SqlParameter[1];
          // Sends only @Site_Id, as BigInt widened from the int argument.
          params1[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

          return Helper.CallFillDataSet("sysaf_SiteMaster_Select", "SiteDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Select a site by description
      /// </summary>
      /// <param name="Description">Site description</param>
      /// <returns>Dataset of results</returns>
      public DataSet Select(string Description)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Select";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, Description);

        try
          {
          params1 = new SqlParameter[1];
          // Looks up by description as VarChar(100), the same width Update uses for
          // @Site_Description.
          params1[0] = Helper.NewParameter("@Site_Description", SqlDbType.VarChar, 100, Description);

          return Helper.CallFillDataSet("sysaf_SiteMaster_Select", "SiteDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Update a site
      /// </summary>
      /// <param name="SiteId">Site identifier</param>
      /// <param name="ServerId">Server identifier</param>
      /// <param name="Description">Description</param>
      /// <param name="Locked">Locked</param>
      /// <param name="LockedReason">Locked reason</param>
      /// <param name="SQLServer">SQL server</param>
      /// <param name="UseNtSecurity">Use NT security</param>
      /// <param name="SQLLoginId">SQL login Id</param>
      /// <param name="SQLPassword">SQL password</param>
      /// <param name="Collation">Collation</param>
      /// <param name="SQLDataBase">SQL database</param>
      /// <param name="StagingDataBase">Staging database</param>
      /// <param name="SubjectDataBase">Subjetc database</param>
      /// <param name="OlapServer">Olap server</param>
      /// <param name="OlapVersion">Olap version</param>
      /// <param name="OlapDatabase">Olap database</param>
      /// <param name="SsisServer">Ssis server</param>
      /// <param name="SiteVersion">Site version</param>
      /// <returns>Dataset of results</returns>
      public DataSet Update(int SiteId, int ServerId, string Description, Boolean Locked, string LockedReason, string SQLServer,
                            Boolean UseNtSecurity, string SQLLoginId, string SQLPassword, string Collation, string SQLDataBase,
                            string StagingDataBase, string SubjectDataBase, string OlapServer, int OlapVersion, string OlapDatabase,
                            string SsisServer, String SiteVersion)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Update";
        SqlParameter[] params1;

        // Before logging, the password is replaced by a run of asterisks of the same length: "abc"
        // logs as "***", and a null password logs as an empty string. Every other argument is
        // logged as given.
        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SiteId, ServerId, Description,
          Locked, LockedReason, SQLServer, UseNtSecurity, SQLLoginId, "".PadRight(SQLPassword == null ? 0 : SQLPassword.Length, '*'), Collation,
          SQLDataBase, StagingDataBase, SubjectDataBase, OlapServer, OlapVersion, OlapDatabase, SsisServer, SiteVersion);

        try
          {
          // Nineteen parameters for eighteen arguments; the extra one is @Site_DatabasesCreated.
          params1 = new SqlParameter[19];
          params1[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);
          params1[1] = Helper.NewParameter("@Server_Id", SqlDbType.BigInt, ServerId);
          params1[2] = Helper.NewParameter("@Site_Description", SqlDbType.VarChar, 100, Description);
          params1[3] = Helper.NewParameter("@Site_Locked", SqlDbType.Bit, Locked);
          params1[4] = Helper.NewParameter("@Site_LockedReason", SqlDbType.VarChar, 250, LockedReason);
          params1[5] = Helper.NewParameter("@Site_SQLServer", SqlDbType.VarChar, 50, SQLServer);
          params1[6] = Helper.NewParameter("@Site_SQLUseNtSecurity", SqlDbType.Bit, UseNtSecurity);
          params1[7] = Helper.NewParameter("@Site_SQLLoginId", SqlDbType.VarChar, 50, SQLLoginId);
          // The unmasked password is sent here, in VarChar(200); only its masked form went to the
          // log.
          params1[8] = Helper.NewParameter("@Site_SQLPassword", SqlDbType.VarChar, 200, SQLPassword);
          params1[9] = Helper.NewParameter("@Site_SQLCollation", SqlDbType.VarChar, 50, Collation);
          params1[10] = Helper.NewParameter("@Site_SQLDatabase", SqlDbType.VarChar, 50, SQLDataBase);
          params1[11] = Helper.NewParameter("@Site_StagingDatabase", SqlDbType.VarChar, 50, StagingDataBase);
          params1[12] = Helper.NewParameter("@Site_SubjectDatabase", SqlDbType.VarChar, 50, SubjectDataBase);
          // This flag is sent as true on every update, and no argument can change it.
          params1[13] = Helper.NewParameter("@Site_DatabasesCreated", SqlDbType.Bit,  true);
          params1[14] = Helper.NewParameter("@Site_OLAPServer", SqlDbType.VarChar, 50, OlapServer);
          // OlapVersion is the only Int parameter; the identifiers above go in as BigInt.
          params1[15] = Helper.NewParameter("@Site_OLAPVersion", SqlDbType.Int, OlapVersion);
          params1[16] = Helper.NewParameter("@Site_OLAPDatabase", SqlDbType.VarChar, 50, OlapDatabase);
          params1[17] = Helper.NewParameter("@Site_SSISServer", SqlDbType.VarChar, 50, SsisServer);
          // Site version is VarChar(10), the same width SetSiteVersion uses.
          params1[18] = Helper.NewParameter("@Site_Version", SqlDbType.VarChar, 10, SiteVersion);

          // Returns the update procedure's result under SiteDetails, the table name the site
          // selects also use.
          return Helper.CallFillDataSet("sysaf_SiteMaster_Update", "SiteDetails", params1);
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorDataSet(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Delete a site
      /// </summary>
      /// <param name="SiteId">Site identifier</param>
      /// <returns>A empty string if success, error message if fails</returns>
      public string Delete(int SiteId)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "Delete";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SiteId);

        try
          {
          params1 = new SqlParameter[1];
          params1[0] = Helper.NewParameter("@Site_Id", SqlDbType.BigInt, SiteId);

          // The delete procedure's result is discarded, and the empty string below is the only
          // success signal.
          Helper.CallExecuteNonQuery("sysaf_SiteMaster_Delete", params1);

          return string.Empty;
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorString(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Set a site status
      /// </summary>
      /// <param name="SiteId">Site identifier</param>
      /// <param name="Status">Status</param>
      /// <param name="Reason">Reason</param>
      /// <returns>A empty string if success, error message if fails</returns>
      public string SetSiteStatus(int SiteId, bool Status, string Reason)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "SetSiteStatus";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SiteId, Status, Reason);

        try
          {
          // Built directly with SqlParameter, like the server status method. Status feeds
          // @Site_Locked, and the reason is limited to 250 characters, the width Update also gives
          // @Site_LockedReason.
          params1 = new SqlParameter[3];
          params1[0] = new SqlParameter("@Site_Id", SqlDbType.BigInt) { Value = SiteId };
          params1[1] = new SqlParameter("@Site_Locked", SqlDbType.Bit) { Value = Status };
          params1[2] = new SqlParameter("@Site_LockedReason", SqlDbType.VarChar, 250) { Value = Reason };

          // Only the lock flag and reason are sent, so the site's lock state changes without
          // resending the connection and database fields Update requires.
          Helper.CallExecuteNonQuery("sysaf_SiteMaster_UpdateStatus", params1);

          return string.Empty;
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          return Helper.ErrorString(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }

      /// <summary>
      /// Set a site version
      /// </summary>
      /// <param name="SiteId">Site identifier</param>
      /// <param name="Version">Version</param>
      /// <returns>A empty string if success, error message if fails</returns>
      public string SetSiteVersion(int SiteId, string Version)
        {
        DateTime StartTime = DateTime.Now;
        string MethodName = "SetSiteVersion";
        SqlParameter[] params1;

        if (LogClass.ServerLogRequired) StartTime = LogClass.WriteMethodStart(ClassName, MethodName, SiteId, Version);

        try
          {
          // Sends only the id and a VarChar(10) version. Because these parameters are built
          // directly with that Size, a version longer than 10 characters is cut to 10 before it
          // reaches the server.
          params1 = new SqlParameter[2];
          params1[0] = new SqlParameter("@Site_Id", SqlDbType.BigInt) { Value = SiteId };
          params1[1] = new SqlParameter("@Site_Version", SqlDbType.VarChar, 10) { Value = Version };

          // Sends the version alone, without the other site fields that Update passes.
          Helper.CallExecuteNonQuery("sysaf_SiteMaster_UpdateVersion", params1);

          return string.Empty;
          }
        catch (Exception e) 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodException(ClassName, MethodName, e.Message, StartTime);
          // Any failure is logged and returned as the ErrorString text; the method does not
          // rethrow.
          return Helper.ErrorString(e.Message, e.StackTrace);
          }
        finally 
          { 
          if (LogClass.ServerLogRequired) LogClass.WriteMethodEnd(ClassName, MethodName, StartTime);
          }
        }
      }
    }
  }
