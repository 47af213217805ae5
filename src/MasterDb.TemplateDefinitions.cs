/*
 * Writes and removes template definition rows through stored procedures. Each public method wraps
 * one procedure call in the same steps: optional start logging, building the SqlParameter array,
 * one Helper call, and on failure exception logging plus an error value from Helper in place of a
 * rethrow. Update returns a DataSet, while Delete and DeleteByTemplate both call
 * sysaf_TemplateDefinitions_Delete and differ only in which key they send. The static ClassName
 * logging prefix is the only state the methods share.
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
    public partial class TemplateClass
    {
      public partial class TemplateDefinitionsClass
      {
        /// <summary>
        /// Logging prefix built from the enclosing TemplateClass prefix plus this class's suffix,
        /// passed first to each LogClass call here.
        /// </summary>
        private static string ClassName = MasterDb.TemplateClass.ClassName + ".TemplateDefinitionsClass";

        public DataSet Update ( int DefinitionId, int TemplateId, string Description, string MDXStatement )
        {
          // Seeded with the current time so the catch and finally blocks still have a start time
          // when logging is off and WriteMethodStart is skipped.
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Update";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, DefinitionId, TemplateId, Description, MDXStatement );
          }

          try
          {
            SqlParameter[] parameters = new SqlParameter[4];

            // The int ids go out as BigInt parameters; Description and MDXStatement are given
            // sizes of 50 and 8000.
            parameters[0] = Helper.NewParameter ( "@TemplateDefinitions_Id", SqlDbType.BigInt, DefinitionId );
            parameters[1] = Helper.NewParameter ( "@Template_Id", SqlDbType.BigInt, TemplateId );
            parameters[2] = Helper.NewParameter ( "@Template_Measured", SqlDbType.VarChar, 50, Description );
            parameters[3] = Helper.NewParameter ( "@Template_OlapStatement", SqlDbType.VarChar, 8000, MDXStatement );

            return Helper.CallFillDataSet ( "sysaf_TemplateDefinitions_Update", "TemplateDefinitionsDetails", parameters );
          }
          catch ( Exception ex )
          {
            // The exception is not rethrown: the caller gets the DataSet Helper.ErrorDataSet
            // builds from the message and stack trace, so both paths return a DataSet.
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodException ( ClassName, methodName, ex.Message, methodStartTime );

            return Helper.ErrorDataSet ( ex.Message, ex.StackTrace );
          }
          finally
          {
            // Runs after the return in try or in catch, so the end entry is written on success and
            // after the exception entry on failure.
            if ( LogClass.ServerLogRequired )
              LogClass.WriteMethodEnd ( ClassName, methodName, methodStartTime );
          }
        }

        public string Delete ( int DefinitionId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Delete";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, DefinitionId );
          }
          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@TemplateDefinitions_Id", SqlDbType.BigInt, DefinitionId );

            Helper.CallExecuteNonQuery ( "sysaf_TemplateDefinitions_Delete", parameters );

            // string.Empty marks success; the failure path returns the text from
            // Helper.ErrorString.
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

        public string DeleteByTemplate ( int TemplateId )
        {
          DateTime methodStartTime = DateTime.Now;

          const string methodName = "Delete";

          if ( LogClass.ServerLogRequired )
          {
            methodStartTime = LogClass.WriteMethodStart ( ClassName, methodName, TemplateId );
          }
          try
          {
            SqlParameter[] parameters = new SqlParameter[1];

            parameters[0] = Helper.NewParameter ( "@Template_Id", SqlDbType.BigInt, TemplateId );

            // Same procedure as Delete, but sent @Template_Id in place of @TemplateDefinitions_Id.
            Helper.CallExecuteNonQuery ( "sysaf_TemplateDefinitions_Delete", parameters );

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
    }
  }
}
