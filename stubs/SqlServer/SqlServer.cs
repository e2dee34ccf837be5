// Stand-in for SQL Server, used by the tests and the example in place of a real server.
// A small TDS 7.4 server on 127.0.0.1: PRELOGIN (encryption not supported), any LOGIN7,
// SQL batches, RPC calls (sp_executesql and procedures made with CREATE PROCEDURE) and the
// transaction manager requests, run by SQLite (Mono.Data.Sqlite) on one database file.
// Start: mono SqlServer.exe PORT DATABASE_FILE
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

namespace MiteTo.Stubs
{
    public class SqlServer
    {
        const byte SelectCommand = 0xC1;
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        readonly string dbFile;
        readonly Dictionary<string, string[]> procedures = new Dictionary<string, string[]>();
        TcpListener listener;

        public SqlServer(string dbFile) { this.dbFile = dbFile; }

        public static void Main(string[] args)
        {
            int port = new SqlServer(args[1]).Start(int.Parse(args[0]));
            Console.WriteLine("SQL Server stand-in on 127.0.0.1," + port);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Listens on 127.0.0.1 (port 0 takes a free one) and returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); } catch { return; }
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        public void Stop() { listener.Stop(); }

        void Serve(TcpClient client)
        {
            using (client)
            using (var db = new SqliteConnection("Data Source=" + dbFile))
            {
                db.Open();
                Stream net = client.GetStream();
                byte type;
                byte[] data;
                while ((data = ReadMessage(net, out type)) != null)
                {
                    var r = new Reader(data);
                    var w = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    if (type == 0x12) PreLogin(w);
                    else if (type == 0x10) Login(w, data);
                    else if (type == 0x06) Done(w, 0xFD, 0x20, 0, 0);
                    else
                    {
                        r.Pos = r.Int32();   // ALL_HEADERS
                        try
                        {
                            if (type == 0x01) Run(w, db, Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos), new Dictionary<string, object>(), 0xFD);
                            else if (type == 0x03) Rpc(w, db, r);
                            else if (type == 0x0E) Transaction(w, db, r);
                        }
                        catch (Exception ex)
                        {
                            Error(w, ex.Message);
                            Done(w, (byte)(type == 0x03 ? 0xFE : 0xFD), 0x02, 0, 0);
                        }
                    }
                    WriteMessage(net, ((MemoryStream)w.BaseStream).ToArray());
                }
            }
        }

        static byte[] ReadMessage(Stream s, out byte type)
        {
            var message = new MemoryStream();
            byte status;
            type = 0;
            do
            {
                byte[] head = ReadExact(s, 8);
                if (head == null) return null;
                type = head[0];
                status = head[1];
                byte[] body = ReadExact(s, (head[2] << 8 | head[3]) - 8);
                if (body == null) return null;
                message.Write(body, 0, body.Length);
            } while ((status & 0x01) == 0);
            return message.ToArray();
        }

        static byte[] ReadExact(Stream s, int count)
        {
            var buf = new byte[count];
            for (int got = 0, n; got < count; got += n)
                if ((n = s.Read(buf, got, count - got)) <= 0) return null;
            return buf;
        }

        static void WriteMessage(Stream s, byte[] data)
        {
            byte packetId = 1;
            int pos = 0;
            do
            {
                int len = Math.Min(4096 - 8, data.Length - pos);
                bool last = pos + len == data.Length;
                s.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((len + 8) >> 8), (byte)(len + 8), 0, 0, packetId++, 0 }, 0, 8);
                s.Write(data, pos, len);
                pos += len;
            } while (pos < data.Length);
            s.Flush();
        }

        static void PreLogin(BinaryWriter w)
        {
            // Options VERSION, ENCRYPTION (2 = not supported), INSTOPT, THREADID, MARS.
            byte[][] values = { new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[4], new byte[] { 0 } };
            int offset = values.Length * 5 + 1;
            for (int i = 0; i < values.Length; i++)
            {
                w.Write(new byte[] { (byte)i, (byte)(offset >> 8), (byte)offset, 0, (byte)values[i].Length });
                offset += values[i].Length;
            }
            w.Write((byte)0xFF);
            foreach (byte[] v in values) w.Write(v);
        }

        static void Login(BinaryWriter w, byte[] login)
        {
            var r = new Reader(login) { Pos = 68 };
            int at = r.UInt16(), len = r.UInt16();
            string database = len > 0 ? Encoding.Unicode.GetString(login, at, len * 2) : "master";
            EnvChange(w, 1, BVarChar(database), BVarChar("master"));
            EnvChange(w, 7, Concat(new byte[] { 5 }, Collation), new byte[] { 0 });
            byte[] name = BVarChar("MiteTo SQL Server stand-in");
            w.Write((byte)0xAD);
            w.Write((ushort)(1 + 4 + name.Length + 4));
            w.Write((byte)1);
            w.Write(new byte[] { 0x74, 0, 0, 0x04 });
            w.Write(name);
            w.Write(new byte[] { 15, 0, 0x07, 0xD0 });
            EnvChange(w, 4, BVarChar("4096"), BVarChar("4096"));
            Done(w, 0xFD, 0, 0, 0);
        }

        /// <summary>
        /// Only begin, commit and rollback act, always with descriptor 1. Any other request, such
        /// as a savepoint, gets a bare DONE and does nothing, unlike SQL Server.
        /// </summary>
        void Transaction(BinaryWriter w, SqliteConnection db, Reader r)
        {
            int request = r.UInt16();
            byte[] descriptor = BitConverter.GetBytes((long)1);
            if (request == 5)
            {
                Execute(db, "BEGIN");
                EnvChange(w, 8, Concat(new byte[] { 8 }, descriptor), new byte[] { 0 });
            }
            else if (request == 7 || request == 8)
            {
                Execute(db, request == 7 ? "COMMIT" : "ROLLBACK");
                EnvChange(w, (byte)(request == 7 ? 9 : 10), new byte[] { 0 }, Concat(new byte[] { 8 }, descriptor));
            }
            Done(w, 0xFD, 0, 0, 0);
        }

        static void Execute(SqliteConnection db, string sql)
        {
            using (var cmd = new SqliteCommand(sql, db)) cmd.ExecuteNonQuery();
        }

        void Rpc(BinaryWriter w, SqliteConnection db, Reader r)
        {
            int nameLength = r.UInt16();
            // Of the well-known procedure IDs only 10 is recognised. Any other, such as
            // sp_prepare, gets an empty name and fails the lookup with a not-found error, whereas
            // SQL Server runs it.
            string name = nameLength == 0xFFFF ? (r.UInt16() == 10 ? "sp_executesql" : "") : r.Unicode(nameLength);
            r.UInt16();   // option flags
            var values = new List<KeyValuePair<string, object>>();
            while (r.Pos < r.Data.Length && r.Data[r.Pos] < 0x80)
            {
                string param = r.Unicode(r.Byte());
                r.Byte();   // status flags
                values.Add(new KeyValuePair<string, object>(param, r.Value()));
            }
            string sql;
            string[] declared;
            var binds = new Dictionary<string, object>();
            if (name == "sp_executesql")
            {
                sql = (string)values[0].Value;
                declared = values.Count > 1 ? ParamNames(values[1].Value as string ?? "") : new string[0];
                values.RemoveRange(0, Math.Min(2, values.Count));
            }
            else
            {
                string[] procedure;
                lock (procedures)
                    if (!procedures.TryGetValue(ProcedureKey(name), out procedure))
                        throw new Exception("Could not find stored procedure '" + name + "'.");
                declared = ParamNames(procedure[0]);
                sql = procedure[1];
            }
            // Declared parameters the call leaves out are bound as NULL, ignoring any default in
            // the declaration, which SQL Server would apply.
            foreach (string param in declared) binds[param] = DBNull.Value;
            foreach (var v in values) binds[v.Key.StartsWith("@") ? v.Key : "@" + v.Key] = v.Value;
            // No RETURNSTATUS or RETURNVALUE tokens are sent, so output parameters and return
            // values never come back, unlike SQL Server.
            Run(w, db, sql, binds, 0xFE);
        }

        static string ProcedureKey(string name)
        {
            string[] parts = name.Replace("[", "").Replace("]", "").Split('.');
            return parts[parts.Length - 1].ToLowerInvariant();
        }

        static string[] ParamNames(string declaration)
        {
            var names = new List<string>();
            foreach (Match m in Regex.Matches(declaration, @"@\w+")) names.Add(m.Value);
            return names.ToArray();
        }

        void Run(BinaryWriter w, SqliteConnection db, string sql, Dictionary<string, object> binds, byte doneToken)
        {
            Match create = Regex.Match(sql, @"^\s*create\s+proc(?:edure)?\s+([\w\.\[\]]+)(.*?)\s+as\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            if (create.Success)
            {
                // Procedures live only in this instance's memory, and a second CREATE of the same
                // name replaces the first. SQL Server stores them in the database and rejects the
                // duplicate.
                lock (procedures) procedures[ProcedureKey(create.Groups[1].Value)] = new[] { create.Groups[2].Value, create.Groups[3].Value };
                Done(w, doneToken, 0, 0, 0);
                return;
            }
            // T-SQL "select top n ..." becomes SQLite's "select ... limit n".
            sql = Regex.Replace(sql, @"^(\s*select\s+)top\s+(\d+)\s+(.*?);?\s*$", "$1$3 limit $2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            using (var cmd = new SqliteCommand(sql, db))
            {
                foreach (var b in binds)
                    cmd.Parameters.AddWithValue(b.Key, b.Value is DateTime ? ((DateTime)b.Value).ToString("yyyy-MM-dd HH:mm:ss.fff") : b.Value);
                int changed;
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    do
                    {
                        if (reader.FieldCount > 0) Results(w, reader);
                    } while (reader.NextResult());
                    changed = reader.RecordsAffected;
                }
                Done(w, doneToken, changed >= 0 ? (ushort)0x10 : (ushort)0, 0, Math.Max(changed, 0));
            }
        }

        // Column kinds: 0 none yet, 1 integer (bigint), 2 float, 3 nvarchar(max), 4 varbinary(max).
        static void Results(BinaryWriter w, SqliteDataReader reader)
        {
            int count = reader.FieldCount;
            var rows = new List<object[]>();
            var kinds = new int[count];
            while (reader.Read())
            {
                var row = new object[count];
                for (int i = 0; i < count; i++)
                {
                    object v = reader.IsDBNull(i) ? null : reader.GetValue(i);
                    // Column types are guessed from the values: integers and bools become bigint,
                    // fractional values float, and dates and everything else nvarchar(max). A
                    // datetime column therefore reads back as a string, where SQL Server sends the
                    // declared type.
                    int kind = v == null ? 0 : v is byte[] ? 4 : v is double || v is float || v is decimal ? 2
                        : v is long || v is int || v is short || v is byte || v is bool ? 1 : 3;
                    if (v is DateTime) v = ((DateTime)v).ToString("yyyy-MM-dd HH:mm:ss");
                    if (kind != 0 && kinds[i] != kind) kinds[i] = kinds[i] == 0 ? kind : kinds[i] <= 2 && kind <= 2 ? 2 : 3;
                    row[i] = v;
                }
                rows.Add(row);
            }
            for (int i = 0; i < count; i++) if (kinds[i] == 0) kinds[i] = 3;
            w.Write((byte)0x81);
            w.Write((ushort)count);
            for (int i = 0; i < count; i++)
            {
                w.Write(0);
                w.Write((ushort)0x0009);   // nullable, updatable unknown
                int kind = kinds[i];
                if (kind == 1) w.Write(new byte[] { 0x26, 8 });
                else if (kind == 2) w.Write(new byte[] { 0x6D, 8 });
                else if (kind == 3) { w.Write(new byte[] { 0xE7, 0xFF, 0xFF }); w.Write(Collation); }
                else w.Write(new byte[] { 0xA5, 0xFF, 0xFF });
                w.Write(BVarChar(reader.GetName(i)));
            }
            foreach (object[] row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < count; i++)
                {
                    object v = row[i];
                    int kind = kinds[i];
                    if (v == null && kind <= 2) w.Write((byte)0);
                    else if (v == null) w.Write(ulong.MaxValue);
                    else if (kind == 1) { w.Write((byte)8); w.Write(Convert.ToInt64(v)); }
                    else if (kind == 2) { w.Write((byte)8); w.Write(Convert.ToDouble(v)); }
                    else
                    {
                        byte[] bytes = kind == 4 ? (byte[])v : Encoding.Unicode.GetBytes(v is byte[] ? Encoding.UTF8.GetString((byte[])v) : Convert.ToString(v));
                        w.Write((ulong)bytes.Length);
                        if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                        w.Write(0);
                    }
                }
            }
            Done(w, 0xFD, 0x11, SelectCommand, rows.Count);
        }

        static void Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }

        static void Error(BinaryWriter w, string message)
        {
            // Every failure is reported as error 50000, class 16, state 1, with the message only.
            // SQL Server sends the real error's number and severity.
            byte[] server = BVarChar("stand-in"), procedure = BVarChar("");
            w.Write((byte)0xAA);
            w.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + server.Length + procedure.Length + 4));
            w.Write(50000);
            w.Write((byte)1);
            w.Write((byte)16);
            w.Write((ushort)message.Length);
            w.Write(Encoding.Unicode.GetBytes(message));
            w.Write(server);
            w.Write(procedure);
            w.Write(1);
        }

        static void EnvChange(BinaryWriter w, byte type, byte[] newValue, byte[] oldValue)
        {
            w.Write((byte)0xE3);
            w.Write((ushort)(1 + newValue.Length + oldValue.Length));
            w.Write(type);
            w.Write(newValue);
            w.Write(oldValue);
        }

        static byte[] BVarChar(string s) { return Concat(new[] { (byte)s.Length }, Encoding.Unicode.GetBytes(s)); }

        static byte[] Concat(byte[] a, byte[] b)
        {
            var c = new byte[a.Length + b.Length];
            a.CopyTo(c, 0);
            b.CopyTo(c, a.Length);
            return c;
        }

        /// <summary>Reads the little-endian fields of a client message.</summary>
        class Reader
        {
            public readonly byte[] Data;
            public int Pos;
            public Reader(byte[] data) { Data = data; }
            public byte Byte() { return Data[Pos++]; }
            public int UInt16() { Pos += 2; return BitConverter.ToUInt16(Data, Pos - 2); }
            public int Int32() { Pos += 4; return BitConverter.ToInt32(Data, Pos - 4); }
            public long Int64() { Pos += 8; return BitConverter.ToInt64(Data, Pos - 8); }
            public byte[] Bytes(int n) { var b = new byte[n]; Array.Copy(Data, Pos, b, 0, n); Pos += n; return b; }
            public string Unicode(int chars) { return Encoding.Unicode.GetString(Bytes(chars * 2)); }

            /// <summary>A parameter value: TYPE_INFO and then the value, DBNull for NULL.</summary>
            public object Value()
            {
                byte type = Byte();
                if (type == 0x26 || type == 0x68 || type == 0x6D || type == 0x6F)   // INTN, BITN, FLTN, DATETIMN
                {
                    Byte();
                    int n = Byte();
                    if (n == 0) return DBNull.Value;
                    if (type == 0x6D) return n == 4 ? BitConverter.ToSingle(Bytes(4), 0) : BitConverter.ToDouble(Bytes(8), 0);
                    if (type == 0x6F && n == 4) return new DateTime(1900, 1, 1).AddDays(UInt16()).AddMinutes(UInt16());
                    if (type == 0x6F) return new DateTime(1900, 1, 1).AddDays(Int32()).AddMilliseconds((uint)Int32() * 10 / 3.0);
                    long v = n == 1 ? Byte() : n == 2 ? (short)UInt16() : n == 4 ? Int32() : Int64();
                    return type == 0x68 ? (object)(v != 0 ? 1L : 0L) : v;
                }
                if (type == 0x6A || type == 0x6C)   // DECIMALN, NUMERICN
                {
                    Byte(); Byte();
                    byte scale = Byte();
                    int n = Byte();
                    if (n == 0) return DBNull.Value;
                    bool positive = Byte() == 1;
                    byte[] m = new byte[16];
                    Array.Copy(Bytes(n - 1), m, n - 1);
                    return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), !positive, scale);
                }
                if (type == 0xE7 || type == 0xEF || type == 0xA7 || type == 0xAF || type == 0xA5 || type == 0xAD)
                {
                    int max = UInt16();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) Bytes(5);   // collation
                    byte[] b;
                    if (max == 0xFFFF)
                    {
                        if (Int64() == -1) return DBNull.Value;
                        var plp = new MemoryStream();
                        for (int chunk; (chunk = Int32()) > 0; ) plp.Write(Bytes(chunk), 0, chunk);
                        b = plp.ToArray();
                    }
                    else
                    {
                        int n = UInt16();
                        if (n == 0xFFFF) return DBNull.Value;
                        b = Bytes(n);
                    }
                    if (!text) return b;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(b) : Encoding.Default.GetString(b);
                }
                // Types outside this list, such as uniqueidentifier or datetime2, are refused
                // here, while SQL Server accepts them.
                throw new NotSupportedException("The stand-in does not take parameters of TDS type 0x" + type.ToString("X2") + ".");
            }
        }
    }
}
