// Stand-in for Microsoft SQL Server for this project's tests and local runs (not a real database server).
// Session: one client connection. It answers PRELOGIN and LOGIN7, runs SQL batches, RPCs and
// transaction-manager requests on its own SQLite connection, and sends results as TDS tokens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>An error to report to the client as an ERROR token (SqlClient throws SqlException).</summary>
    sealed class SqlError : Exception
    {
        public readonly int Number;
        public SqlError(int number, string msg) : base(msg) { Number = number; }
    }

    sealed class Session
    {
        static long tranCounter;
        readonly TcpClient client; readonly string dbPath;
        TdsStream io; SqliteConnection db;
        bool nocount; long tranId;   // tranId != 0 while a transaction is open
        uint tdsVersion = 0x74000004;

        public SqliteConnection Db => db;
        public bool InTran => tranId != 0;
        public bool NoCount { get => nocount; set => nocount = value; }

        public Session(TcpClient client, string dbPath) { this.client = client; this.dbPath = dbPath; }

        public void Run()
        {
            try
            {
                io = new TdsStream(client.GetStream());
                while (true)
                {
                    byte[] msg = io.Read(out byte type, out byte status);
                    if ((status & 0x18) != 0) Reset((status & 0x10) != 0);
                    switch (type)
                    {
                        case PT.PreLogin: PreLogin(msg); break;
                        case PT.Login7: Login(msg); break;
                        case PT.Batch: Batch(msg); break;
                        case PT.Rpc: Rpc(msg); break;
                        case PT.TransMgr: TransMgr(msg); break;
                        // Requests are handled one at a time on this thread, so nothing is running
                        // when an attention is read; the DONE with the attention bit only
                        // acknowledges it, where SQL Server would cancel the running request.
                        case PT.Attention: Reply(w => Tds.Done(w, 0xFD, Tds.DoneAttn, 0, 0)); break;
                        default: Reply(w => { Tds.Error(w, 50000, "TDS message type " + type + " is not supported by this stand-in"); Tds.Done(w, 0xFD, Tds.DoneError, 0, 0); }); break;
                    }
                }
            }
            catch (Exception e) when (e is EndOfStreamException || e is IOException || e is ObjectDisposedException) { }
            catch (Exception e) { Console.Error.WriteLine("session error: " + e); }
            finally
            {
                try { db?.Dispose(); } catch { }
                client.Close();
            }
        }

        void Reply(Action<Wr> build) { var w = new Wr(); build(w); io.Write(PT.Reply, w.ToArray()); }

        // Pooled connections set RESETCONNECTION on their next request: an open transaction is rolled back.
        void Reset(bool keepTransaction)
        {
            // Only NOCOUNT and the open transaction are reset here; SQL Server's connection reset
            // also restores the other SET options and drops the session's temporary objects.
            nocount = false;
            if (!keepTransaction && tranId != 0) { Exec("rollback"); tranId = 0; }
        }

        // ---------------------------------------------------------------- login
        void PreLogin(byte[] msg)
        {
            // Options: VERSION, ENCRYPTION (ENCRYPT_NOT_SUP, so no TLS), INSTOPT, THREADID, MARS; then the terminator.
            var opts = new (byte id, byte[] data)[] {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
            var w = new Wr(); int off = opts.Length * 5 + 1;
            foreach (var o in opts) { w.U8(o.id).U8(off >> 8).U8(off).U8(o.data.Length >> 8).U8(o.data.Length); off += o.data.Length; }
            w.U8(0xFF);
            foreach (var o in opts) w.Bytes(o.data);
            io.Write(PT.Reply, w.ToArray());
        }

        void Login(byte[] msg)
        {
            var r = new Rd(msg);
            uint ver = BitConverter.ToUInt32(msg, 4);
            if (ver >= 0x72000000) tdsVersion = ver;
            int packetSize = BitConverter.ToInt32(msg, 8);
            // The requested database name is only echoed back in the ENVCHANGE and every name
            // opens the same SQLite file; the user name and password in LOGIN7 are never read, so
            // any login succeeds, unlike SQL Server, which authenticates it.
            string database = Str(msg, 68);
            if (string.IsNullOrEmpty(database)) database = "ExamAnalysis";
            try { db = SqliteDb.Open(dbPath); }
            catch (Exception e)
            {
                Reply(w => { Tds.Error(w, 4060, "Cannot open database: " + e.Message, 20); Tds.Done(w, 0xFD, Tds.DoneError, 0, 0); });
                throw new EndOfStreamException();
            }
            if (packetSize < 512 || packetSize > 32767) packetSize = 8000;
            Reply(w =>
            {
                Tds.EnvChange(w, 1, database, "master");
                Tds.EnvChange(w, 7, Tds.Collation, new byte[0]);
                Tds.EnvChange(w, 2, "us_english", "");
                var ack = new Wr().U8(1)
                    .U8((int)(tdsVersion >> 24)).U8((int)(tdsVersion >> 16)).U8((int)(tdsVersion >> 8)).U8((int)tdsVersion)
                    .BVarChar("Microsoft SQL Server").U8(15).U8(0).U8(0x07).U8(0xD0).ToArray();
                w.U8(0xAD).U16(ack.Length).Bytes(ack);
                Tds.EnvChange(w, 4, packetSize.ToString(CultureInfo.InvariantCulture), "4096");
                Tds.Done(w, 0xFD, 0, 0, 0);
            });
            io.PacketSize = packetSize;
        }

        static string Str(byte[] msg, int at)
        {
            int off = BitConverter.ToUInt16(msg, at), len = BitConverter.ToUInt16(msg, at + 2);
            return len == 0 || off + len * 2 > msg.Length ? "" : Encoding.Unicode.GetString(msg, off, len * 2);
        }

        static void SkipAllHeaders(Rd r)
        {
            int total = BitConverter.ToInt32(r.B, r.P);
            if (total >= 4 && total <= r.B.Length - r.P) r.P += total;
        }

        // ---------------------------------------------------------------- requests
        void Batch(byte[] msg)
        {
            var r = new Rd(msg); SkipAllHeaders(r);
            string sql = Encoding.Unicode.GetString(msg, r.P, msg.Length - r.P);
            var w = new Wr();
            ExecText(w, sql, null, false);
            io.Write(PT.Reply, w.ToArray());
        }

        void Rpc(byte[] msg)
        {
            var w = new Wr();
            try
            {
                var r = new Rd(msg); SkipAllHeaders(r);
                while (!r.End)
                {
                    ushort nameLen = r.U16(); int procId = 0; string procName = null;
                    if (nameLen == 0xFFFF) procId = r.U16(); else procName = r.UStr(nameLen);
                    r.U16();   // option flags
                    var ps = new List<Param>();
                    while (!r.End && r.B[r.P] != 0x80 && r.B[r.P] != 0xFF && r.B[r.P] != 0xFE) { var p = Tds.ReadParam(r); p.Ordinal = ps.Count; ps.Add(p); }
                    bool more = !r.End; if (more) r.P++;
                    bool ok;
                    if (procId == 10 || string.Equals(procName, "sp_executesql", StringComparison.OrdinalIgnoreCase))
                    {
                        var dict = new Dictionary<string, Param>();
                        // The first two parameters are the statement text and its declaration
                        // list; the declaration list is skipped, so values are bound with the
                        // types the client sent rather than the declared types SQL Server uses.
                        foreach (var p in ps.Skip(2)) dict[ParamKey(p.Name)] = p;
                        ok = ExecText(w, ps.Count > 0 ? ps[0].Value as string ?? "" : "", dict, true);
                        if (ok) w.U8(0x79).I32(0);
                    }
                    else if (procName != null)
                        ok = Procedures.Call(this, w, procName, ps);
                    else
                    {
                        // Only procedure id 10 is handled; SQL Server also accepts other
                        // well-known ids, such as those of sp_prepare and sp_execute.
                        Tds.Error(w, 50000, "RPC procedure id " + procId + " is not supported by this stand-in"); ok = false;
                    }
                    Tds.Done(w, 0xFE, (ushort)((ok ? 0 : Tds.DoneError) | (more ? Tds.DoneMore : 0)), 0, 0);
                }
            }
            catch (Exception e) when (!(e is IOException))
            {
                w = new Wr(); Tds.Error(w, 50000, e.Message); Tds.Done(w, 0xFE, Tds.DoneError, 0, 0);
            }
            io.Write(PT.Reply, w.ToArray());
        }

        public static string ParamKey(string name)
        {
            name = (name ?? "").ToLowerInvariant();
            return name.StartsWith("@") ? name : "@" + name;
        }

        void TransMgr(byte[] msg)
        {
            var r = new Rd(msg); SkipAllHeaders(r);
            ushort req = r.U16();
            var w = new Wr();
            try
            {
                switch (req)
                {
                    case 5: Begin(w); break;                                   // TM_BEGIN_XACT
                    case 7: case 8:                                            // TM_COMMIT_XACT, TM_ROLLBACK_XACT
                        {
                            r.BVarChar(); byte flags = r.End ? (byte)0 : r.U8();
                            if (req == 7) Commit(w); else Rollback(w);
                            if ((flags & 1) != 0) Begin(w);                    // fBeginXact
                            break;
                        }
                    case 9: Exec("savepoint \"" + r.BVarChar().Replace("\"", "") + "\""); break;   // TM_SAVE_XACT
                    default: throw new SqlError(50000, "transaction manager request " + req + " is not supported by this stand-in");
                }
                Tds.Done(w, 0xFD, 0, 0, 0);
            }
            catch (Exception e) when (!(e is IOException))
            {
                w = new Wr(); Tds.Error(w, (e as SqlError)?.Number ?? 50000, e.Message); Tds.Done(w, 0xFD, Tds.DoneError, 0, 0);
            }
            io.Write(PT.Reply, w.ToArray());
        }

        // ---------------------------------------------------------------- transactions
        public void Begin(Wr w)
        {
            // BEGIN takes SQLite's write lock on the whole file at once, so writes from other
            // sessions wait up to the busy timeout. Nested BEGINs do not count up as @@TRANCOUNT
            // does in SQL Server, so the first COMMIT ends the whole transaction.
            if (tranId == 0) { Exec("begin immediate"); tranId = Interlocked.Increment(ref tranCounter); }
            Tds.EnvChange(w, 8, BitConverter.GetBytes(tranId), new byte[0]);
        }

        public void Commit(Wr w)
        {
            long id = tranId;
            // A COMMIT with no open transaction only sends the ENVCHANGE here, and so does a
            // ROLLBACK; SQL Server raises an error for either.
            if (tranId != 0)
            {
                tranId = 0;
                try { Exec("commit"); } catch { try { Exec("rollback"); } catch (SqliteException) { } throw; }
            }
            Tds.EnvChange(w, 9, new byte[0], BitConverter.GetBytes(id));
        }

        public void Rollback(Wr w)
        {
            long id = tranId;
            if (tranId != 0) { tranId = 0; try { Exec("rollback"); } catch (SqliteException) { } }
            Tds.EnvChange(w, 10, new byte[0], BitConverter.GetBytes(id));
        }

        void Exec(string sql) { using var c = db.CreateCommand(); c.CommandText = sql; c.ExecuteNonQuery(); }

        // ---------------------------------------------------------------- statements
        /// <summary>
        /// Runs T-SQL text statement by statement, writing each result and DONE (DONEINPROC inside an RPC).
        /// On the first error it writes ERROR and a DONE with the error bit and stops. Returns false on error.
        /// </summary>
        public bool ExecText(Wr w, string sql, Dictionary<string, Param> prms, bool inProc)
        {
            byte token = inProc ? (byte)0xFF : (byte)0xFD;
            List<Stmt> stmts;
            try { stmts = Translator.Translate(sql, name => prms != null && prms.TryGetValue(name, out var p) && p.Value is string); }
            catch (Exception e) { Tds.Error(w, 102, "Incorrect syntax: " + e.Message); Tds.Done(w, token, Tds.DoneError, 0, 0); return false; }
            if (stmts.Count == 0 && !inProc) Tds.Done(w, token, 0, 0, 0);
            for (int i = 0; i < stmts.Count; i++)
            {
                ushort more = (ushort)(inProc || i < stmts.Count - 1 ? Tds.DoneMore : 0);
                try { ExecStmt(w, stmts[i], prms, token, more); }
                catch (Exception e) when (!(e is IOException))
                {
                    var (num, text) = e is SqliteException se ? MapError(se) : ((e as SqlError)?.Number ?? 50000, e.Message);
                    Tds.Error(w, num, text);
                    // Any error ends the whole batch here and leaves an open transaction open; in
                    // SQL Server many errors, such as a constraint violation, end only the
                    // statement and the batch goes on.
                    Tds.Done(w, token, (ushort)(Tds.DoneError | (inProc ? Tds.DoneMore : 0)), 0, 0);
                    return false;
                }
            }
            return true;
        }

        public static (int, string) MapError(SqliteException e)
        {
            string m = e.Message;
            int q = m.IndexOf(": '"); if (q >= 0 && m.EndsWith("'.")) m = m.Substring(q + 3, m.Length - q - 5);
            switch (e.SqliteExtendedErrorCode)
            {
                case 1555: case 2067: return (2627, "Violation of PRIMARY KEY/UNIQUE constraint (" + m + "). Cannot insert duplicate key.");
                case 1299: return (515, "Cannot insert the value NULL into a column that does not allow nulls (" + m + ").");
                case 787: return (547, "The statement conflicted with a FOREIGN KEY constraint (" + m + ").");
            }
            if (m.StartsWith("no such table")) return (208, "Invalid object name (" + m + ").");
            if (m.StartsWith("no such column")) return (207, "Invalid column name (" + m + ").");
            if (m.Contains("syntax error")) return (102, "Incorrect syntax (" + m + ").");
            return (50000, m);
        }

        void ExecStmt(Wr w, Stmt s, Dictionary<string, Param> prms, byte token, ushort more)
        {
            switch (s.Kind)
            {
                case SK.Nop: break;
                case SK.NoCount: nocount = s.Flag; break;
                case SK.Begin: Begin(w); break;
                case SK.Commit: Commit(w); break;
                case SK.Rollback: Rollback(w); break;
                case SK.CreateProc: Procedures.Store(db, s.Name, s.Source); break;
                case SK.DropProc: Procedures.Drop(db, s.Name); break;
                case SK.Unsupported: throw new SqlError(50000, s.Sql);
                case SK.Dml: RunDml(w, s, prms, token, more); return;
            }
            Tds.Done(w, token, more, 0, 0);
        }

        /// <summary>A command for a translated statement with its parameters (or procedure variables) bound.</summary>
        public SqliteCommand Command(Stmt s, Dictionary<string, Param> prms)
        {
            var cmd = db.CreateCommand();
            cmd.CommandText = s.Sql;
            foreach (var name in s.Params)
            {
                if (name.StartsWith("@@")) throw new SqlError(50000, "System variable " + name + " is not supported by this stand-in yet.");
                if (prms == null || !prms.TryGetValue(name, out var p)) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
                if (p.IsDefault) throw new SqlError(8178, "The parameterized query expects the parameter '" + name + "', which was not supplied.");
                cmd.Parameters.AddWithValue(name, p.Value ?? DBNull.Value);
            }
            return cmd;
        }

        /// <summary>Runs one statement and writes its result and DONE; returns the rows affected or sent.</summary>
        public long RunDml(Wr w, Stmt s, Dictionary<string, Param> prms, byte token, ushort more)
        {
            using var cmd = Command(s, prms);
            using var r = cmd.ExecuteReader();
            if (r.FieldCount == 0)
            {
                int n = r.RecordsAffected;
                bool count = !nocount && n >= 0 && s.CurCmd != 0xC6;
                Tds.Done(w, token, (ushort)(more | (count ? Tds.DoneCount : 0)), s.CurCmd, count ? n : 0);
                return Math.Max(n, 0);
            }
            long rows = WriteResult(w, r);
            Tds.Done(w, token, (ushort)(more | (nocount ? 0 : Tds.DoneCount)), 0xC1, rows);
            return rows;
        }

        // ---------------------------------------------------------------- results
        /// <summary>Reads the whole result, types each column as SQL Server would and writes COLMETADATA and ROWs.</summary>
        static long WriteResult(Wr w, SqliteDataReader r)
        {
            int n = r.FieldCount;
            var cols = new Col[n];
            var declared = new string[n];
            for (int i = 0; i < n; i++) declared[i] = r.GetDataTypeName(i);
            var rows = new List<object[]>();
            while (r.Read())
            {
                var row = new object[n];
                for (int i = 0; i < n; i++) row[i] = r.IsDBNull(i) ? null : r.GetValue(i);
                rows.Add(row);
            }
            for (int i = 0; i < n; i++)
            {
                string name = r.GetName(i);
                var c = FromDeclared(name, declared[i]);
                // A column whose SQLite declared type is a bare storage class, or that comes from
                // an expression, is typed from its values; with no rows it therefore comes out as
                // int, whatever type SQL Server would give the expression.
                if (c == null || !ConvertAll(c, rows, i)) { c = Infer(name, rows, i); ConvertAll(c, rows, i); }
                cols[i] = c;
            }
            Tds.ColMetadata(w, cols);
            foreach (var row in rows)
            {
                w.U8(0xD1);
                for (int i = 0; i < n; i++) Tds.Value(w, cols[i], row[i]);
            }
            return rows.Count;
        }

        /// <summary>The column type from the SQLite declared type (see Translator.SqliteType); null for expressions.</summary>
        public static Col FromDeclared(string name, string decl)
        {
            if (decl == null || decl == "INTEGER" || decl == "REAL" || decl == "TEXT" || decl == "BLOB") return null;
            string d = decl.ToLowerInvariant();
            if (d.StartsWith("uniqueidentifier")) return new Col(name, ST.Guid);
            if (d.StartsWith("decimal_"))
            {
                var parts = d.Split('_');
                return new Col(name, ST.Decimal) { Prec = byte.Parse(parts[1]), Scale = byte.Parse(parts[2]) };
            }
            switch (d)
            {
                case "int": return new Col(name, ST.Int4);
                case "bigint": return new Col(name, ST.Int8);
                case "smallint": return new Col(name, ST.Int2);
                case "tinyint": return new Col(name, ST.Int1);
                case "bit": return new Col(name, ST.Bit);
                case "float": return new Col(name, ST.Float8);
                case "float4_real": return new Col(name, ST.Float4);
            }
            if (d.StartsWith("datetime") || d.StartsWith("smalldatetime") || d.StartsWith("date_")) return new Col(name, ST.DateTime);
            if (d.Contains("char") || d.StartsWith("text") || d.StartsWith("ntext") || d.StartsWith("time_"))
                return new Col(name, ST.NVarChar) { Max = d.EndsWith("_max") };
            if (d.EndsWith("_blob")) return new Col(name, ST.VarBinary) { Max = d.StartsWith("image") };
            return null;
        }

        /// <summary>The column type from the values, for expressions: integers → int (bigint if needed), reals → decimal, text → nvarchar.</summary>
        static Col Infer(string name, List<object[]> rows, int i)
        {
            bool str = false, dbl = false, lng = false, bin = false;
            foreach (var row in rows)
            {
                var v = row[i];
                if (v is string) str = true; else if (v is double) dbl = true; else if (v is long) lng = true; else if (v is byte[]) bin = true;
            }
            if (bin && !str && !dbl && !lng) return new Col(name, ST.VarBinary);
            if (str && !bin && !dbl && !lng)
            {
                // Text that is all GUIDs or all datetimes as this stand-in stores them comes from uniqueidentifier
                // or datetime columns through an expression (max(), isnull(), case ...), as SQL Server would type it.
                var texts = rows.Select(row => row[i] as string).Where(x => x != null).ToList();
                if (texts.All(x => x.Length == 36 && Translator.IsGuidText(x) && x == x.ToLowerInvariant())) return new Col(name, ST.Guid);
                if (texts.All(x => DateRx.IsMatch(x))) return new Col(name, ST.DateTime);
            }
            if (str || bin) return new Col(name, ST.NVarChar);
            // Real values from an expression are sent as decimal(38, s), where s is the most
            // decimal places seen. This happens even where SQL Server gives float, as for sqrt or
            // power on floats.
            if (dbl)
            {
                int scale = 0;
                foreach (var row in rows)
                {
                    if (!(row[i] is double d)) continue;
                    if (double.IsNaN(d) || double.IsInfinity(d) || Math.Abs(d) >= 1e28) return new Col(name, ST.Float8);
                    scale = Math.Max(scale, (decimal.GetBits((decimal)d)[3] >> 16) & 0xFF);
                }
                return new Col(name, ST.Decimal) { Prec = 38, Scale = (byte)scale };
            }
            if (lng && rows.Any(row => row[i] is long l && (l < int.MinValue || l > int.MaxValue))) return new Col(name, ST.Int8);
            return new Col(name, ST.Int4);
        }

        /// <summary>Converts the column's values in place to the .NET type Tds.Value expects; false if one does not fit.</summary>
        static bool ConvertAll(Col c, List<object[]> rows, int i)
        {
            var conv = new object[rows.Count];
            for (int k = 0; k < rows.Count; k++)
            {
                var v = rows[k][i];
                if (v == null) continue;
                if (!TryConvert(c, v, out conv[k])) return false;
            }
            for (int k = 0; k < rows.Count; k++) if (rows[k][i] != null) rows[k][i] = conv[k];
            if (c.Type == ST.NVarChar || c.Type == ST.VarBinary)
                c.Max |= rows.Any(row => row[i] is string s && s.Length > 4000 || row[i] is byte[] b && b.Length > 8000);
            return true;
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly System.Text.RegularExpressions.Regex DateRx = new System.Text.RegularExpressions.Regex(@"^\d{4}-\d{2}-\d{2} \d{2}:\d{2}:\d{2}\.\d{3}$");

        public static bool TryConvert(Col c, object v, out object o)
        {
            o = null;
            switch (c.Type)
            {
                case ST.Int1: case ST.Int2: case ST.Int4: case ST.Int8:
                    {
                        long l;
                        if (v is long x) l = x;
                        else if (v is double d && d == Math.Floor(d) && Math.Abs(d) < 9e18) l = (long)d;
                        else if (!(v is string s && long.TryParse(s, NumberStyles.Integer, Inv, out l))) return false;
                        long max = c.Type == ST.Int1 ? 255 : c.Type == ST.Int2 ? short.MaxValue : c.Type == ST.Int4 ? int.MaxValue : long.MaxValue;
                        long min = c.Type == ST.Int1 ? 0 : c.Type == ST.Int2 ? short.MinValue : c.Type == ST.Int4 ? int.MinValue : long.MinValue;
                        if (l < min || l > max) return false;
                        o = l; return true;
                    }
                case ST.Bit:
                    if (v is long b) { o = b != 0; return true; }
                    if (v is double bd) { o = bd != 0; return true; }
                    return false;
                case ST.Decimal:
                    try
                    {
                        if (v is long dl) o = (decimal)dl;
                        else if (v is double dd) o = (decimal)dd;
                        else if (v is string ds && decimal.TryParse(ds, NumberStyles.Float, Inv, out var dv)) o = dv;
                        else return false;
                        return true;
                    }
                    catch (OverflowException) { return false; }
                case ST.Float4: case ST.Float8:
                    if (v is long fl) { o = (double)fl; return true; }
                    if (v is double fd) { o = fd; return true; }
                    if (v is string fs && double.TryParse(fs, NumberStyles.Float, Inv, out var fv)) { o = fv; return true; }
                    return false;
                case ST.DateTime:
                    if (v is string ts && DateTime.TryParse(ts, Inv, DateTimeStyles.None, out var dt)) { o = dt; return true; }
                    return false;
                case ST.Guid:
                    if (v is string gs && Guid.TryParse(gs, out var g)) { o = g; return true; }
                    if (v is byte[] gb && gb.Length == 16) { o = new Guid(gb); return true; }
                    return false;
                case ST.NVarChar:
                    if (v is string str) o = str;
                    else if (v is long nl) o = nl.ToString(Inv);
                    else if (v is double nd) o = nd.ToString("R", Inv);
                    else return false;
                    return true;
                case ST.VarBinary:
                    if (v is byte[] bytes) { o = bytes; return true; }
                    return false;
            }
            return false;
        }
    }
}
