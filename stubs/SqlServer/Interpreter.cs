// Stand-in for Microsoft SQL Server for this project's tests and local runs (not a real database server).
// Interpreter: runs a stored procedure's body statement by statement, with exactly the T-SQL subset the
// schema script's procedures use: DECLARE, SET @v, SELECT @v = ..., INSERT/UPDATE/DELETE/SELECT,
// IF/ELSE, BEGIN/END blocks, BEGIN TRAN/COMMIT/ROLLBACK, RETURN, @@ROWCOUNT/@@ERROR/@@TRANCOUNT.
// Variables live in a dictionary, typed by their declaration, and reach SQLite as named parameters;
// expressions and conditions are evaluated by SQLite ("select <expr>", "select case when <cond> ...").
// Errors: the first failing statement stops the procedure (as SET XACT_ABORT ON would); a transaction
// the procedure itself began is rolled back, a transaction the client had open is left to the client.
// So @@ERROR is always 0 when read. The procedures' logic stays in their T-SQL; none of it is here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>A parsed statement: B block, I if, D declare, S set, A select-assignment, Q SQL statement,
    /// T begin tran, C commit, R rollback, X return, N no-op / session option.</summary>
    sealed class Node
    {
        public char K; public List<Tok> T = new List<Tok>();
        public List<Node> Body; public Node Then, Else;
        public List<(string name, string type, List<Tok> init)> Decls;   // D
        public List<string> Vars; public string Op;                         // S, A: targets and assignment operator
        public bool Flag;                                                   // N: set nocount on
    }

    sealed class Interpreter
    {
        // ---------------------------------------------------------------- parsing
        static readonly HashSet<string> StmtStart = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "begin", "set", "select", "insert", "update", "delete", "with", "return", "declare", "commit", "rollback",
            "if", "else", "print", "exec", "execute", "while", "raiserror", "throw", "end" };

        static Exception Syntax(string msg) => new SqlError(102, "Incorrect syntax: " + msg);

        public static List<Node> ParseBody(List<Tok> t)
        {
            int i = 0; var res = new List<Node>();
            while (i < t.Count) { var n = ParseStmt(t, ref i); if (n != null) res.Add(n); }
            return res;
        }

        static Node ParseStmt(List<Tok> t, ref int i)
        {
            if (t[i].Is(";")) { i++; return null; }
            if (t[i].Is("begin") && i + 1 < t.Count && (t[i + 1].Is("tran") || t[i + 1].Is("transaction")))
                return Simple(t, ref i, 'T');
            if (t[i].Is("begin"))
            {
                if (i + 1 < t.Count && (t[i + 1].Is("try") || t[i + 1].Is("catch"))) throw Syntax("BEGIN TRY/CATCH is not in this stand-in's T-SQL subset");
                var b = new Node { K = 'B', Body = new List<Node>() }; i++;
                while (true)
                {
                    if (i >= t.Count) throw Syntax("BEGIN without END");
                    if (t[i].Is("end")) { i++; break; }
                    var n = ParseStmt(t, ref i); if (n != null) b.Body.Add(n);
                }
                return b;
            }
            if (t[i].Is("if"))
            {
                var n = new Node { K = 'I' }; i++;
                int depth = 0, cases = 0;
                for (; i < t.Count; i++)
                {
                    var x = t[i];
                    if (x.Is("(")) depth++; else if (x.Is(")")) depth--;
                    else if (depth == 0 && x.Is("case")) cases++;
                    else if (depth == 0 && cases > 0 && x.Is("end")) cases--;
                    else if (depth == 0 && cases == 0 && x.K == TK.Word && StmtStart.Contains(x.T)) break;
                    n.T.Add(x);
                }
                if (n.T.Count == 0 || i >= t.Count) throw Syntax("IF without a condition or a statement");
                n.Then = ParseStmt(t, ref i) ?? throw Syntax("IF followed by an empty statement");
                int j = i; while (j < t.Count && t[j].Is(";")) j++;
                if (j < t.Count && t[j].Is("else"))
                {
                    i = j + 1;
                    if (i >= t.Count) throw Syntax("ELSE without a statement");
                    n.Else = ParseStmt(t, ref i) ?? throw Syntax("ELSE followed by an empty statement");
                }
                return n;
            }
            if (t[i].Is("end") || t[i].Is("else")) throw Syntax("unexpected " + t[i].T.ToUpperInvariant());
            return Simple(t, ref i, '?');
        }

        // A plain statement: up to ';'. Where the ';' was left out, it ends where T-SQL's next statement
        // unambiguously starts: END/ELSE, a control keyword, or any statement keyword after DECLARE/SET/RETURN/...
        static Node Simple(List<Tok> t, ref int i, char kind)
        {
            var n = new Node { K = kind }; int depth = 0, cases = 0;
            string w0 = t[i].T.ToLowerInvariant();
            bool dml = w0 == "select" || w0 == "insert" || w0 == "update" || w0 == "delete" || w0 == "with";
            for (int start = i; i < t.Count; i++)
            {
                var x = t[i];
                if (x.Is("(")) depth++; else if (x.Is(")")) depth--;
                else if (depth == 0 && x.Is(";")) { i++; break; }
                else if (depth == 0 && x.Is("case")) cases++;
                else if (depth == 0 && x.Is("end")) { if (cases == 0) break; cases--; }
                else if (depth == 0 && cases == 0 && i > start && x.K == TK.Word && StmtStart.Contains(x.T)
                         && (!dml || !(x.Is("select") || x.Is("insert") || x.Is("update") || x.Is("delete") || x.Is("with") || x.Is("set") && w0 == "update")))
                    break;
                n.T.Add(x);
            }
            if (kind == 'T') return n;
            var s = n.T;
            switch (s[0].K == TK.Word ? w0 : "")
            {
                case "declare":
                    n.K = 'D'; n.Decls = new List<(string, string, List<Tok>)>();
                    foreach (var d in SplitTop(s.Skip(1).ToList(), ","))
                    {
                        if (d.Count < 2 || d[0].K != TK.Param) throw Syntax("DECLARE " + Translator.Join(d));
                        int k = 1; if (d[k].Is("as")) k++;
                        if (k < d.Count && d[k].Is("table")) throw Syntax("table variables are not in this stand-in's T-SQL subset");
                        string type = ""; for (; k < d.Count && !d[k].Is("="); k++) type += d[k].T;
                        n.Decls.Add((d[0].T, type.ToLowerInvariant(), k < d.Count ? d.Skip(k + 1).ToList() : null));
                    }
                    return n;
                case "set":
                    if (s.Count > 1 && s[1].K == TK.Param)
                    {
                        if (s.Count < 4 || s[2].K != TK.Op || !s[2].T.EndsWith("=")) throw Syntax(Translator.Join(s));
                        n.K = 'S'; n.Vars = new List<string> { s[1].T }; n.Op = s[2].T; n.T = s.Skip(3).ToList(); return n;
                    }
                    n.K = 'N'; n.Flag = s.Count > 2 && s[1].Is("nocount") && s[2].Is("on"); n.Op = s.Count > 1 ? s[1].T : "";
                    return n;
                case "select": return SelectAssign(n);
                case "insert": case "update": case "delete": case "with": n.K = 'Q'; return n;
                case "commit": n.K = 'C'; return n;
                case "rollback": n.K = 'R'; return n;
                case "return": n.K = 'X'; n.T = s.Skip(1).ToList(); return n;
                case "print": n.K = 'N'; return n;
            }
            throw Syntax("T-SQL statement '" + s[0].T + "' is not in this SQL Server stand-in's T-SQL subset");
        }

        // select [top n] @a = expr, @b = expr from ...  →  select [top n] expr, expr from ...
        static Node SelectAssign(Node n)
        {
            var s = n.T; int k = 1;
            if (k < s.Count && (s[k].Is("distinct") || s[k].Is("all"))) k++;
            if (k < s.Count && s[k].Is("top")) { k++; if (k < s.Count && s[k].Is("(")) { while (k < s.Count && !s[k].Is(")")) k++; } k++; }
            if (!(k + 1 < s.Count && s[k].K == TK.Param && s[k + 1].K == TK.Op && s[k + 1].T.EndsWith("=") && s[k + 1].T != "<=" && s[k + 1].T != ">=" && s[k + 1].T != "!="))
            { n.K = 'Q'; return n; }
            n.K = 'A'; n.Vars = new List<string>(); var outp = s.Take(k).ToList();
            while (true)
            {
                var v = s[k]; var op = s[k + 1]; k += 2;
                if (v.K != TK.Param) throw Syntax("a SELECT that assigns variables must assign in every column");
                var expr = new List<Tok>(); int depth = 0, cases = 0;
                for (; k < s.Count; k++)
                {
                    var x = s[k];
                    if (x.Is("(")) depth++; else if (x.Is(")")) depth--;
                    else if (depth == 0 && x.Is("case")) cases++;
                    else if (depth == 0 && x.Is("end") && cases > 0) cases--;
                    else if (depth == 0 && cases == 0 && (x.Is(",") || x.Is("from") || x.Is("where") || x.Is("order") || x.Is("group"))) break;
                    expr.Add(x);
                }
                n.Vars.Add(v.T);
                if (n.Vars.Count > 1) outp.Add(new Tok(TK.Op, ",", false));
                outp.AddRange(Compound(v.T, op.T, expr));
                if (k < s.Count && s[k].Is(",")) { k++; continue; }
                break;
            }
            outp.AddRange(s.Skip(k));
            n.T = outp;
            return n;
        }

        // @v op= expr  →  @v op (expr)
        static List<Tok> Compound(string v, string op, List<Tok> expr)
        {
            if (op == "=") return expr;
            var r = new List<Tok> { new Tok(TK.Param, v, true), new Tok(TK.Op, op.Substring(0, 1), true), new Tok(TK.Op, "(", true) };
            r.AddRange(expr); r.Add(new Tok(TK.Op, ")", false));
            return r;
        }

        static List<List<Tok>> SplitTop(List<Tok> t, string sep)
        {
            var res = new List<List<Tok>> { new List<Tok>() }; int depth = 0;
            foreach (var x in t)
            {
                if (x.Is("(")) depth++; else if (x.Is(")")) depth--;
                if (depth == 0 && x.Is(sep)) res.Add(new List<Tok>()); else res[^1].Add(x);
            }
            return res;
        }

        static IEnumerable<Node> Walk(IEnumerable<Node> nodes)
        {
            foreach (var n in nodes)
            {
                if (n == null) continue;
                yield return n;
                foreach (var m in Walk(new[] { n.Then, n.Else }.Concat(n.Body ?? new List<Node>()))) yield return m;
            }
        }

        // ---------------------------------------------------------------- running
        readonly Session s; readonly Wr w;
        readonly Dictionary<string, Param> vars; readonly Dictionary<string, string> types = new Dictionary<string, string>();
        long rowcount; int nested; bool ownTran, returned; int status;

        Interpreter(Session s, Wr w, Dictionary<string, Param> vars) { this.s = s; this.w = w; this.vars = vars; }

        /// <summary>Runs a body; writes its results and DONEINPROCs, or ERROR and DONEINPROC on failure. False on failure.</summary>
        public static bool Run(Session s, Wr w, string proc, List<Procedures.Decl> decls, List<Tok> body, Dictionary<string, Param> prms, out int status)
        {
            status = 0;
            var it = new Interpreter(s, w, prms);
            bool startedInTran = s.InTran, nocount = s.NoCount;
            try
            {
                foreach (var d in decls) it.types[d.Name] = d.Type.ToLowerInvariant();
                var nodes = ParseBody(body);
                foreach (var n in Walk(nodes).Where(n => n.K == 'D'))   // T-SQL variables exist from the start of the body
                    foreach (var d in n.Decls)
                    {
                        if (it.types.ContainsKey(d.name)) throw new SqlError(134, "The variable name '" + d.name + "' has already been declared. Variable names must be unique within a query batch or stored procedure.");
                        it.types[d.name] = d.type; prms[d.name] = new Param { Name = d.name };
                    }
                foreach (var d in decls) if (prms[d.Name].Value != null) prms[d.Name].Value = Coerce(it.types[d.Name], prms[d.Name].Value);
                it.Exec(nodes);
                int before = startedInTran ? 1 : 0, after = s.InTran ? 1 + it.nested : 0;
                if (before != after)
                    throw new SqlError(266, "Transaction count after EXECUTE indicates a mismatching number of BEGIN and COMMIT statements. Previous count = " + before + ", current count = " + after + ".");
                status = it.status;
                return true;
            }
            catch (Exception e) when (!(e is System.IO.IOException))
            {
                if (it.ownTran && s.InTran) s.Rollback(w);
                var (num, text) = e is SqliteException se ? Session.MapError(se) : ((e as SqlError)?.Number ?? 50000, e.Message);
                Tds.Error(w, num, text, 16, proc);
                Tds.Done(w, 0xFF, Tds.DoneError | Tds.DoneMore, 0, 0);
                return false;
            }
            finally { s.NoCount = nocount; }
        }

        void Exec(List<Node> nodes) { foreach (var n in nodes) { if (returned) return; Exec(n); } }

        void Exec(Node n)
        {
            switch (n.K)
            {
                case 'B': Exec(n.Body); break;
                case 'I': if (Truth(n.T)) Exec(n.Then); else if (n.Else != null) Exec(n.Else); break;
                case 'D': foreach (var d in n.Decls) if (d.init != null) Assign(d.name, Scalar(d.init)); break;
                case 'S': Assign(n.Vars[0], Scalar(Compound(n.Vars[0], n.Op, n.T))); rowcount = 1; break;
                case 'A':
                    {
                        var rows = Query(n.T);
                        if (rows.Count > 0) for (int k = 0; k < n.Vars.Count; k++) Assign(n.Vars[k], rows[^1][k]);
                        rowcount = rows.Count; break;
                    }
                case 'Q': rowcount = s.RunDml(w, Translate(n.T), vars, 0xFF, Tds.DoneMore); break;
                case 'T':
                    if (s.InTran) nested++; else { s.Begin(w); ownTran = true; }
                    rowcount = 0; break;
                case 'C':
                    if (nested > 0) nested--;
                    else if (s.InTran) { s.Commit(w); ownTran = false; }
                    else throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    rowcount = 0; break;
                case 'R':
                    if (!s.InTran) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
                    // Any savepoint or transaction name after ROLLBACK is ignored, and the whole
                    // transaction is rolled back with the nesting count reset. In SQL Server,
                    // ROLLBACK with a savepoint name undoes only the work since that savepoint and
                    // leaves @@TRANCOUNT unchanged.
                    s.Rollback(w); nested = 0; ownTran = false; rowcount = 0; break;
                case 'X':
                    if (n.T.Count > 0) status = (int)(long)Coerce("int", Scalar(n.T) ?? 0L);
                    returned = true; break;
                // Only SET NOCOUNT has an effect. Any other SET option, such as XACT_ABORT or
                // ANSI_NULLS, is accepted and ignored here, unlike SQL Server, which applies it.
                // PRINT also lands here and sends the client nothing, whereas SQL Server returns
                // its text as an informational message.
                case 'N':
                    if (n.Op.Equals("nocount", StringComparison.OrdinalIgnoreCase)) s.NoCount = n.Flag;
                    rowcount = 0; break;
            }
        }

        bool Truth(List<Tok> cond)
        {
            var t = Toks("case when").Concat(cond).Concat(Toks("then 1 else 0 end")).ToList();
            return Equals(Scalar(t), 1L);
        }

        // A scalar expression. "(select ...)" alone is run as a query, so that more than one row is an error, as in SQL Server.
        object Scalar(List<Tok> expr)
        {
            List<object[]> rows;
            if (expr.Count > 2 && expr[0].Is("(") && expr[1].Is("select") && Closes(expr) == expr.Count - 1)
            {
                rows = Query(expr.Skip(1).Take(expr.Count - 2).ToList());
                if (rows.Count > 1) throw new SqlError(512, "Subquery returned more than 1 value. This is not permitted when the subquery follows =, !=, <, <= , >, >= or when the subquery is used as an expression.");
            }
            else rows = Query(Toks("select").Concat(expr).ToList());
            return rows.Count == 0 ? null : rows[0][0];
        }

        // The index of the ')' that closes the '(' at t[0].
        static int Closes(List<Tok> t)
        {
            int depth = 0;
            for (int k = 0; k < t.Count; k++) { if (t[k].Is("(")) depth++; else if (t[k].Is(")") && --depth == 0) return k; }
            return -1;
        }

        List<object[]> Query(List<Tok> t)
        {
            using var cmd = s.Command(Translate(t), vars);
            using var r = cmd.ExecuteReader();
            var rows = new List<object[]>();
            while (r.Read())
            {
                var row = new object[r.FieldCount];
                for (int k = 0; k < row.Length; k++) row[k] = r.IsDBNull(k) ? null : r.GetValue(k);
                rows.Add(row);
            }
            return rows;
        }

        static List<Tok> Toks(string text) => Translator.Lex(text).Select(x => { x.Sp = true; return x; }).ToList();

        Stmt Translate(List<Tok> t) => TranslateWith(t, this);

        // The statement as SQLite runs it: @@ROWCOUNT, @@ERROR and @@TRANCOUNT as literals, the variables as parameters.
        static Stmt TranslateWith(List<Tok> t, Interpreter it)
        {
            var toks = t.Select(x => x.K != TK.Param || !x.T.StartsWith("@@") ? x
                : new Tok(TK.Num, x.T == "@@rowcount" ? (it?.rowcount ?? 0).ToString(CultureInfo.InvariantCulture)
                    : x.T == "@@error" ? "0" : x.T == "@@trancount" ? (it == null || !it.s.InTran ? 0 : 1 + it.nested).ToString(CultureInfo.InvariantCulture)
                    : throw new SqlError(50000, "System variable " + x.T + " is not supported by this stand-in."), x.Sp)).ToList();
            var list = Translator.Translate(Translator.Join(toks), name => it != null && it.types.TryGetValue(name, out var ty) ? IsChar(ty) : false);
            if (list.Count != 1 || list[0].Kind != SK.Dml) throw Syntax(Translator.Join(t));
            return list[0];
        }

        static bool IsChar(string type) => type.Contains("char") || type.StartsWith("text") || type.StartsWith("ntext");

        void Assign(string name, object v)
        {
            if (!types.TryGetValue(name, out var type) || !vars.TryGetValue(name, out var p))
                throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
            p.Value = Coerce(type, v); p.IsDefault = false;
        }

        /// <summary>A value converted to a variable's declared type, as SQL Server converts on assignment.</summary>
        static object Coerce(string type, object v)
        {
            if (v == null || v is DBNull) return null;
            var inv = CultureInfo.InvariantCulture;
            int paren = type.IndexOf('(');
            string bas = paren < 0 ? type : type.Substring(0, paren);
            string[] args = paren < 0 ? new string[0] : type.Substring(paren + 1).TrimEnd(')').Split(',');
            double Num()
            {
                if (v is long l) return l; if (v is double d) return d;
                if (v is string str && double.TryParse(str.Trim(), NumberStyles.Float, inv, out var x)) return x;
                throw new SqlError(245, "Conversion failed when converting the value '" + v + "' to data type " + type + ".");
            }
            switch (bas)
            {
                // All four integer types become a long with no range check. Assigning 300 to a
                // tinyint or 3000000000 to an int succeeds here, whereas SQL Server fails with an
                // arithmetic overflow error.
                case "int": case "bigint": case "smallint": case "tinyint":
                    if (v is long) return v;
                    if (v is string si && long.TryParse(si.Trim(), NumberStyles.Integer, inv, out var li)) return li;
                    if (v is string) throw new SqlError(245, "Conversion failed when converting the varchar value '" + v + "' to data type int.");
                    return (long)Math.Truncate(Num());
                // A string reaches bit only through Num, so 'true' or 'false' fails with error 245
                // here. SQL Server converts the strings 'TRUE' and 'FALSE' to 1 and 0.
                case "bit": return Num() != 0 ? 1L : 0L;
                case "decimal": case "numeric": case "money": case "smallmoney":
                    {
                        int scale = bas.EndsWith("money") ? 4 : args.Length > 1 ? int.Parse(args[1].Trim(), inv) : 0;
                        return Math.Round(Num(), scale, MidpointRounding.AwayFromZero);
                    }
                case "float": case "real": return Num();
                case "uniqueidentifier":
                    if (v is string g && Guid.TryParse(g, out var guid)) return guid.ToString();
                    throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
                case "datetime": case "smalldatetime": case "date": case "datetime2":
                    if (v is string ds && DateTime.TryParse(ds, inv, DateTimeStyles.None, out var dt)) return Tds.DateText(bas == "date" ? dt.Date : dt);
                    throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
            }
            if (IsChar(bas))
            {
                string str = v is double dd ? dd.ToString("0.############", inv) : Convert.ToString(v, inv);
                // Values are cut to the declared length as SQL Server does on assignment. A
                // char(n) or nchar(n) value shorter than n is not padded with trailing spaces
                // here, unlike SQL Server: 'ab' assigned to a char(5) stays 'ab' rather than 'ab
                // '.
                if (args.Length == 1 && int.TryParse(args[0], out int len) && str.Length > len) str = str.Substring(0, len);
                return str;
            }
            return v;
        }

        // ---------------------------------------------------------------- startup check
        /// <summary>
        /// Parses every stored procedure body and has SQLite prepare each statement as it would run
        /// (variables unbound), logging problems on stderr. Run once at startup; it changes nothing.
        /// </summary>
        public static void CheckAll(SqliteConnection db)
        {
            var procs = new List<(string, string)>();
            using (var c = db.CreateCommand())
            {
                c.CommandText = Procedures.TableDdl + "; select name, source from __procs order by name";
                using var r = c.ExecuteReader();
                while (r.Read()) procs.Add((r.GetString(0), r.GetString(1)));
            }
            foreach (var (name, source) in procs)
            {
                var problems = new List<string>(); int count = 0;
                try
                {
                    var (decls, body) = Procedures.Parse(source);
                    var nodes = ParseBody(body);
                    var declared = new HashSet<string>(decls.Select(d => d.Name));
                    foreach (var n in Walk(nodes).Where(n => n.K == 'D')) foreach (var d in n.Decls)
                            if (!declared.Add(d.name)) problems.Add("variable " + d.name + " declared twice");
                    foreach (var n in Walk(nodes))
                    {
                        var sqls = new List<List<Tok>>();
                        switch (n.K)
                        {
                            case 'I': sqls.Add(Toks("select case when").Concat(n.T).Concat(Toks("then 1 else 0 end")).ToList()); break;
                            case 'D': sqls.AddRange(n.Decls.Where(d => d.init != null).Select(d => Toks("select").Concat(d.init).ToList())); break;
                            case 'S': case 'X': if (n.T.Count > 0) sqls.Add(Toks("select").Concat(n.T).ToList()); break;
                            case 'A': case 'Q': sqls.Add(n.T); break;
                        }
                        foreach (var t in sqls)
                        {
                            count++;
                            foreach (var v in t.Where(x => x.K == TK.Param && !x.T.StartsWith("@@") && !declared.Contains(x.T)).Select(x => x.T).Distinct())
                                problems.Add("undeclared variable " + v + " in: " + Translator.Join(t));
                            try
                            {
                                var st = TranslateWith(t, null);
                                using var cmd = db.CreateCommand(); cmd.CommandText = st.Sql; cmd.Prepare();
                            }
                            catch (Exception e) { problems.Add(e.Message + "\n      in: " + Translator.Join(t)); }
                        }
                    }
                }
                catch (Exception e) { problems.Add(e.Message); }
                Console.Error.WriteLine("procedure " + name + ": " + count + " statements prepared, " + (problems.Count == 0 ? "ok" : problems.Count + " problem(s)"));
                foreach (var p in problems) Console.Error.WriteLine("    " + p);
            }
        }
    }
}
