using System;
using System.Data;
using System.Linq;
using System.Text;
using BELMEVEL.Analytics.BusinessObjects;
using BELMEVEL.Analytics.Logging;
using Microsoft.AnalysisServices;

namespace BELMEVEL.Analytics.Olap2005
{
    /// <summary>
    /// The Analysis Services calls of UtilitiesClass on Analysis Management Objects, for a version 9 server;
    /// DataOlap2008, DataOlap2012 and DataOlap2014 inherit them. CreatePackage is in DataOlap2005.Package.cs.
    /// Each call connects to the server by name and disconnects; a failure comes back as Helper's error string
    /// or error data set.
    /// </summary>
    public partial class DataOlap2005
    {
        private readonly bool _logRequired;
        private readonly string _className;

        /// <summary>
        /// logRequired is captured here; the entries go through LogClass, which holds the log file name.
        /// </summary>
        public DataOlap2005(bool logRequired, string logFileName)
        {
            _logRequired = logRequired;
            _className = GetType().FullName;
        }

        public string ServerVersion(string server)
        {
            return Text("ServerVersion", server, olap => olap.Version);
        }

        /// <summary>
        /// Table OlapDatabases (DatabaseName, DatabaseId); with allObjects also OlapCubes and OlapDimensions (DatabaseName, Name).
        /// </summary>
        public DataSet GetDatabases(string server, bool allObjects)
        {
            return Data("GetDatabases", server, olap =>
            {
                DataSet data = new DataSet();
                DataTable databases = NewTable(data, "OlapDatabases", "DatabaseName", "DatabaseId");
                if (allObjects) { NewObjectTables(data); }
                foreach (Database database in olap.Databases)
                {
                    databases.Rows.Add(database.Name, database.ID);
                    if (allObjects) { AddObjects(data, database); }
                }
                return data;
            }, allObjects);
        }

        /// <summary>
        /// Tables OlapCubes and OlapDimensions (DatabaseName, Name) of the one database.
        /// </summary>
        public DataSet GetDatabaseObjects(string server, string database)
        {
            return Data("GetDatabaseObjects", server, olap =>
            {
                DataSet data = new DataSet();
                NewObjectTables(data);
                AddObjects(data, olap.Databases.GetByName(database));
                return data;
            }, database);
        }

        /// <summary>
        /// Executes the XMLA; string.Empty, or the error string holding the server's messages.
        /// </summary>
        public string RunOlapScript(string server, string script)
        {
            return Text("RunOlapScript", server, olap =>
            {
                XmlaResultCollection results = olap.Execute(script);
                if (!results.ContainsErrors) { return string.Empty; }
                StringBuilder messages = new StringBuilder();
                foreach (XmlaResult result in results)
                {
                    foreach (XmlaMessage message in result.Messages) { messages.AppendLine(message.Description); }
                }
                return Helper.ErrorString(messages.ToString().Trim(), string.Empty);
            });
        }

        public string GetDatabaseId(string server, string database)
        {
            return Text("GetDatabaseId", server, olap => olap.Databases.GetByName(database).ID, database);
        }

        /// <summary>
        /// Creates a copy of the database whose name and ID are newDatabase.
        /// </summary>
        public string CloneDatabase(string server, string database, string newDatabase)
        {
            return Text("CloneDatabase", server, olap =>
            {
                Database copy = olap.Databases.GetByName(database).Clone();
                copy.Name = newDatabase;
                copy.ID = newDatabase;
                olap.Databases.Add(copy);
                copy.Update(UpdateOptions.ExpandFull);
                return string.Empty;
            }, database, newDatabase);
        }

        public string DropDatabase(string server, string database)
        {
            return Text("DropDatabase", server, olap =>
            {
                olap.Databases.GetByName(database).Drop();
                return string.Empty;
            }, database);
        }

        protected string Text(string methodName, string server, Func<Server, string> work, params object[] args)
        {
            return OnServer(methodName, server, work, ex => Helper.ErrorString(ex.Message, ex.StackTrace), args);
        }

        protected DataSet Data(string methodName, string server, Func<Server, DataSet> work, params object[] args)
        {
            return OnServer(methodName, server, work, ex => Helper.ErrorDataSet(ex.Message, ex.StackTrace), args);
        }

        // Connects to the server, runs work and disconnects, logging the call; a failure becomes onError's answer.
        private T OnServer<T>(string methodName, string server, Func<Server, T> work, Func<Exception, T> onError, object[] args)
        {
            DateTime start = DateTime.Now;
            if (_logRequired) { start = LogClass.WriteMethodStart(_className, methodName, new object[] { server }.Concat(args).ToArray()); }
            Server olap = new Server();
            try
            {
                olap.Connect(server);
                return work(olap);
            }
            catch (Exception ex)
            {
                if (_logRequired) { LogClass.WriteMethodException(_className, methodName, ex.Message, start); }
                return onError(ex);
            }
            finally
            {
                if (olap.Connected) { olap.Disconnect(); }
                if (_logRequired) { LogClass.WriteMethodEnd(_className, methodName, start); }
            }
        }

        private static DataTable NewTable(DataSet data, string name, params string[] columns)
        {
            DataTable table = data.Tables.Add(name);
            foreach (string column in columns) { table.Columns.Add(column); }
            return table;
        }

        private static void NewObjectTables(DataSet data)
        {
            NewTable(data, "OlapCubes", "DatabaseName", "Name");
            NewTable(data, "OlapDimensions", "DatabaseName", "Name");
        }

        private static void AddObjects(DataSet data, Database database)
        {
            foreach (Cube cube in database.Cubes) { data.Tables["OlapCubes"].Rows.Add(database.Name, cube.Name); }
            foreach (Dimension dimension in database.Dimensions) { data.Tables["OlapDimensions"].Rows.Add(database.Name, dimension.Name); }
        }
    }
}
