// Stands in for the Integration Services (SSIS) runtime, Microsoft.SqlServer.ManagedDTS, and for the
// Execute SQL task (Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask): only the members that
// DataOlap2005.CreatePackage calls. Packages are built in memory and kept, as XML, in msdb of the named
// SQL server (tables sysssispackagefolders and sysssispackages), reached through System.Data.SqlClient.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask;

namespace Microsoft.SqlServer.Dts.Runtime
{
    public interface IDTSEvents { }

    public interface Executable { }

    /// <summary>
    /// Lacks NotSupported, which is 0 in the SSIS runtime enumeration; only Supported and Required
    /// are present, with the runtime's values.
    /// </summary>
    public enum DTSTransactionOption { Supported = 1, Required = 2 }

    public class Application
    {
        // The root folder of msdb's package store; top-level folders name it as their parent.
        private const string RootFolderId = "00000000-0000-0000-0000-000000000000";

        public bool FolderExistsOnSqlServer(string strFolderName, string strServerName, string strServerUserName, string strServerPassword)
        {
            using (var cn = Open(strServerName, strServerUserName, strServerPassword))
                return FolderId(cn, strFolderName) != null;
        }

        public void CreateFolderOnSqlServer(string strParent, string strNewFolderName, string strServerName, string strServerUserName, string strServerPassword)
        {
            using (var cn = Open(strServerName, strServerUserName, strServerPassword))
            {
                var parentId = FolderId(cn, strParent);
                if (parentId == null) throw new InvalidOperationException("The folder \"" + strParent + "\" does not exist on " + strServerName + ".");
                Execute(cn, "INSERT INTO sysssispackagefolders (folderid, parentfolderid, foldername) VALUES (@id, @parent, @name)",
                    "@id", Guid.NewGuid().ToString(), "@parent", parentId, "@name", strNewFolderName);
            }
        }

        public bool ExistsOnSqlServer(string packagePath, string serverName, string serverUserName, string serverPassword)
        {
            using (var cn = Open(serverName, serverUserName, serverPassword))
                return PackageFolderId(cn, packagePath) != null;
        }

        public void RemoveFromSqlServer(string packagePath, string serverName, string serverUserName, string serverPassword)
        {
            using (var cn = Open(serverName, serverUserName, serverPassword))
            {
                var folderId = PackageFolderId(cn, packagePath);
                if (folderId == null) throw new InvalidOperationException("The package \"" + packagePath + "\" does not exist on " + serverName + ".");
                Execute(cn, "DELETE FROM sysssispackages WHERE folderid = @folder AND name = @name", "@folder", folderId, "@name", NameOf(packagePath));
            }
        }

        // Saves the package under the path's folder with the path's last part as its name, replacing a package of that name.
        public void SaveToSqlServerAs(Package package, IDTSEvents events, string packagePath, string serverName, string serverUserName, string serverPassword)
        {
            // The events argument is ignored, and packagedata receives this stub's own XML from
            // ToXml rather than the .dtsx package format that SSIS writes, so what is stored here
            // is not a package SSIS itself can load.
            using (var cn = Open(serverName, serverUserName, serverPassword))
            {
                var folderId = FolderId(cn, FolderOf(packagePath));
                if (folderId == null) throw new InvalidOperationException("The folder \"" + FolderOf(packagePath) + "\" does not exist on " + serverName + ".");
                Execute(cn, "DELETE FROM sysssispackages WHERE folderid = @folder AND name = @name", "@folder", folderId, "@name", NameOf(packagePath));
                Execute(cn, "INSERT INTO sysssispackages (name, id, createdate, folderid, packagedata) VALUES (@name, @id, @created, @folder, @data)",
                    "@name", NameOf(packagePath), "@id", package.ID, "@created", DateTime.Now, "@folder", folderId, "@data", package.ToXml().ToString());
            }
        }

        private static SqlConnection Open(string server, string user, string password)
        {
            var cs = new SqlConnectionStringBuilder { DataSource = server, InitialCatalog = "msdb" };
            if (user == null) cs.IntegratedSecurity = true; else { cs.UserID = user; cs.Password = password ?? ""; }
            var cn = new SqlConnection(cs.ConnectionString);
            cn.Open();
            return cn;
        }

        // Runs one statement with its @name, value pairs; returns the first column of the first row, if any.
        private static object Execute(SqlConnection cn, string sql, params object[] parameters)
        {
            using (var cmd = new SqlCommand(sql, cn))
            {
                for (int i = 0; i < parameters.Length; i += 2) cmd.Parameters.AddWithValue((string)parameters[i], parameters[i + 1]);
                return cmd.ExecuteScalar();
            }
        }

        // The id of the folder that a path like \A\B names (\ or empty: the root), or null.
        private static string FolderId(SqlConnection cn, string path)
        {
            string id = RootFolderId;
            foreach (var name in path.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                id = Execute(cn, "SELECT folderid FROM sysssispackagefolders WHERE parentfolderid = @parent AND foldername = @name",
                    "@parent", id, "@name", name) as string;
                if (id == null) return null;
            }
            return id;
        }

        // The id of the folder holding the package that the path names, or null when there is no such package.
        private static string PackageFolderId(SqlConnection cn, string packagePath)
        {
            var folderId = FolderId(cn, FolderOf(packagePath));
            return folderId != null && Convert.ToInt32(Execute(cn, "SELECT COUNT(*) FROM sysssispackages WHERE folderid = @folder AND name = @name",
                "@folder", folderId, "@name", NameOf(packagePath))) > 0 ? folderId : null;
        }

        private static string FolderOf(string packagePath) => packagePath.Substring(0, Math.Max(packagePath.LastIndexOf('\\'), 0));
        private static string NameOf(string packagePath) => packagePath.Substring(packagePath.LastIndexOf('\\') + 1);
    }

    public class Package : Executable
    {
        public string Name { get; set; } = "Package";
        public string ID { get; } = Guid.NewGuid().ToString("B").ToUpperInvariant();
        public DTSTransactionOption TransactionOption { get; set; } = DTSTransactionOption.Supported;
        public Connections Connections { get; } = new Connections();
        public Variables Variables { get; } = new Variables();
        public Executables Executables { get; } = new Executables();
        public PrecedenceConstraints PrecedenceConstraints { get; } = new PrecedenceConstraints();

        // The package as it is kept in msdb's packagedata.
        internal XElement ToXml() => new XElement("Package", new XAttribute("Name", Name), new XAttribute("ID", ID),
            new XAttribute("TransactionOption", TransactionOption),
            Connections.Select(c => new XElement("ConnectionManager", new XAttribute("Name", c.Name), new XAttribute("ID", c.ID),
                new XAttribute("CreationName", c.CreationName), new XAttribute("ConnectionString", c.ConnectionString ?? ""))),
            Variables.Select(v => new XElement("Variable", new XAttribute("Namespace", v.Namespace), new XAttribute("Name", v.Name),
                new XAttribute("DataType", v.Value.GetType().Name), new XAttribute("ReadOnly", v.ReadOnly), v.Value)),
            Executables.Select(e => e.ToXml()),
            PrecedenceConstraints.Select(p => new XElement("PrecedenceConstraint",
                new XAttribute("From", ((TaskHost)p.PrecedenceExecutable).Name), new XAttribute("To", ((TaskHost)p.ConstrainedExecutable).Name))));
    }

    public class ConnectionManager
    {
        internal ConnectionManager(string creationName) { CreationName = creationName; }
        public string ID { get; } = Guid.NewGuid().ToString("B").ToUpperInvariant();
        public string CreationName { get; }
        public string Name { get; set; }
        public string ConnectionString { get; set; }
    }

    public class Connections : List<ConnectionManager>
    {
        public ConnectionManager Add(string clsid)
        {
            var cm = new ConnectionManager(clsid) { Name = clsid + " Connection Manager " + (Count + 1) };
            base.Add(cm);
            return cm;
        }
    }

    public class Variable
    {
        public string Name { get; internal set; }
        public string Namespace { get; internal set; }
        public string QualifiedName => Namespace + "::" + Name;
        public bool ReadOnly { get; internal set; }
        public object Value { get; set; }
    }

    public class Variables : List<Variable>
    {
        public Variable Add(string name, bool readOnly, string nameSpace, object val)
        {
            var v = new Variable { Name = name, ReadOnly = readOnly, Namespace = nameSpace, Value = val };
            base.Add(v);
            return v;
        }
    }

    public class Executables : List<TaskHost>
    {
        // Only the Execute SQL task ("STOCK:SQLTask") is stood in for.
        public Executable Add(string moniker)
        {
            if (moniker != "STOCK:SQLTask") throw new ArgumentException("The task \"" + moniker + "\" is not installed.");
            var th = new TaskHost(moniker, new ExecuteSQLTask()) { Name = "Execute SQL Task " + (Count + 1) };
            base.Add(th);
            return th;
        }
    }

    public class TaskHost : Executable
    {
        internal TaskHost(string creationName, object innerObject) { CreationName = creationName; InnerObject = innerObject; Properties = new DtsProperties(); }
        public string Name { get; set; }
        public string CreationName { get; }
        public object InnerObject { get; }
        public DtsProperties Properties { get; }

        internal XElement ToXml()
        {
            var task = (ExecuteSQLTask)InnerObject;
            return new XElement("Executable", new XAttribute("Name", Name), new XAttribute("CreationName", CreationName),
                new XAttribute("Connection", task.Connection ?? ""), new XElement("SqlStatementSource", task.SqlStatementSource),
                task.ParameterBindings.Select(b => new XElement("ParameterBinding", new XAttribute("ParameterName", b.ParameterName),
                    new XAttribute("DtsVariableName", b.DtsVariableName), new XAttribute("ParameterDirection", b.ParameterDirection),
                    new XAttribute("DataType", b.DataType), new XAttribute("ParameterSize", b.ParameterSize))));
        }
    }

    // The properties of a task host are those of the task it holds.
    public class DtsProperties
    {
        public DtsProperty this[string name] => new DtsProperty(name);
    }

    public class DtsProperty
    {
        internal DtsProperty(string name) { Name = name; }
        public string Name { get; }
        public void SetValue(object o, object value)
        {
            object task = ((TaskHost)o).InnerObject;
            (task.GetType().GetProperty(Name) ?? throw new ArgumentException("The task has no property \"" + Name + "\".")).SetValue(task, value);
        }
    }

    public class PrecedenceConstraint
    {
        public Executable PrecedenceExecutable { get; internal set; }
        public Executable ConstrainedExecutable { get; internal set; }
    }

    public class PrecedenceConstraints : List<PrecedenceConstraint>
    {
        public PrecedenceConstraint Add(Executable fromExecutable, Executable toExecutable)
        {
            // The constraint keeps only its two ends and has no Value, so there is no success,
            // failure or completion condition; in the SSIS runtime a new constraint defaults to
            // success.
            var p = new PrecedenceConstraint { PrecedenceExecutable = fromExecutable, ConstrainedExecutable = toExecutable };
            base.Add(p);
            return p;
        }
    }
}

namespace Microsoft.SqlServer.Dts.Tasks.ExecuteSQLTask
{
    public enum ParameterDirections { Input = 0 }

    public interface IDTSParameterBinding
    {
        object ParameterName { get; set; }
        string DtsVariableName { get; set; }
        ParameterDirections ParameterDirection { get; set; }
        int DataType { get; set; }
        int ParameterSize { get; set; }
    }

    public interface IDTSParameterBindings : IEnumerable<IDTSParameterBinding>
    {
        IDTSParameterBinding Add();
    }

    public class ExecuteSQLTask
    {
        /// <summary>
        /// Only these three members exist, so DtsProperty.SetValue on any other Execute SQL task
        /// property, such as ResultSetType, throws ArgumentException here, while the real task
        /// accepts it.
        /// </summary>
        public string Connection { get; set; }
        public string SqlStatementSource { get; set; }
        public IDTSParameterBindings ParameterBindings { get; } = new Bindings();

        private class Binding : IDTSParameterBinding
        {
            public object ParameterName { get; set; }
            public string DtsVariableName { get; set; }
            public ParameterDirections ParameterDirection { get; set; }
            public int DataType { get; set; }
            public int ParameterSize { get; set; } = -1;
        }

        private class Bindings : List<IDTSParameterBinding>, IDTSParameterBindings
        {
            public IDTSParameterBinding Add() { var b = new Binding(); base.Add(b); return b; }
        }
    }
}
