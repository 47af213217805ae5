// Part of the SQL Server stand-in: the databases (one SQLite file each), the procedures of
// procedures.sql and the few rewrites that turn the back end's SQL Server SQL into SQLite's.
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

sealed class SqlError(int number, string message) : Exception(message)
{
    public int Number { get; } = number;
}

sealed class ResultSet
{
    public string[] Names, Types;
    public List<object[]> Rows = new();
}

static class Databases
{
    public const string ServerCollation = "SQL_Latin1_General_CP1_CI_AS";
    /// <summary>
    /// Only these five collations are accepted by Create and listed in place of fn_helpcollations,
    /// where SQL Server knows many more.
    /// </summary>
    static readonly string[][] Collations =
    {
        new[] { "Latin1_General_CI_AS", "Latin1-General, case-insensitive, accent-sensitive" },
        new[] { "Latin1_General_CS_AS", "Latin1-General, case-sensitive, accent-sensitive" },
        new[] { "Latin1_General_BIN", "Latin1-General, binary sort" },
        new[] { "SQL_Latin1_General_CP1_CI_AS", "Latin1-General, case-insensitive, accent-sensitive, code page 1252 for non-Unicode data" },
        new[] { "SQL_Latin1_General_CP1_CS_AS", "Latin1-General, case-sensitive, accent-sensitive, code page 1252 for non-Unicode data" },
    };
    const RegexOptions I = RegexOptions.IgnoreCase;
    static string dir;
    static readonly List<string> tables = new();
    static readonly Dictionary<string, string> procedures = new(StringComparer.OrdinalIgnoreCase);
    static readonly HashSet<string> opened = new(StringComparer.OrdinalIgnoreCase);

    public static void Init(string dataDir, string proceduresFile)
    {
        dir = dataDir;
        Directory.CreateDirectory(dir);
        string kind = null, name = null;
        var text = new StringBuilder();
        void Flush()
        {
            if (kind == "TABLE") tables.Add(text.ToString());
            else if (kind == "PROCEDURE") procedures[name] = text.ToString();
            text.Clear();
        }
        foreach (var line in File.ReadLines(proceduresFile))
        {
            var m = Regex.Match(line, @"^--\s*(TABLE|PROCEDURE)\s+(\S+)\s*$");
            if (m.Success) { Flush(); kind = m.Groups[1].Value; name = m.Groups[2].Value; }
            else text.AppendLine(line);
        }
        Flush();
        using var master = Open("master");
        Execute(master, "CREATE TABLE IF NOT EXISTS sysdatabases (name VARCHAR(128) COLLATE NOCASE PRIMARY KEY, collation_name VARCHAR(128), recovery_model_desc VARCHAR(60))", null);
        Execute(master, "INSERT OR IGNORE INTO sysdatabases VALUES ('master', @c, 'SIMPLE'), ('msdb', @c, 'SIMPLE')", Args("@c", ServerCollation));
        Open("msdb").Dispose();
    }

    static Dictionary<string, object> Args(params object[] nameValues)
    {
        var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < nameValues.Length; i += 2) args[(string)nameValues[i]] = nameValues[i + 1];
        return args;
    }

    // The database's name as created, or null when there is no such database.
    public static string Find(string name)
    {
        using var master = Open("master");
        var rows = Execute(master, "SELECT name FROM sysdatabases WHERE name = @n", Args("@n", name)).Sets[0].Rows;
        return rows.Count == 0 ? null : (string)rows[0][0];
    }

    public static SqliteConnection Open(string name)
    {
        var cn = new SqliteConnection("Pooling=False;Data Source=" + Path.Combine(dir, name.ToLowerInvariant() + ".db"));
        cn.Open();
        cn.CreateFunction("serverproperty", (string p) => p?.ToLowerInvariant() switch
        {
            "productversion" => "12.0.2000.8",
            "productlevel" => "RTM",
            "edition" => "Developer Edition (64-bit)",
            "collation" => ServerCollation,
            "servername" or "machinename" => Environment.MachineName,
            _ => null,
        });
        cn.CreateFunction<string, object>("raiserror", message => throw new SqliteException(message, 1));
        lock (opened)
        {
            if (opened.Add(name))
            {
                Execute(cn, "CREATE TABLE IF NOT EXISTS sys_routines (name VARCHAR(128) COLLATE NOCASE PRIMARY KEY, type VARCHAR(20), definition NVARCHAR(4000))", null);
                foreach (var table in tables) Execute(cn, table, null);
            }
        }
        return cn;
    }

    // create database X [collate Y]
    public static void Create(string name, string collation)
    {
        collation ??= ServerCollation;
        if (!Collations.Any(c => c[0].Equals(collation, StringComparison.OrdinalIgnoreCase))) throw new SqlError(448, $"Invalid collation '{collation}'.");
        if (Find(name) != null) throw new SqlError(1801, $"Database '{name}' already exists. Choose a different database name.");
        using (var master = Open("master"))
            Execute(master, "INSERT INTO sysdatabases VALUES (@n, @c, 'FULL')", Args("@n", name, "@c", collation));
        Open(name).Dispose();
    }

    // The procedure's statements, run with the parameters sent; the last result set goes back.
    public static (List<ResultSet> Sets, int Affected) Call(SqliteConnection cn, string procedure, Dictionary<string, object> args)
    {
        // Procedures are looked up only among those read from procedures.sql. One created by a
        // client's CREATE PROCEDURE is stored in sys_routines but cannot be called, unlike on SQL
        // Server.
        if (!procedures.TryGetValue(procedure, out var body)) throw new SqlError(2812, $"Could not find stored procedure '{procedure}'.");
        var (sets, affected) = Execute(cn, body, args);
        // Only the last result set goes back, unlike SQL Server, which returns every result set a
        // procedure produces.
        return (sets.Count == 0 ? sets : new List<ResultSet> { sets[^1] }, affected);
    }

    // SQL Server forms in the back end's own SQL, made SQLite's. attachMaster makes "master." usable.
    public static string Rewrite(string sql, bool inMaster, Action attachMaster)
    {
        sql = Regex.Replace(sql, @"\bsys\.databases\b", "master..sysdatabases", I);
        sql = Regex.Replace(sql, @"::\s*fn_helpcollations\s*\(\s*\)", "(" + string.Join(" UNION ALL ",
            Collations.Select(c => $"SELECT '{c[0]}' AS name, '{c[1]}' AS description")) + ")", I);
        // These replacements have only the columns built here, always with schema dbo. They lack
        // TABLE_CATALOG and the other columns of SQL Server's views.
        sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.(TABLES|VIEWS|ROUTINES)\b", m => m.Groups[1].Value.ToUpperInvariant() switch
        {
            "TABLES" => "(SELECT 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, CASE type WHEN 'view' THEN 'VIEW' ELSE 'BASE TABLE' END AS TABLE_TYPE FROM sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' AND name <> 'sys_routines')",
            "VIEWS" => "(SELECT 'dbo' AS TABLE_SCHEMA, name AS TABLE_NAME, sql AS VIEW_DEFINITION FROM sqlite_master WHERE type = 'view')",
            _ => "(SELECT 'dbo' AS ROUTINE_SCHEMA, name AS ROUTINE_NAME, type AS ROUTINE_TYPE, definition AS ROUTINE_DEFINITION FROM sys_routines)",
        }, I);
        if (Regex.IsMatch(sql, @"\bmaster\.(dbo)?\.", I))
        {
            if (!inMaster) attachMaster();
            sql = Regex.Replace(sql, @"\bmaster\.(dbo)?\.", inMaster ? "" : "master.", I);
        }
        return sql;
    }

    public static void AttachMaster(SqliteConnection cn) =>
        Execute(cn, "ATTACH DATABASE @f AS master", Args("@f", Path.Combine(dir, "master.db")));

    // Runs every statement of sql; each statement that has columns gives a result set.
    public static (List<ResultSet> Sets, int Affected) Execute(SqliteConnection cn, string sql, Dictionary<string, object> args)
    {
        var sets = new List<ResultSet>();
        if (string.IsNullOrWhiteSpace(sql)) return (sets, -1);
        using var cmd = cn.CreateCommand();
        cmd.CommandText = sql;
        var names = new HashSet<string>();
        foreach (Match m in Regex.Matches(sql, @"@\w+"))
            if (names.Add(m.Value))
                cmd.Parameters.AddWithValue(m.Value, args != null && args.TryGetValue(m.Value, out var v) && v != null ? v : DBNull.Value);
        using var reader = cmd.ExecuteReader();
        do
        {
            if (reader.FieldCount == 0) continue;
            var set = new ResultSet { Names = new string[reader.FieldCount], Types = new string[reader.FieldCount] };
            for (int i = 0; i < reader.FieldCount; i++) { set.Names[i] = reader.GetName(i); set.Types[i] = reader.GetDataTypeName(i); }
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                set.Rows.Add(row);
            }
            sets.Add(set);
        } while (reader.NextResult());
        return (sets, reader.RecordsAffected);
    }
}
