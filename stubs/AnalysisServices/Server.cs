// Stands in for Analysis Management Objects (namespace Microsoft.AnalysisServices) and for the Analysis
// Services server behind it: only the members that the DataOlap classes call. Each server is a folder,
// named by the server, under the root that the environment variable OLAP_STANDIN_ROOT names. It holds
// server.properties (Name=Value lines: Version, ServerMode, CollationName) and one .xml file a database
// with its definition as created by XMLA (Xmla.cs runs the commands).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices
{
    public enum ServerMode { Default, Multidimensional, SharePoint, Tabular }

    public enum UpdateOptions { Default, ExpandFull }

    public partial class Server
    {
        private string _folder;

        public bool Connected { get { return _folder != null; } }
        public string Version { get { return ServerProperties["Version"].Value; } }
        /// <summary>
        /// A server.properties file without a ServerMode line reads as Multidimensional in this
        /// stub, whereas AMO reports the mode the server actually runs in.
        /// </summary>
        public ServerMode ServerMode { get { return (ServerMode)Enum.Parse(typeof(ServerMode), ServerProperties.Find("ServerMode") ?? "Multidimensional", true); } }
        public ServerPropertyCollection ServerProperties { get; private set; }
        public DatabaseCollection Databases { get; private set; }

        // connectionString: the server's name, as the DataOlap classes give it.
        public void Connect(string connectionString)
        {
            string folder = Path.Combine(Environment.GetEnvironmentVariable("OLAP_STANDIN_ROOT") ?? string.Empty, connectionString);
            string properties = Path.Combine(folder, "server.properties");
            if (!File.Exists(properties))
            {
                throw new Exception(string.Format("A connection cannot be made to the server '{0}'. Ensure that the server is running.", connectionString));
            }
            ServerProperties = new ServerPropertyCollection(File.ReadAllLines(properties).Where(l => l.Contains("="))
                .ToDictionary(l => l.Substring(0, l.IndexOf('=')).Trim(), l => l.Substring(l.IndexOf('=') + 1).Trim(), StringComparer.OrdinalIgnoreCase));
            Databases = new DatabaseCollection(this);
            foreach (string file in Directory.GetFiles(folder, "*.xml"))
            {
                Databases.Add(new Database(XElement.Load(file)));
            }
            _folder = folder;
        }

        public void Disconnect()
        {
            _folder = null;
        }

        // Runs one command for Update and Drop; errors are thrown, as AMO throws them.
        internal void Run(XElement command)
        {
            XmlaResultCollection results = Execute(command.ToString());
            if (results.ContainsErrors)
            {
                throw new Exception(string.Join(" ", results.SelectMany(r => r.Messages).Select(m => m.Description)));
            }
        }
    }

    public class ServerProperty
    {
        public string Value { get; internal set; }
    }

    public class ServerPropertyCollection
    {
        private readonly Dictionary<string, string> _values;

        internal ServerPropertyCollection(Dictionary<string, string> values) { _values = values; }

        public ServerProperty this[string name]
        {
            get
            {
                string value = Find(name);
                if (value == null) { throw new Exception(string.Format("The server property '{0}' does not exist.", name)); }
                return new ServerProperty { Value = value };
            }
        }

        internal string Find(string name)
        {
            string value;
            return _values.TryGetValue(name, out value) ? value : null;
        }
    }

    public class DatabaseCollection : Collection<Database>
    {
        private readonly Server _server;

        internal DatabaseCollection(Server server) { _server = server; }

        public Database GetByName(string name)
        {
            Database database = this.FirstOrDefault(d => Xmla.Same(d.Name, name));
            if (database == null) { throw new Exception(string.Format("The database '{0}' does not exist on the server.", name)); }
            return database;
        }

        protected override void InsertItem(int index, Database item)
        {
            if (this.Any(d => Xmla.Same(d.ID, item.ID) || Xmla.Same(d.Name, item.Name)))
            {
                throw new Exception(string.Format("A database with the ID '{0}' or the name '{1}' already exists on the server.", item.ID, item.Name));
            }
            item.Parent = _server;
            base.InsertItem(index, item);
        }
    }

    public class Database
    {
        private XElement _definition;

        internal Database(XElement definition)
        {
            _definition = definition;
        }

        internal Server Parent { get; set; }
        public string ID { get { return Xmla.Text(_definition, "ID"); } set { Xmla.Child(_definition, "ID").Value = value; } }
        public string Name { get { return Xmla.Text(_definition, "Name"); } set { Xmla.Child(_definition, "Name").Value = value; } }
        /// <summary>
        /// Each read builds a new collection from the definition, so cubes added to it or removed
        /// from it are not kept. In AMO, by contrast, Cubes is the database's own collection;
        /// Dimensions behaves the same way here.
        /// </summary>
        public CubeCollection Cubes { get { return new CubeCollection(Xmla.Children(Xmla.Child(_definition, "Cubes"), "Cube").Select(e => new Cube { Name = Xmla.Text(e, "Name") }).ToList()); } }
        public DimensionCollection Dimensions { get { return new DimensionCollection(Xmla.Children(Xmla.Child(_definition, "Dimensions"), "Dimension").Select(e => new Dimension { Name = Xmla.Text(e, "Name") }).ToList()); } }

        public Database Clone()
        {
            return new Database(new XElement(_definition));
        }

        // Creates a database added to the server's Databases (CloneDatabase's copy) with its whole definition.
        public void Update(UpdateOptions options)
        {
            XNamespace ns = Xmla.Engine;
            // The options argument is ignored, and the whole definition is always sent as a Create
            // without AllowOverwrite. So Update on a database that already exists on the server
            // fails in this stub, whereas AMO alters the existing database.
            Parent.Run(new XElement(ns + "Create", new XElement(ns + "ObjectDefinition", new XElement(_definition))));
        }

        public void Drop()
        {
            XNamespace ns = Xmla.Engine;
            Parent.Run(new XElement(ns + "Delete", new XElement(ns + "Object", new XElement(ns + "DatabaseID", ID))));
            Parent.Databases.Remove(this);
        }
    }

    public class Cube
    {
        public string Name { get; internal set; }
    }

    public class Dimension
    {
        public string Name { get; internal set; }
    }

    public class CubeCollection : Collection<Cube>
    {
        internal CubeCollection(IList<Cube> cubes) : base(cubes) { }
    }

    public class DimensionCollection : Collection<Dimension>
    {
        internal DimensionCollection(IList<Dimension> dimensions) : base(dimensions) { }
    }
}
