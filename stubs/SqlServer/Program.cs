// Stand-in for Microsoft SQL Server for this project's tests and local runs (not a real database server).
// It speaks TDS (MS-TDS 7.4) as far as Mono's System.Data.SqlClient uses it and hands the SQL, translated
// to SQLite, to one SQLite file through Microsoft.Data.Sqlite. It holds none of the application's logic.
//
// Usage:
//   dotnet SqlServer.dll --port <n> --db <sqlite file> --schema <T-SQL script>
// Listens on 127.0.0.1:<port> only. When the db file does not exist it is created by running the schema
// script (batches separated by lines holding only GO; CREATE PROCEDURE batches are stored in __procs).
// Prints "listening on 127.0.0.1:<port>" once ready. Connection string for clients:
//   Data Source=127.0.0.1,<port>;Initial Catalog=ExamAnalysis;User ID=sa;Password=x
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            int port = 0; string db = null, schema = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--db": db = args[i + 1]; break;
                    case "--schema": schema = args[i + 1]; break;
                }
            }
            if (port <= 0 || db == null)
            {
                Console.Error.WriteLine("usage: SqlServer --port <n> --db <sqlite file> --schema <T-SQL script>");
                return 2;
            }
            db = Path.GetFullPath(db);
            if (!File.Exists(db))
            {
                if (schema == null || !File.Exists(schema)) { Console.Error.WriteLine("no database and no schema script: " + schema); return 2; }
                try { SqliteDb.Create(db, File.ReadAllText(schema)); }
                catch (Exception e)
                {
                    SqliteConnection.ClearAllPools();
                    File.Delete(db + ".creating");
                    Console.Error.WriteLine("schema script failed: " + e.Message);
                    return 1;
                }
            }
            using (var c = SqliteDb.Open(db)) Interpreter.CheckAll(c);   // logs procedure bodies this stand-in cannot run
            SqliteConnection.ClearAllPools();
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start(100);
            Console.WriteLine("listening on 127.0.0.1:" + port);
            Console.Out.Flush();
            while (true)
            {
                var client = listener.AcceptTcpClient();
                client.NoDelay = true;
                new Thread(() => new Session(client, db).Run()) { IsBackground = true }.Start();
            }
        }
    }

    /// <summary>Opening the SQLite file with the functions and collation the translated SQL uses, and creating it.</summary>
    static class SqliteDb
    {
        public static SqliteConnection Open(string path)
        {
            var cs = new SqliteConnectionStringBuilder { DataSource = path, Pooling = false, DefaultTimeout = 60 }.ToString();
            var c = new SqliteConnection(cs);
            c.Open();
            c.CreateFunction("newid", () => Guid.NewGuid().ToString(), false);
            c.CreateFunction("getdate", () => Tds.DateText(DateTime.Now), false);
            c.CreateFunction<object, object, object>("tsql_add", Add, true);
            c.CreateCollation("tsql_guid", CompareGuids);
            // Math and statistics functions the procedures use, with SQL Server's results (the bundled SQLite may lack them).
            c.CreateFunction<object, object>("sqrt", x => Num(x) is double d ? (d < 0 ? throw new InvalidOperationException("An invalid floating point operation occurred.") : Math.Sqrt(d)) : null, true);
            c.CreateFunction<object, object, object>("power", Power, true);
            c.CreateFunction<object, object>("floor", x => x is long ? x : Num(x) is double d ? Math.Floor(d) : null, true);
            c.CreateFunction<object, object>("ceiling", x => x is long ? x : Num(x) is double d ? Math.Ceiling(d) : null, true);
            c.CreateFunction<object, object>("square", x => Num(x) is double d ? d * d : null, true);
            c.CreateAggregate<object, (long n, double mean, double m2), object>("stdevp", (0, 0, 0), Welford, a => a.n == 0 ? null : Math.Sqrt(a.m2 / a.n), true);
            c.CreateAggregate<object, (long n, double mean, double m2), object>("stdev", (0, 0, 0), Welford, a => a.n < 2 ? null : Math.Sqrt(a.m2 / (a.n - 1)), true);
            c.CreateAggregate<object, (long n, double mean, double m2), object>("varp", (0, 0, 0), Welford, a => a.n == 0 ? null : a.m2 / a.n, true);
            c.CreateAggregate<object, (long n, double mean, double m2), object>("var", (0, 0, 0), Welford, a => a.n < 2 ? null : a.m2 / (a.n - 1), true);
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = "pragma busy_timeout = 30000; pragma foreign_keys = on;";
                cmd.ExecuteNonQuery();
            }
            return c;
        }

        /// <summary>Creates the database from a T-SQL script, in a temporary file renamed when complete.</summary>
        public static void Create(string path, string script)
        {
            string tmp = path + ".creating";
            File.Delete(tmp);
            using (var c = Open(tmp))
            {
                using (var cmd = c.CreateCommand()) { cmd.CommandText = Procedures.TableDdl; cmd.ExecuteNonQuery(); }
                var tx = c.BeginTransaction();
                foreach (string batch in Regex.Split(script, @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                {
                    foreach (var s in Translator.Translate(batch, _ => false))
                    {
                        switch (s.Kind)
                        {
                            case SK.Dml:
                                using (var cmd = c.CreateCommand())
                                {
                                    cmd.Transaction = tx; cmd.CommandText = s.Sql;
                                    try { cmd.ExecuteNonQuery(); }
                                    catch (SqliteException e) { throw new Exception(e.Message + "\n  in: " + s.Source + "\n  as: " + s.Sql); }
                                }
                                break;
                            case SK.CreateProc: Procedures.Store(c, s.Name, s.Source, tx); break;
                            case SK.Nop: case SK.NoCount: break;
                            default: throw new Exception("statement not supported in the schema script: " + s.Source);
                        }
                    }
                }
                tx.Commit();
            }
            SqliteConnection.ClearAllPools();
            File.Move(tmp, path);
            using (var c = Open(path))
            using (var cmd = c.CreateCommand()) { cmd.CommandText = "pragma journal_mode = wal"; cmd.ExecuteNonQuery(); }
        }

        static double? Num(object x) => x is long l ? l : x is double d ? d
            : x is string s && double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double v) ? v : null;

        // power(x, y) has the type of x in SQL Server: an int x gives an int (truncated).
        static object Power(object x, object y)
        {
            if (!(Num(x) is double b) || !(Num(y) is double e)) return null;
            double r = Math.Pow(b, e);
            return x is long && Math.Abs(r) < 9e18 ? (object)(long)Math.Truncate(r) : r;
        }

        // One value into a running count, mean and sum of squared deviations (Welford); NULLs are skipped.
        static (long n, double mean, double m2) Welford((long n, double mean, double m2) a, object x)
        {
            if (!(Num(x) is double v)) return a;
            long n = a.n + 1; double delta = v - a.mean, mean = a.mean + delta / n;
            return (n, mean, a.m2 + delta * (v - mean));
        }

        /// <summary>T-SQL '+': concatenates two strings, otherwise adds numbers (a numeric string is converted, as SQL Server does).</summary>
        static object Add(object a, object b)
        {
            if (a == null || a is DBNull || b == null || b is DBNull) return null;
            if (a is string sa && b is string sb) return sa + sb;
            if (a is string || b is string)
            {
                string s = a as string ?? b as string;
                if (!double.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double num))
                    return Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture) + Convert.ToString(b, System.Globalization.CultureInfo.InvariantCulture);
                if (a is string) a = num; else b = num;
            }
            if (a is long la && b is long lb)
            {
                try { return checked(la + lb); } catch (OverflowException) { return (double)la + lb; }
            }
            if (a is byte[] || b is byte[]) return null;
            return Convert.ToDouble(a) + Convert.ToDouble(b);
        }

        // SQL Server orders uniqueidentifier values by byte groups: the last 6 bytes first, then bytes 8-9,
        // 6-7, 4-5 and 0-3 (each little-endian group read in byte order). These are the text positions.
        static readonly int[] GuidOrder = { 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35, 19, 20, 21, 22, 16, 17, 14, 15, 11, 12, 9, 10, 6, 7, 4, 5, 2, 3, 0, 1 };

        static bool IsGuid36(string s) => s.Length == 36 && s[8] == '-' && s[13] == '-' && s[18] == '-' && s[23] == '-';

        /// <summary>Collation of uniqueidentifier columns: case-insensitive, in SQL Server's order.</summary>
        static int CompareGuids(string x, string y)
        {
            bool gx = IsGuid36(x), gy = IsGuid36(y);
            if (gx && gy)
            {
                foreach (int i in GuidOrder)
                {
                    int d = char.ToLowerInvariant(x[i]) - char.ToLowerInvariant(y[i]);
                    if (d != 0) return d;
                }
                return 0;
            }
            if (gx != gy) return gx ? -1 : 1;
            return string.CompareOrdinal(x, y);
        }
    }
}
