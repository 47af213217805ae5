// Part of the SQL Server stand-in: one client connection speaking TDS 7.4 (PRELOGIN, LOGIN7, SQL batch,
// RPC, transaction manager requests), its database kept open as an SQLite connection.
using System.Buffers.Binary;
using System.Globalization;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

sealed class TdsSession(TcpClient client)
{
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    static readonly DateTime Epoch = new(1900, 1, 1);
    readonly Stream stream = client.GetStream();
    int packetSize = 4096;
    SqliteConnection cn;
    string db;
    bool masterAttached, inTransaction;
    long transactionId;

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, data) = Receive();
                if (data == null) break;
                var reply = new Tokens();
                try
                {
                    switch (type)
                    {
                        case 0x12: Send(PreLogin()); continue;
                        case 0x10: if (!Login(data, reply)) { Send(reply); return; } break;
                        case 0x01: Batch(data, reply); break;
                        case 0x03: Rpc(data, reply); break;
                        case 0x0E: TransactionRequest(data, reply); break;
                        case 0x06: reply.Done(0xFD, 0x20, 0, 0); break;
                        // Bulk load and any other message type end in error 50000 here, where SQL
                        // Server would handle them.
                        default: throw new SqlError(50000, $"TDS message type {type} is not supported.");
                    }
                }
                catch (Exception ex) when (ex is not IOException)
                {
                    // Errors go back as an ERROR token: SqlClient throws SqlException with the message.
                    reply = new Tokens();
                    // SQLite errors all carry number 50000 rather than the number SQL Server would
                    // give for the same fault.
                    reply.Error(ex is SqlError e ? e.Number : 50000, ex is SqliteException se ? Message(se) : ex.Message);
                    reply.Done(0xFD, 0x02, 0, 0);
                }
                Send(reply);
            }
        }
        catch (IOException) { }
        finally
        {
            cn?.Dispose(); // closing rolls back a transaction left open
            client.Dispose();
        }
    }

    // One message: its packets put back together.
    (byte Type, byte[] Data) Receive()
    {
        var data = new MemoryStream();
        var header = new byte[8];
        byte type;
        do
        {
            if (!ReadExactly(header)) return (0, null);
            type = header[0];
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2)) - 8];
            if (!ReadExactly(body)) return (0, null);
            data.Write(body);
        } while ((header[1] & 0x01) == 0);
        return (type, data.ToArray());
    }

    bool ReadExactly(byte[] buffer)
    {
        for (int n = 0, read; n < buffer.Length; n += read)
            if ((read = stream.Read(buffer, n, buffer.Length - n)) == 0) return false;
        return true;
    }

    // The reply, cut into packets of the packet size.
    void Send(Tokens reply)
    {
        var data = reply.ToArray();
        byte id = 1;
        for (int offset = 0; offset < data.Length || offset == 0; offset += packetSize - 8, id++)
        {
            int n = Math.Min(packetSize - 8, data.Length - offset);
            var packet = new byte[n + 8];
            packet[0] = 0x04;
            packet[1] = (byte)(offset + n >= data.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = id;
            Array.Copy(data, offset, packet, 8, n);
            stream.Write(packet);
            if (n == 0) break;
        }
    }

    static Tokens PreLogin()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator; then their data.
        var t = new Tokens();
        byte[][] values = { new byte[] { 12, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
        int offset = values.Length * 5 + 1;
        for (int i = 0; i < values.Length; i++)
        {
            t.B((byte)i); t.U16BE(offset); t.U16BE(values[i].Length);
            offset += values[i].Length;
        }
        t.B(0xFF);
        foreach (var v in values) t.Bytes(v);
        return t;
    }

    bool Login(byte[] d, Tokens reply)
    {
        packetSize = Math.Clamp((int)BitConverter.ToUInt32(d, 8), 512, 32767);
        // No password or user is checked, so any login to an existing database succeeds, unlike
        // SQL Server, which rejects one it cannot authenticate.
        string user = Utf16(d, BitConverter.ToUInt16(d, 40), BitConverter.ToUInt16(d, 42) * 2);
        string wanted = Utf16(d, BitConverter.ToUInt16(d, 68), BitConverter.ToUInt16(d, 70) * 2);
        db = Databases.Find(wanted.Length == 0 ? "master" : wanted);
        if (db == null)
        {
            reply.Error(4060, $"Cannot open database \"{wanted}\" requested by the login. The login failed.", 11);
            reply.Error(18456, $"Login failed for user '{user}'.", 14);
            reply.Done(0xFD, 0x02, 0, 0);
            return false;
        }
        cn = Databases.Open(db);
        reply.EnvChange(1, Utf16Bytes(db, true), Utf16Bytes("master", true));
        reply.EnvChange(7, [(byte)Collation.Length, .. Collation], [0]);
        reply.LoginAck();
        reply.EnvChange(4, Utf16Bytes(packetSize.ToString(), true), Utf16Bytes("4096", true));
        reply.Done(0xFD, 0, 0, 0);
        return true;
    }

    static int SkipAllHeaders(byte[] d) => BitConverter.ToInt32(d, 0);

    void Batch(byte[] d, Tokens reply)
    {
        int p = SkipAllHeaders(d);
        Execute(Utf16(d, p, d.Length - p), null, null, reply, false);
    }

    void Rpc(byte[] d, Tokens reply)
    {
        int p = SkipAllHeaders(d);
        int nameLength = BitConverter.ToUInt16(d, p); p += 2;
        string name;
        // Only procedure ID 10, sp_executesql, is known. Others such as sp_prepexec (13) become a
        // name like #13 that no procedure matches, so they fail with error 2812 where SQL Server
        // runs them.
        if (nameLength == 0xFFFF) { name = BitConverter.ToUInt16(d, p) == 10 ? "sp_executesql" : "#" + BitConverter.ToUInt16(d, p); p += 2; }
        else { name = Utf16(d, p, nameLength * 2); p += nameLength * 2; }
        p += 2; // option flags
        var args = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        var values = new List<object>();
        while (p < d.Length && d[p] != 0x80 && d[p] != 0xFF)
        {
            // Status flags are skipped, so output parameters are never sent back, and no
            // RETURNSTATUS or RETURNVALUE token follows, as SQL Server would send.
            string argName = Utf16(d, p + 1, d[p] * 2); p += 1 + d[p] * 2 + 1; // name, status flags
            var value = ReadValue(d, ref p);
            values.Add(value);
            if (argName.Length > 0) args[argName] = value;
        }
        // Database and schema parts of the name are dropped, so the procedure is found by its last
        // part alone.
        name = name.Split('.')[^1].Trim('[', ']');
        if (name.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
            Execute(values[0] as string, args, null, reply, true);
        else
            Execute(null, args, name, reply, true);
    }

    void TransactionRequest(byte[] d, Tokens reply)
    {
        int p = SkipAllHeaders(d);
        var descriptor = BitConverter.GetBytes(transactionId);
        switch (BitConverter.ToUInt16(d, p))
        {
            case 5: // begin
                Databases.Execute(cn, "BEGIN", null);
                inTransaction = true;
                descriptor = BitConverter.GetBytes(++transactionId);
                reply.EnvChange(8, [8, .. descriptor], [0]);
                break;
            case 7: // commit
            case 8: // rollback
                bool commit = BitConverter.ToUInt16(d, p) == 7;
                try { if (inTransaction) Databases.Execute(cn, commit ? "COMMIT" : "ROLLBACK", null); }
                catch (SqliteException ex) { reply.Error(50000, Message(ex)); }
                inTransaction = false;
                reply.EnvChange((byte)(commit ? 9 : 10), [0], [8, .. descriptor]);
                break;
            // Save points (request 9) land here as well, unlike SQL Server, which supports them.
            default:
                throw new SqlError(50000, "Distributed transactions are not supported.");
        }
        reply.Done(0xFD, 0, 0, 0);
    }

    static readonly Regex CreateDatabase = new(@"^\s*create\s+database\s+(\w+|\[(?:[^\]]|\]\])+\])(?:\s+collate\s+(\w+))?\s*;?\s*$", RegexOptions.IgnoreCase);
    static readonly Regex CreateRoutine = new(@"^\s*(?:--[^\n]*\n\s*)*create\s+(proc|procedure|function)\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?", RegexOptions.IgnoreCase);

    // A batch or sp_executesql gives back every result set, a procedure its last one.
    void Execute(string sql, Dictionary<string, object> args, string procedure, Tokens reply, bool rpc)
    {
        List<ResultSet> sets;
        int affected;
        Match m;
        if (procedure != null) (sets, affected) = Databases.Call(cn, procedure, args);
        else if ((m = CreateDatabase.Match(sql)).Success) { Databases.Create(Regex.Replace(m.Groups[1].Value, @"^\[|\]$", "").Replace("]]", "]"), m.Groups[2].Success ? m.Groups[2].Value : null); (sets, affected) = (new(), -1); }
        else if ((m = CreateRoutine.Match(sql)).Success)
        {
            // CREATE PROCEDURE / FUNCTION in T-SQL: kept as a routine of the database, not run.
            var routine = new Dictionary<string, object> { ["@n"] = m.Groups[2].Value, ["@t"] = m.Groups[1].Value.ToLower() == "function" ? "FUNCTION" : "PROCEDURE", ["@d"] = sql.Trim() };
            (sets, affected) = Databases.Execute(cn, "INSERT OR REPLACE INTO sys_routines VALUES (@n, @t, @d)", routine);
        }
        else
        {
            sql = Databases.Rewrite(sql, db.Equals("master", StringComparison.OrdinalIgnoreCase), () =>
            {
                if (!masterAttached) Databases.AttachMaster(cn);
                masterAttached = true;
            });
            (sets, affected) = Databases.Execute(cn, sql, args);
        }
        foreach (var set in sets)
        {
            reply.Result(set);
            reply.Done((byte)(rpc ? 0xFF : 0xFD), 0x01 | 0x10, 0xC1, set.Rows.Count);
        }
        reply.Done((byte)(rpc ? 0xFE : 0xFD), (ushort)(affected >= 0 ? 0x10 : 0), 0, Math.Max(affected, 0));
    }

    static string Message(SqliteException ex)
    {
        var m = Regex.Match(ex.Message, @"^SQLite Error \d+: '(.*)'\.$", RegexOptions.Singleline);
        return m.Success ? m.Groups[1].Value : ex.Message;
    }

    // An RPC parameter's TYPE_INFO and value, as the SQLite value to bind.
    static object ReadValue(byte[] d, ref int p)
    {
        byte type = d[p++];
        int length;
        switch (type)
        {
            case 0x30: case 0x32: length = 1; break;   // TINYINT, BIT
            case 0x34: length = 2; break;              // SMALLINT
            case 0x38: length = 4; break;              // INT
            case 0x7F: case 0x3D: case 0x3E: length = 8; break; // BIGINT, DATETIME, FLOAT
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN, BITN, FLTN, DATETIMN
                p++;
                length = d[p++];
                if (length == 0) return DBNull.Value;
                break;
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD: // (N)VARCHAR, (N)CHAR, VARBINARY, BINARY
            {
                int max = BitConverter.ToUInt16(d, p); p += 2;
                if (type != 0xA5 && type != 0xAD) p += 5;
                byte[] bytes;
                if (max == 0xFFFF) bytes = ReadPlp(d, ref p);
                else
                {
                    int n = BitConverter.ToUInt16(d, p); p += 2;
                    bytes = n == 0xFFFF ? null : d[p..(p += n)];
                }
                return Decode(type, bytes);
            }
            case 0x23: case 0x63: case 0x22: // TEXT, NTEXT, IMAGE
            {
                p += 4;
                if (type != 0x22) p += 5;
                int n = BitConverter.ToInt32(d, p); p += 4;
                return Decode(type, n == -1 ? null : d[p..(p += n)]);
            }
            // DECIMAL, NUMERIC, MONEY, UNIQUEIDENTIFIER, DATE, TIME and DATETIME2 parameters are
            // refused here, unlike SQL Server.
            default: throw new SqlError(50000, $"Parameter type 0x{type:X2} is not supported.");
        }
        var v = d.AsSpan(p, length);
        p += length;
        return type switch
        {
            0x68 or 0x32 => v[0] != 0 ? 1L : 0L,
            0x6D or 0x3E => length == 4 ? BitConverter.ToSingle(v) : BitConverter.ToDouble(v),
            0x6F or 0x3D => (length == 4
                ? Epoch.AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v[2..]))
                : Epoch.AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v[4..]) / 0.3)))
                .ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
            _ => length switch { 1 => v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) },
        };
    }

    static byte[] ReadPlp(byte[] d, ref int p)
    {
        ulong total = BitConverter.ToUInt64(d, p); p += 8;
        if (total == ulong.MaxValue) return null;
        var bytes = new MemoryStream();
        for (int chunk; (chunk = BitConverter.ToInt32(d, p)) != 0; p += chunk) { p += 4; bytes.Write(d, p, chunk); }
        p += 4;
        return bytes.ToArray();
    }

    static object Decode(byte type, byte[] bytes) => bytes == null ? DBNull.Value : type switch
    {
        0xE7 or 0xEF or 0x63 => Encoding.Unicode.GetString(bytes),
        0xA5 or 0xAD or 0x22 => bytes,
        _ => Encoding.Latin1.GetString(bytes),
    };

    static string Utf16(byte[] d, int offset, int count) => Encoding.Unicode.GetString(d, offset, count);

    // B_VARCHAR: length in characters, then UTF-16.
    static byte[] Utf16Bytes(string s, bool withLength) => withLength ? [(byte)s.Length, .. Encoding.Unicode.GetBytes(s)] : Encoding.Unicode.GetBytes(s);

    // The token stream of one reply.
    sealed class Tokens : MemoryStream
    {
        public void B(byte b) => WriteByte(b);
        public void U16(int v) => Write(BitConverter.GetBytes((ushort)v));
        public void U16BE(int v) { B((byte)(v >> 8)); B((byte)v); }
        public void I32(int v) => Write(BitConverter.GetBytes(v));
        public void I64(long v) => Write(BitConverter.GetBytes(v));
        public void Bytes(byte[] b) => Write(b);
        public void BVarChar(string s) => Bytes(Utf16Bytes(s, true));
        public void UsVarChar(string s) { U16(s.Length); Bytes(Utf16Bytes(s, false)); }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            B(0xE3); U16(1 + newValue.Length + oldValue.Length); B(type); Bytes(newValue); Bytes(oldValue);
        }

        public void LoginAck()
        {
            const string program = "Microsoft SQL Server";
            B(0xAD); U16(1 + 4 + 1 + program.Length * 2 + 4);
            B(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarChar(program); Bytes(new byte[] { 12, 0, 0x07, 0xD0 });
        }

        public void Done(byte token, ushort status, ushort command, long count)
        {
            B(token); U16(status); U16(command); I64(count);
        }

        public void Error(int number, string message, byte severity = 16)
        {
            B(0xAA); U16(4 + 1 + 1 + 2 + message.Length * 2 + 1 + Environment.MachineName.Length * 2 + 1 + 4);
            // State and line number are always 1, where SQL Server reports the real ones, and the
            // procedure name is left empty.
            I32(number); B(1); B(severity); UsVarChar(message); BVarChar(Environment.MachineName); BVarChar(""); I32(1);
        }

        // COLMETADATA and ROWs. A column's TDS type follows its declared type, else its values.
        public void Result(ResultSet set)
        {
            var kinds = new char[set.Names.Length];
            B(0x81); U16(kinds.Length);
            for (int i = 0; i < kinds.Length; i++)
            {
                kinds[i] = Kind(set.Types[i], set.Rows.Select(r => r[i]).Where(v => v is not DBNull).ToList());
                I32(0); U16(0x0001 | 0x0008); // user type; nullable, updatable
                switch (kinds[i])
                {
                    case 'i': B(0x26); B(4); break;
                    case 'l': B(0x26); B(8); break;
                    case 'b': B(0x68); B(1); break;
                    case 'd': B(0x6F); B(8); break;
                    case 'f': B(0x6D); B(8); break;
                    case 'x': B(0xA5); U16(0xFFFF); break;
                    default: B(0xE7); U16(0xFFFF); Bytes(Collation); break;
                }
                BVarChar(set.Names[i]);
            }
            foreach (var row in set.Rows)
            {
                B(0xD1);
                for (int i = 0; i < kinds.Length; i++)
                {
                    var v = row[i];
                    bool isNull = v is DBNull;
                    switch (kinds[i])
                    {
                        case 'i': if (isNull) B(0); else { B(4); I32(Convert.ToInt32(v)); } break;
                        case 'l': if (isNull) B(0); else { B(8); I64(Convert.ToInt64(v)); } break;
                        case 'b': if (isNull) B(0); else { B(1); B(Convert.ToInt64(v) != 0 ? (byte)1 : (byte)0); } break;
                        case 'f': if (isNull) B(0); else { B(8); Write(BitConverter.GetBytes(Convert.ToDouble(v))); } break;
                        case 'd':
                            if (isNull) { B(0); break; }
                            var dt = DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            B(8); I32((dt.Date - Epoch).Days); I32((int)Math.Min(25919999, Math.Round(dt.TimeOfDay.TotalMilliseconds * 0.3)));
                            break;
                        default:
                            if (isNull) { I64(-1); break; }
                            var bytes = v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, CultureInfo.InvariantCulture));
                            I64(bytes.Length);
                            if (bytes.Length > 0) { I32(bytes.Length); Bytes(bytes); }
                            I32(0);
                            break;
                    }
                }
            }
        }

        static char Kind(string declared, List<object> values)
        {
            switch (declared?.ToUpperInvariant())
            {
                // SMALLINT and TINYINT columns go out as a 4-byte INT, not with their own SQL
                // Server types.
                case "INT": case "SMALLINT": case "TINYINT": return 'i';
                case "BIGINT": return 'l';
                case "BIT": return 'b';
                // DATE and DATETIME2 columns go out as DATETIME, so their times are rounded to
                // DATETIME's precision, unlike from SQL Server.
                case "DATETIME": case "SMALLDATETIME": case "DATE": case "DATETIME2": return 'd';
                // DECIMAL and MONEY columns go out as FLOAT, not with SQL Server's own types.
                case "FLOAT": case "DECIMAL": case "MONEY": return 'f';
                case "VARBINARY": case "BINARY": case "IMAGE": return 'x';
                // All these, UNIQUEIDENTIFIER included, go out as NVARCHAR(MAX), whatever length
                // or type SQL Server would report.
                case "CHAR": case "VARCHAR": case "NCHAR": case "NVARCHAR": case "NTEXT": case "UNIQUEIDENTIFIER": return 's';
            }
            // INTEGER (an identity), an expression, or SQLite's own type names: by the values.
            if (values.Count > 0 && values.All(v => v is long)) return values.All(v => (long)v is >= int.MinValue and <= int.MaxValue) ? 'i' : 'l';
            if (values.Count > 0 && values.All(v => v is long or double)) return 'f';
            if (values.Count > 0 && values.All(v => v is byte[])) return 'x';
            return 's';
        }
    }
}
