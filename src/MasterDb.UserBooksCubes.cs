/*
 * Reads and writes user master records and per-user, per-site book and cube rights through stored
 * procedures. UserClass calls the sysaf_UserMaster procedures and its constructor creates the
 * Book, Cube and Template helpers that callers reach through public fields. Most methods share one
 * shape: optional start logging, parameter building, one Helper call, and on failure exception
 * logging plus an error value from Helper. The DataTable Update methods parse each row and pass
 * complete rows to a per-row Update that rethrows, so the first failing row ends the batch with
 * earlier rows already written.
 */
namespace BELMEVEL.Analytics.BusinessObjects
{
  using System;
  using System.Data;
  using System.Data.SqlClient;

  using BELMEVEL.Analytics.Data;
  using BELMEVEL.Analytics.Logging;
  using BELMEVEL.Analytics.Utilities;

  public partial class MasterDb
  {
    public partial class UserClass
    {
      /// <summary>
      /// Private, yet the nested UserBookClass reads it to build its own prefix, which a nested
      /// type is allowed to do.
      /// </summary>
      private static string ClassName = MasterDb.ClassName + ".UserClass";

      public UserBookClass Book;

      public UserCubeClass Cube;

      public UserTemplateClass Template;

      /// <summary>
      /// Creates the three helpers, so Book, Cube and Template are set as soon as a UserClass
      /// exists and stay set unless a caller reassigns these public fields.
      /// </summary>
      public UserClass ()
      {
        Book = new UserBookClass ();
        Cube = new UserCubeClass ();
        Template = new UserTemplateClass ();
      }

      public DataSet SelectAll ()
      {
        // Seeded so the catch and finally blocks have a start time even when ServerLogRequired is
        // false; the same seeding is repeated in each method below.
        DateTime methodStartTime = DateTime.Now;

        const string methodName = "SelectAll";

        if ( LogClass.ServerLogRequired )
        {
          methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName );
        }

        try
        {
          // Calls the procedure with no parameters at all, where the Select overloads send
          // @User_Id or @User_Code.
          return Helper.CallFillDataSet ( "sysaf_UserMaster_Select", "OperatorDetails", null );
        }
        catch ( Exception ex )
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

          // The exception is not rethrown; the caller gets the DataSet Helper.ErrorDataSet builds
          // from the message and stack trace.
          return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
        }
        finally
        {
          // The finally block runs after either return, so an end entry follows both a success and
          // an exception entry.
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
        }
      }

      public DataSet Select ( int UserId )
      {
        DateTime methodStartTime = DateTime.Now;

        const string methodName = "Select";

        if ( LogClass.ServerLogRequired )
        {
          methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserId );
        }

        try
        {
          SqlParameter[] parameters = new SqlParameter[1];

          // Same procedure and result name as SelectAll; only @User_Id is sent.
          parameters[0] = Helper.NewParameter ( "@User_Id", SqlDbType.BigInt, UserId );

          return Helper.CallFillDataSet ( "sysaf_UserMaster_Select", "OperatorDetails", parameters );
        }
        catch ( Exception ex )
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

          return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
        }
        finally
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
        }
      }

      public DataSet Select ( string UserCode )
      {
        DateTime methodStartTime = DateTime.Now;

        const string methodName = "Select";

        if ( LogClass.ServerLogRequired )
        {
          methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserCode );
        }

        try
        {
          SqlParameter[] parameters = new SqlParameter[1];

          // The user code is sent as VarChar with size 20, where the id overload sends a BigInt.
          parameters[0] = Helper.NewParameter ( "@User_Code", SqlDbType.VarChar, 20, UserCode );

          return Helper.CallFillDataSet ( "sysaf_UserMaster_Select", "OperatorDetails", parameters );
        }
        catch ( Exception ex )
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

          return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
        }
        finally
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
        }
      }

      /// <summary>
      /// Sends all user fields in a single call to sysaf_UserMaster_Update and returns its result
      /// as a DataSet.
      /// </summary>
      public DataSet Update ( int UserId, string UserCode, bool Locked, bool LoggedIn, bool AutomaticLogin, bool ViewTemplates, bool ViewBooks, bool CreateBooks, bool ChangeBooks, bool DeleteBooks, bool ViewCubes, int DefaultSite, int CurrentSite, string LockedReason )
      {
        DateTime methodStartTime = DateTime.Now;

        const string methodName = "Update";

        if ( LogClass.ServerLogRequired )
        {
          methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserId, UserCode, Locked, LoggedIn, AutomaticLogin, ViewTemplates, ViewBooks, CreateBooks, ChangeBooks, DeleteBooks, DefaultSite, CurrentSite, LockedReason );
        }

        try
        {
          // One slot per argument, filled in argument order; the array length and the indexes 0 to
          // 13 must change together if a field is added or removed.
          SqlParameter[] parameters = new SqlParameter[14];

          parameters[0] = Helper.NewParameter ( "@User_Id", SqlDbType.BigInt, UserId );
          parameters[1] = Helper.NewParameter ( "@User_Code", SqlDbType.VarChar, 20, UserCode );
          // The bool flags go out as Bit parameters, the id and both sites as BigInt, and the two
          // strings as VarChar of 20 and 250.
          parameters[2] = Helper.NewParameter ( "@User_Locked", SqlDbType.Bit, Locked );
          parameters[3] = Helper.NewParameter ( "@User_LoggedIn", SqlDbType.Bit, LoggedIn );
          parameters[4] = Helper.NewParameter ( "@User_AutomaticLogin", SqlDbType.Bit, AutomaticLogin );
          parameters[5] = Helper.NewParameter ( "@User_AllowViewTemplates", SqlDbType.Bit, ViewTemplates );
          parameters[6] = Helper.NewParameter ( "@User_AllowViewBooks", SqlDbType.Bit, ViewBooks );
          parameters[7] = Helper.NewParameter ( "@User_AllowCreateBooks", SqlDbType.Bit, CreateBooks );
          parameters[8] = Helper.NewParameter ( "@User_AllowChangeBooks", SqlDbType.Bit, ChangeBooks );
          parameters[9] = Helper.NewParameter ( "@User_AllowDeleteBooks", SqlDbType.Bit, DeleteBooks );
          parameters[10] = Helper.NewParameter ( "@User_AllowViewCubes", SqlDbType.Bit, ViewCubes );
          parameters[11] = Helper.NewParameter ( "@User_DefaultSite", SqlDbType.BigInt, DefaultSite );
          parameters[12] = Helper.NewParameter ( "@User_CurrentSite", SqlDbType.BigInt, CurrentSite );
          parameters[13] = Helper.NewParameter ( "@User_LockedReason", SqlDbType.VarChar, 250, LockedReason );

          // The result is returned under the same OperatorDetails name the Select methods pass.
          return Helper.CallFillDataSet ( "sysaf_UserMaster_Update", "OperatorDetails", parameters );
        }
        catch ( Exception ex )
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

          return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
        }
        finally
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
        }
      }

      public string UpdateLoggedIn ( int UserId, bool LoggedIn, int CurrentSite )
      {
        DateTime methodStartTime = DateTime.Now;

        const string methodName = "UpdateLoggedIn";

        if ( LogClass.ServerLogRequired )
        {
          methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserId, LoggedIn, CurrentSite );
        }

        try
        {
          SqlParameter[] parameters = new SqlParameter[3];

          // Builds each SqlParameter directly and sets Value after construction, where the other
          // methods call Helper.NewParameter; the int and bool arguments are declared BigInt and
          // Bit.
          parameters[0] = new SqlParameter ( "@User_Id", SqlDbType.BigInt );
          parameters[0].Value = UserId;
          parameters[1] = new SqlParameter ( "@User_LoggedIn", SqlDbType.Bit );
          parameters[1].Value = LoggedIn;
          parameters[2] = new SqlParameter ( "@User_CurrentSite", SqlDbType.BigInt );
          parameters[2].Value = CurrentSite;

          // Nothing is read back; string.Empty is returned on success and the text from
          // Helper.ErrorString on failure.
          Helper.CallExecuteNonQuery ( "sysaf_UserMaster_UpdateLoggedIn", parameters );

          return string.Empty;
        }
        catch ( Exception ex )
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

          return Helper.ErrorString ( ex.Message, ex.StackTrace );
        }
        finally
        {
          if ( LogClass.ServerLogRequired )
            LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
        }
      }

      public class UserBookClass
      {
        /// <summary>
        /// Chains onto UserClass.ClassName, so log entries show the full nesting path of this
        /// class.
        /// </summary>
        private static string ClassName = MasterDb.UserClass.ClassName + ".UserBookClass";

        public UserBookClass ()
        {
        }

        public DataSet SelectAll ()
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "SelectAll";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName );
          }

          try
          {
            // No parameters here; SelectByUser and SelectBySite call the same procedure with a
            // single key each.
            return Helper.CallFillDataSet ( "sysaf_UserBooks_Select", "UserBookDetails", null );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public DataSet SelectByUser ( int UserId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "SelectByUser";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@User_Id", SqlDbType.BigInt, UserId );

            // Same procedure and result name as SelectAll, narrowed only by the @User_Id value
            // sent.
            return Helper.CallFillDataSet ( "sysaf_UserBooks_Select", "UserBookDetails", parameters );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public DataSet SelectBySite ( int SiteId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "SelectBySite";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, SiteId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@Site_Id", SqlDbType.BigInt, SiteId );

            // Same procedure again, this time sent only @Site_Id.
            return Helper.CallFillDataSet ( "sysaf_UserBooks_Select", "UserBookDetails", parameters );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        /// <summary>
        /// Applies a table of book rights one row at a time; each row must have User_Id, Site_Id,
        /// Item_Id and Enabled columns, with Item_Id holding the book id.
        /// </summary>
        public string Update ( DataTable UserBooks )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Update";

          // Gated on LogClass.LogRequired, whereas the per-row overload and the other methods
          // check ServerLogRequired; the table contents are not passed to the log.
          if ( LogClass.LogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName );
          }

          try
          {
            // A null table writes nothing and still returns string.Empty, as does a table with no
            // rows.
            if ( UserBooks != null )
            {
              foreach ( DataRow dr in UserBooks.Rows )
              {
                int UserId = 0;
                int SiteId = 0;
                int BookId = 0;
                bool Enabled = false;

                // Each cell is turned into text and parsed; a DBNull cell gives an empty string,
                // so TryParse fails and leaves 0. Text such as 12.5, or a number beyond
                // int.MaxValue, also gives 0.
                int.TryParse ( dr["User_Id"].ToString (), out UserId );
                int.TryParse ( dr["Site_Id"].ToString (), out SiteId );
                int.TryParse ( dr["Item_Id"].ToString (), out BookId );

                // bool.TryParse accepts True or False in any case; a cell holding 1 or Y fails to
                // parse and leaves Enabled false.
                bool.TryParse ( dr["Enabled"].ToString (), out Enabled );

                // A row with any id at 0 is skipped silently; for example User_Id 5, an empty
                // Site_Id and Item_Id 12 give SiteId 0 and no call.
                if ( UserId != 0 && SiteId != 0 && BookId != 0 )
                {
                  // Arguments go in the overload's order, site first. That overload rethrows, so a
                  // failure jumps to the catch below: earlier rows stay written and later rows are
                  // never sent.
                  Update ( SiteId, UserId, BookId, Enabled );
                }
              }
            }

            return string.Empty;
          }
          catch ( Exception ex )
          {
            if ( LogClass.LogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            // A missing column also lands here, since indexing a DataRow by an unknown column name
            // throws.
            return Helper.ErrorString ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.LogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        /// <summary>
        /// Writes one book right; unlike the other methods it returns nothing and rethrows after
        /// logging, so the table Update can stop at and report the first failure.
        /// </summary>
        public void Update ( int SiteId, int UserId, int BookId, bool Enabled )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Update";

          if ( LogClass.ServerLogRequired )
          {
            // Logs all four arguments, so each row passed on by the table Update gets its own
            // start entry when ServerLogRequired is on.
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, SiteId, UserId, BookId, Enabled );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[4];

            parameters[0] = Helper.NewParameter ( "@Site_Id", SqlDbType.BigInt, SiteId );
            parameters[1] = Helper.NewParameter ( "@User_Id", SqlDbType.BigInt, UserId );
            parameters[2] = Helper.NewParameter ( "@Book_Id", SqlDbType.BigInt, BookId );
            parameters[3] = Helper.NewParameter ( "@Enabled", SqlDbType.BigInt, Enabled );

            Helper.CallExecuteNonQuery ( "sysaf_UserBooks_Update", parameters );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            // The finally block still writes the end entry before the exception reaches the
            // caller.
            throw ex;
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public string Delete ( int UserBookId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Delete";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserBookId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            // Deletes by the user-book row id; DeleteByUser, DeleteBySite and DeleteByBook call
            // the same procedure with @User_Id, @Site_Id or @Book_Id instead, and which rows go
            // depends on the key the procedure receives.
            parameters[0] = Helper.NewParameter ( "@UserBook_Id", SqlDbType.BigInt, UserBookId );

            Helper.CallExecuteNonQuery ( "sysaf_UserBooks_Delete", parameters );

            return string.Empty;
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorString ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public string DeleteByUser ( int UserId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "DeleteByUser";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@User_Id", SqlDbType.BigInt, UserId );

            // string.Empty is returned once the call completes, however many rows the procedure
            // removed.
            Helper.CallExecuteNonQuery ( "sysaf_UserBooks_Delete", parameters );

            return string.Empty;
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorString ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public string DeleteBySite ( int SiteId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "DeleteBySite";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, SiteId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@Site_Id", SqlDbType.BigInt, SiteId );

            Helper.CallExecuteNonQuery ( "sysaf_UserBooks_Delete", parameters );

            return string.Empty;
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorString ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public string DeleteByBook ( int BookId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "DeleteByBook";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, BookId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@Book_Id", SqlDbType.BigInt, BookId );

            Helper.CallExecuteNonQuery ( "sysaf_UserBooks_Delete", parameters );

            return string.Empty;
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorString ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }
      }

      public partial class UserCubeClass
      {
        /// <summary>
        /// Cube rights per user and per site, handled the same way as books. Its ClassName is
        /// declared in its other part, with Delete.
        /// </summary>
        public UserCubeClass ()
        {
        }

        /// <summary>
        /// Same shape as UserBookClass.SelectAll, but against sysaf_UserCubes_Select and the
        /// UserCubeDetails name.
        /// </summary>
        public DataSet SelectAll ()
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "SelectAll";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName );
          }

          try
          {
            return Helper.CallFillDataSet ( "sysaf_UserCubes_Select", "UserCubeDetails", null );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public DataSet SelectByUser ( int UserId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "SelectByUser";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, UserId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@User_Id", SqlDbType.BigInt, UserId );

            return Helper.CallFillDataSet ( "sysaf_UserCubes_Select", "UserCubeDetails", parameters );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public DataSet SelectBySite ( int SiteId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "SelectBySite";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, SiteId );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@Site_Id", SqlDbType.BigInt, SiteId );

            // Same procedure as SelectAll and SelectByUser, sent only @Site_Id.
            return Helper.CallFillDataSet ( "sysaf_UserCubes_Select", "UserCubeDetails", parameters );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        /// <summary>
        /// Mirrors the book table Update: the same column names with Item_Id holding the cube id,
        /// the same logging flag, the same skipping of zero ids and the same stop at the first
        /// failing row.
        /// </summary>
        public string Update ( DataTable UserCubes )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Update";

          if ( LogClass.LogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName );
          }

          try
          {
            if ( UserCubes != null )
            {
              foreach ( DataRow dr in UserCubes.Rows )
              {
                int UserId = 0;
                int SiteId = 0;
                int CubeId = 0;
                bool Enabled = false;

                // Parsed like a book row: empty, fractional or out-of-range cells become 0 and the
                // row is then skipped.
                int.TryParse ( dr["User_Id"].ToString (), out UserId );
                int.TryParse ( dr["Site_Id"].ToString (), out SiteId );
                int.TryParse ( dr["Item_Id"].ToString (), out CubeId );
                bool.TryParse ( dr["Enabled"].ToString (), out Enabled );

                if ( UserId != 0 && SiteId != 0 && CubeId != 0 )
                {
                  // Calls the private per-row overload; it is private here while the book one is
                  // public, so outside code can write cube rights only through this table method.
                  Update ( SiteId, UserId, CubeId, Enabled );
                }
              }
            }

            return string.Empty;
          }
          catch ( Exception ex )
          {
            if ( LogClass.LogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorString ( ex.Message, ex.StackTrace );
          }
          finally
          {
            if ( LogClass.LogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        private void Update ( int SiteId, int UserId, int CubeId, bool Enabled )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Update";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, SiteId, UserId, CubeId, Enabled );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[4];

            parameters[0] = Helper.NewParameter ( "@Site_Id", SqlDbType.BigInt, SiteId );
            parameters[1] = Helper.NewParameter ( "@User_Id", SqlDbType.BigInt, UserId );
            parameters[2] = Helper.NewParameter ( "@Cube_Id", SqlDbType.BigInt, CubeId );
            parameters[3] = Helper.NewParameter ( "@Enabled", SqlDbType.BigInt, Enabled );

            Helper.CallExecuteNonQuery ( "sysaf_UserCubes_Update", parameters );
          }
          catch ( Exception ex )
          {
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            throw ex;
          }
          finally
          {
            // Runs before the rethrown exception leaves, so the end entry is logged on failure as
            // well.
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }
      }
    }
  }
}
