// Stand-in for Microsoft SQL Server for this project's tests and local runs (not a real database server).
// Procedures: CREATE PROCEDURE texts are stored in the table __procs of the SQLite file. An RPC call
// by name binds the arguments to the declared parameters, runs the body statement by statement
// (Interpreter.cs) and answers with the OUTPUT parameters' RETURNVALUEs and the RETURNSTATUS.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Procedures
    {
        public const string TableDdl = "create table if not exists __procs (name text primary key collate nocase, source text not null)";

        public static void Store(SqliteConnection db, string name, string source, SqliteTransaction tx = null)
        {
            using var c = db.CreateCommand();
            c.Transaction = tx;
            c.CommandText = TableDdl + "; insert or replace into __procs (name, source) values ($n, $s)";
            c.Parameters.AddWithValue("$n", name); c.Parameters.AddWithValue("$s", source);
            c.ExecuteNonQuery();
        }

        public static void Drop(SqliteConnection db, string name)
        {
            using var c = db.CreateCommand();
            c.CommandText = TableDdl + "; delete from __procs where name = $n";
            c.Parameters.AddWithValue("$n", name);
            c.ExecuteNonQuery();
        }

        static string Load(SqliteConnection db, string name)
        {
            using var c = db.CreateCommand();
            c.CommandText = TableDdl + "; select source from __procs where name = $n";
            c.Parameters.AddWithValue("$n", name);
            return c.ExecuteScalar() as string;
        }

        /// <summary>A declared parameter: @name type [= default] [output].</summary>
        public sealed class Decl { public string Name, Type; public List<Tok> Default; public bool Output; }

        /// <summary>Splits CREATE PROCEDURE text into its parameter declarations and its body tokens.</summary>
        public static (List<Decl> decls, List<Tok> body) Parse(string source)
        {
            var t = Translator.Lex(source);
            int i = t[1].Is("or") ? 4 : 2;                 // create [or alter] proc name
            if (i + 1 < t.Count && t[i + 1].Is(".")) i += 2;
            i++;
            var head = new List<Tok>(); int depth = 0;
            for (; i < t.Count; i++)
            {
                if (t[i].Is("(")) depth++; else if (t[i].Is(")")) depth--;
                if (depth == 0 && t[i].Is("as")) { i++; break; }
                head.Add(t[i]);
            }
            int with = head.FindIndex(x => x.Is("with"));
            // Options after WITH, such as RECOMPILE or EXECUTE AS, are dropped here and change
            // nothing, whereas SQL Server applies them.
            if (with >= 0) head = head.GetRange(0, with);
            if (head.Count >= 2 && head[0].Is("(") && head[^1].Is(")")) head = head.GetRange(1, head.Count - 2);
            var decls = new List<Decl>();
            foreach (var piece in SplitTop(head))
            {
                if (piece.Count == 0 || piece[0].K != TK.Param) continue;
                var d = new Decl { Name = piece[0].T, Type = "" };
                for (int k = 1; k < piece.Count; k++)
                {
                    var x = piece[k];
                    if (x.Is("output") || x.Is("out")) d.Output = true;
                    else if (x.Is("readonly") || x.Is("as")) { }
                    else if (x.Is("=") && d.Default == null) d.Default = new List<Tok>();
                    else if (d.Default != null) d.Default.Add(x);
                    else d.Type += x.T;
                }
                decls.Add(d);
            }
            return (decls, t.Skip(i).ToList());
        }

        static List<List<Tok>> SplitTop(List<Tok> t)
        {
            var res = new List<List<Tok>> { new List<Tok>() }; int depth = 0;
            foreach (var x in t)
            {
                if (x.Is("(")) depth++; else if (x.Is(")")) depth--;
                if (depth == 0 && x.Is(",")) res.Add(new List<Tok>()); else res[^1].Add(x);
            }
            return res;
        }

        /// <summary>Runs an RPC call of a stored procedure; writes its results, RETURNVALUEs and RETURNSTATUS (not DONEPROC).</summary>
        public static bool Call(Session s, Wr w, string name, List<Param> args)
        {
            var db = s.Db;
            string source = Load(db, name.StartsWith("dbo.", StringComparison.OrdinalIgnoreCase) ? name.Substring(4) : name);
            if (source == null) { Tds.Error(w, 2812, "Could not find stored procedure '" + name + "'."); return false; }
            var (decls, body) = Parse(source);
            var prms = new Dictionary<string, Param>();
            for (int k = 0; k < decls.Count; k++)
            {
                var d = decls[k];
                // An argument whose name matches no declared parameter, or a positional argument
                // past the last declared one, is silently ignored here; SQL Server rejects such a
                // call with an error.
                var a = args.FirstOrDefault(p => Session.ParamKey(p.Name) == d.Name) ?? (k < args.Count && string.IsNullOrEmpty(args[k].Name) ? args[k] : null);
                if (a == null || a.IsDefault)
                {
                    if (d.Default == null) { Tds.Error(w, 201, "Procedure or function '" + name + "' expects parameter '" + d.Name + "', which was not supplied.", 16, name); return false; }
                    a = new Param { Name = d.Name, Value = Literal(d.Default) };
                }
                prms[d.Name] = a;
            }
            if (!Interpreter.Run(s, w, name, decls, body, prms, out int status)) return false;
            // An argument the caller marks as output gets a RETURNVALUE here even when the
            // procedure did not declare that parameter OUTPUT; SQL Server refuses such a call with
            // an error.
            foreach (var a in args.Where(p => p.Output))
            {
                var col = ColFor(a);
                Session.TryConvert(col, prms.TryGetValue(Session.ParamKey(a.Name), out var v) ? v.Value : a.Value, out object val);
                w.U8(0xAC).U16(a.Ordinal).BVarChar(Session.ParamKey(a.Name)).U8(1).I32(0).U16(0);
                Tds.TypeInfo(w, col); Tds.Value(w, col, val);
            }
            w.U8(0x79).I32(status);
            return true;
        }

        static object Literal(List<Tok> t)
        {
            if (t.Count == 1 && t[0].K == TK.Str) return t[0].T.Substring(1, t[0].T.Length - 2).Replace("''", "'");
            if (t.Count >= 1 && t[^1].K == TK.Num && long.TryParse(string.Concat(t.Select(x => x.T)), out long l)) return l;
            if (t.Count >= 1 && t[^1].K == TK.Num && double.TryParse(string.Concat(t.Select(x => x.T)), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out double d)) return d;
            return null;
        }

        static Col ColFor(Param p)
        {
            switch (p.Type)
            {
                case 0x30: return new Col(p.Name, ST.Int1);
                case 0x34: return new Col(p.Name, ST.Int2);
                case 0x38: return new Col(p.Name, ST.Int4);
                case 0x7F: return new Col(p.Name, ST.Int8);
                case 0x26: return new Col(p.Name, p.MaxLen == 8 ? ST.Int8 : p.MaxLen == 2 ? ST.Int2 : p.MaxLen == 1 ? ST.Int1 : ST.Int4);
                case 0x32: case 0x68: return new Col(p.Name, ST.Bit);
                case 0x6A: case 0x6C: return new Col(p.Name, ST.Decimal) { Prec = p.Prec, Scale = p.Scale };
                case 0x3E: case 0x6D: case 0x3B: return new Col(p.Name, ST.Float8);
                case 0x3D: case 0x6F: case 0x3A: return new Col(p.Name, ST.DateTime);
                case 0x24: return new Col(p.Name, ST.Guid);
                case 0xA5: case 0xAD: case 0x22: return new Col(p.Name, ST.VarBinary) { Max = true };
                default: return new Col(p.Name, ST.NVarChar) { Max = true };
            }
        }
    }
}
