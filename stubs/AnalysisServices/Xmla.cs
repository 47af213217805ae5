// Stands in for the XMLA Execute of the Analysis Services server and the results that AMO hands back:
// Batch (and Parallel inside it), Create, Alter, Delete and Process on databases and on the objects inside
// them (cubes, dimensions, ...), each named by its ID path (DatabaseID, CubeID, ...). A batch is all or
// nothing: the database files change only when no command failed. Anything else is an error in the results.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.AnalysisServices
{
    public abstract class XmlaMessage
    {
        public string Description { get; internal set; }
    }

    public class XmlaError : XmlaMessage { }

    public class XmlaMessageCollection : Collection<XmlaMessage> { }

    public class XmlaResult
    {
        private readonly XmlaMessageCollection _messages = new XmlaMessageCollection();
        public XmlaMessageCollection Messages { get { return _messages; } }
    }

    public class XmlaResultCollection : Collection<XmlaResult>
    {
        public bool ContainsErrors { get { return this.Any(r => r.Messages.OfType<XmlaError>().Any()); } }
    }

    public partial class Server
    {
        public XmlaResultCollection Execute(string command)
        {
            XmlaResultCollection results = new XmlaResultCollection();
            // The databases that the commands read or change, by ID; null: deleted.
            Dictionary<string, XElement> databases = new Dictionary<string, XElement>(StringComparer.OrdinalIgnoreCase);
            List<XElement> commands;
            try
            {
                XElement root = XElement.Parse(command);
                // Commands inside Parallel are flattened into the list and run one after another
                // in document order, whereas Analysis Services may run them at the same time.
                commands = root.Name.LocalName != "Batch" ? new List<XElement> { root }
                    : root.Elements().SelectMany(e => e.Name.LocalName == "Parallel" ? e.Elements() : new[] { e }).ToList();
            }
            catch (XmlException ex)
            {
                commands = new List<XElement>();
                results.Add(Error("The XMLA request is not valid XML: " + ex.Message));
            }
            foreach (XElement element in commands)
            {
                try
                {
                    RunCommand(element, databases);
                    results.Add(new XmlaResult());
                }
                catch (Exception ex)
                {
                    results.Add(Error(ex.Message));
                }
            }
            // The Batch Transaction attribute is never read, so nothing is saved if any command
            // failed. Analysis Services, given Transaction="false", commits each command that
            // succeeded.
            if (!results.ContainsErrors)
            {
                foreach (KeyValuePair<string, XElement> database in databases)
                {
                    if (database.Value == null) { File.Delete(FileOf(database.Key)); } else { database.Value.Save(FileOf(database.Key)); }
                }
            }
            return results;
        }

        private static XmlaResult Error(string description)
        {
            XmlaResult result = new XmlaResult();
            result.Messages.Add(new XmlaError { Description = description });
            return result;
        }

        private void RunCommand(XElement command, Dictionary<string, XElement> databases)
        {
            string kind = command.Name.LocalName;
            XElement definition = Xmla.Children(Xmla.Child(command, "ObjectDefinition"), null).FirstOrDefault();
            if ((kind == "Create" || kind == "Alter") && definition == null) { throw new Exception(string.Format("The {0} command has no ObjectDefinition.", kind)); }
            if (kind == "Create")
            {
                List<XElement> parentPath = Xmla.Children(Xmla.Child(command, "ParentObject"), null).ToList();
                Put(parentPath.Count == 0 ? null : Required(parentPath, databases), definition, (string)command.Attribute("AllowOverwrite") == "true", databases);
                return;
            }
            if (kind != "Alter" && kind != "Delete" && kind != "Process") { throw new Exception(string.Format("The server does not run the command '{0}'.", kind)); }

            // Process only resolves its object path and fails if the object is missing; no data is
            // read, unlike Analysis Services, which loads the object's data from its sources.
            List<XElement> path = Xmla.Children(Xmla.Child(command, "Object"), null).ToList();
            XElement target = kind == "Alter" && (string)command.Attribute("AllowCreate") == "true" ? Find(path, databases) : Required(path, databases);
            if (kind == "Alter" && target == null)
            {
                Put(path.Count == 1 ? null : Required(path.Take(path.Count - 1).ToList(), databases), definition, false, databases);
            }
            else if (kind == "Alter")
            {
                if (path.Count == 1) { databases[path[0].Value] = new XElement(definition); } else { target.ReplaceWith(new XElement(definition)); }
            }
            else if (kind == "Delete")
            {
                if (path.Count == 1) { databases[path[0].Value] = null; } else { target.Remove(); }
            }
        }

        // Adds the definition to its parent object (null: a database on the server).
        private void Put(XElement parent, XElement definition, bool allowOverwrite, Dictionary<string, XElement> databases)
        {
            string kind = definition.Name.LocalName, id = Xmla.Text(definition, "ID");
            if (string.IsNullOrEmpty(id)) { throw new Exception(string.Format("The {0} definition has no ID.", kind)); }
            XElement existing;
            if (parent == null)
            {
                if (kind != "Database") { throw new Exception(string.Format("A {0} cannot be created on the server without a ParentObject.", kind)); }
                existing = Database(id, databases);
            }
            else
            {
                XElement collection = Xmla.Child(parent, kind + "s");
                if (collection == null) { parent.Add(collection = new XElement(parent.Name.Namespace + kind + "s")); }
                existing = Xmla.Children(collection, kind).FirstOrDefault(e => Xmla.Same(Xmla.Text(e, "ID"), id));
                if (existing == null || allowOverwrite) { collection.Add(new XElement(definition)); }
            }
            if (existing != null && !allowOverwrite) { throw new Exception(string.Format("The {0} with the ID of '{1}' already exists.", kind, id)); }
            if (parent == null) { databases[id] = new XElement(definition); } else if (existing != null) { existing.Remove(); }
        }

        private XElement Required(List<XElement> path, Dictionary<string, XElement> databases)
        {
            XElement found = Find(path, databases);
            if (found == null)
            {
                XElement last = path.LastOrDefault();
                throw new Exception(last == null ? "The command names no object." : string.Format("The {0} with the ID of '{1}' does not exist on the server.", last.Name.LocalName.Replace("ID", string.Empty), last.Value));
            }
            return found;
        }

        // Follows an object path (DatabaseID, then CubeID, DimensionID, ...) to the element it names; null when missing.
        private XElement Find(List<XElement> path, Dictionary<string, XElement> databases)
        {
            if (path.Count == 0 || path[0].Name.LocalName != "DatabaseID") { return null; }
            XElement current = Database(path[0].Value, databases);
            foreach (XElement step in path.Skip(1))
            {
                string kind = step.Name.LocalName.Substring(0, step.Name.LocalName.Length - 2);
                current = Xmla.Children(Xmla.Child(current, kind + "s"), kind).FirstOrDefault(e => Xmla.Same(Xmla.Text(e, "ID"), step.Value));
            }
            return current;
        }

        // A database as this request sees it: as changed by an earlier command, else as its file holds it.
        private XElement Database(string id, Dictionary<string, XElement> databases)
        {
            XElement database;
            if (!databases.TryGetValue(id, out database))
            {
                string file = FileOf(id);
                database = File.Exists(file) ? XElement.Load(file) : null;
                if (database != null) { databases[id] = database; }
            }
            return database;
        }

        private string FileOf(string id)
        {
            return Path.Combine(_folder, Uri.EscapeDataString(id.ToLowerInvariant()) + ".xml");
        }
    }

    // Reads definitions by local names, whatever namespace the script gave them.
    internal static class Xmla
    {
        internal static readonly XNamespace Engine = "http://schemas.microsoft.com/analysisservices/2003/engine";

        internal static IEnumerable<XElement> Children(XElement parent, string name)
        {
            return parent == null ? Enumerable.Empty<XElement>() : parent.Elements().Where(e => name == null || e.Name.LocalName == name);
        }

        internal static XElement Child(XElement parent, string name) { return Children(parent, name).FirstOrDefault(); }

        internal static string Text(XElement parent, string name) { XElement child = Child(parent, name); return child == null ? null : child.Value; }

        internal static bool Same(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
    }
}
