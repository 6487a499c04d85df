// Stand-in for Microsoft SQL Server for this project's tests and local runs (not a real database server).
// Translator: turns T-SQL text into statements that SQLite runs, doing only the translations the
// project's SQL needs (top n, isnull, + on strings, GUID literals, cast as decimal, T-SQL column types in DDL).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    /// <summary>
    /// Lexes a T-SQL batch into tokens that remember whether whitespace came before them, and
    /// splits the tokens on top-level semicolons. Each statement is then classified, and DML and
    /// DDL are rebuilt for SQLite by a recursive pass. That pass groups tokens into atoms
    /// (parenthesised groups and CASE blocks), moves TOP to LIMIT and rewrites additive chains.
    /// Column definitions go through a type mapper. A CREATE or ALTER PROCEDURE at the start of the
    /// batch is kept whole as source text.
    /// </summary>
    enum TK { Word, Quoted, Str, Num, Param, Op }

    sealed class Tok
    {
        public TK K; public string T; public bool Sp;
        public Tok(TK k, string t, bool sp) { K = k; T = t; Sp = sp; }
        public bool Is(string w) => (K == TK.Word || K == TK.Op) && string.Equals(T, w, StringComparison.OrdinalIgnoreCase);
        public string Name => K == TK.Quoted ? T.Substring(1, T.Length - 2).Replace("]]", "]").Replace("\"\"", "\"") : T;
        public override string ToString() => T;
    }

    enum SK { Dml, Nop, NoCount, Begin, Commit, Rollback, CreateProc, DropProc, Unsupported }

    /// <summary>One statement: what kind it is and, for SQLite, its translated text and the parameters it uses.</summary>
    sealed class Stmt
    {
        public SK Kind; public string Sql; public string Source; public List<string> Params = new List<string>();
        public ushort CurCmd = 0xC1; public bool Flag; public string Name;
    }

    static class Translator
    {
        static readonly Regex CastDecimalRx = new Regex(@"^\((.*)\s+as\s+(?:decimal|numeric)\s*(?:\(\s*\d+\s*(?:,\s*(\d+)\s*)?\))?\)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex GuidRx = new Regex("^%?[0-9a-fA-F]{8}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{4}-[0-9a-fA-F]{12}%?$");
        public static bool IsGuidText(string s) => s != null && s.Length <= 38 && GuidRx.IsMatch(s);

        // ---------------------------------------------------------------- lexer
        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>(); int i = 0, n = s.Length; bool sp = false;
            while (i < n)
            {
                char c = s[i];
                if (char.IsWhiteSpace(c)) { sp = true; i++; continue; }
                if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; sp = true; continue; }
                if (c == '/' && i + 1 < n && s[i + 1] == '*')
                {
                    int depth = 0;
                    while (i < n)
                    {
                        if (s[i] == '/' && i + 1 < n && s[i + 1] == '*') { depth++; i += 2; }
                        else if (s[i] == '*' && i + 1 < n && s[i + 1] == '/') { i += 2; if (--depth == 0) break; }
                        else i++;
                    }
                    sp = true; continue;
                }
                int st = i;
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; st = i; c = '\''; }
                if (c == '\'')
                {
                    i++;
                    while (i < n) { if (s[i] == '\'') { if (i + 1 < n && s[i + 1] == '\'') i += 2; else break; } else i++; }
                    i++;
                    // An unterminated string literal or quoted name runs to the end of the text
                    // and is kept as a token with no error, whereas SQL Server rejects the batch.
                    string lit = s.Substring(st, Math.Min(i, n) - st);
                    string inner = lit.Length >= 2 ? lit.Substring(1, lit.Length - 2) : "";
                    if (IsGuidText(inner)) lit = lit.ToLowerInvariant();   // GUID literals compare like SQL Server: case-insensitively
                    r.Add(new Tok(TK.Str, lit, sp));
                }
                else if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"'; i++;
                    while (i < n) { if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) i += 2; else break; } else i++; }
                    i++;
                    r.Add(new Tok(TK.Quoted, s.Substring(st, Math.Min(i, n) - st), sp));
                }
                else if (c == '@')
                {
                    i++; while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '@' || s[i] == '#' || s[i] == '$')) i++;
                    r.Add(new Tok(TK.Param, s.Substring(st, i - st).ToLowerInvariant(), sp));
                }
                else if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    // A 0x literal is passed through unchanged, so SQLite reads it as a
                    // hexadecimal integer, whereas SQL Server reads it as a binary value.
                    if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X')) { i += 2; while (i < n && Uri.IsHexDigit(s[i])) i++; }
                    else
                    {
                        while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                        if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < n && char.IsDigit(s[i + 2]))))
                        { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    }
                    r.Add(new Tok(TK.Num, s.Substring(st, i - st), sp));
                }
                else if (char.IsLetter(c) || c == '_' || c == '#')
                {
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '$')) i++;
                    r.Add(new Tok(TK.Word, s.Substring(st, i - st), sp));
                }
                else
                {
                    string two = i + 1 < n ? s.Substring(i, 2) : "";
                    if (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "||" || two == "+=" || two == "-=" || two == "*=" || two == "/=")
                    { r.Add(new Tok(TK.Op, two, sp)); i += 2; }
                    else { r.Add(new Tok(TK.Op, c.ToString(), sp)); i++; }
                }
                sp = false;
            }
            return r;
        }

        public static string Join(IEnumerable<Tok> toks)
        {
            var sb = new StringBuilder();
            foreach (var t in toks) { if (t.Sp && sb.Length > 0) sb.Append(' '); sb.Append(t.T); }
            return sb.ToString();
        }

        static List<List<Tok>> SplitTop(List<Tok> t, string sep)
        {
            var res = new List<List<Tok>>(); var cur = new List<Tok>(); int depth = 0;
            foreach (var x in t)
            {
                if (x.Is("(")) depth++; else if (x.Is(")")) depth--;
                if (depth == 0 && x.Is(sep)) { res.Add(cur); cur = new List<Tok>(); continue; }
                cur.Add(x);
            }
            res.Add(cur);
            return res;
        }

        // ---------------------------------------------------------------- statements
        /// <summary>Splits a T-SQL batch into statements and translates each one.</summary>
        public static List<Stmt> Translate(string tsql, Func<string, bool> isStringParam)
        {
            var toks = Lex(tsql);
            var res = new List<Stmt>();
            // CREATE PROCEDURE takes the rest of the batch, as in SQL Server.
            int w = toks.Count > 2 && toks[0].Is("create") && toks[1].Is("or") ? 3 : 1;
            if (toks.Count > w && (toks[0].Is("create") || toks[0].Is("alter")) && (toks[w].Is("proc") || toks[w].Is("procedure")))
            {
                res.Add(new Stmt { Kind = SK.CreateProc, Source = tsql, Name = ProcName(toks, w + 1) });
                return res;
            }
            foreach (var st in SplitTop(toks, ";"))
                if (st.Count > 0) res.Add(Classify(st, isStringParam));
            return res;
        }

        public static string ProcName(List<Tok> t, int i)
        {
            if (i + 1 < t.Count && t[i + 1].Is(".")) i += 2;   // schema prefix
            return i < t.Count ? t[i].Name : "";
        }

        static Stmt Classify(List<Tok> t, Func<string, bool> isStr)
        {
            string w0 = t[0].K == TK.Word ? t[0].T.ToLowerInvariant() : "";
            string w1 = t.Count > 1 && t[1].K == TK.Word ? t[1].T.ToLowerInvariant() : "";
            var s = new Stmt { Source = Join(t) };
            switch (w0)
            {
                case "select": case "with": case "insert": case "update": case "delete":
                    s.Kind = SK.Dml; s.CurCmd = w0 == "insert" ? (ushort)0xC3 : w0 == "delete" ? (ushort)0xC4 : w0 == "update" ? (ushort)0xC5 : (ushort)0xC1;
                    s.Sql = Expr(t, s.Params, isStr); return s;
                case "create":
                    s.Kind = SK.Dml; s.CurCmd = 0xC6;
                    if (w1 == "table") s.Sql = CreateTable(t, s.Params, isStr);
                    else s.Sql = Expr(t.Where(x => !x.Is("clustered") && !x.Is("nonclustered")).ToList(), s.Params, isStr);
                    return s;
                case "drop":
                    if (w1 == "proc" || w1 == "procedure") { s.Kind = SK.DropProc; s.Name = ProcName(t, 2); return s; }
                    s.Kind = SK.Dml; s.CurCmd = 0xC6; s.Sql = Expr(t, s.Params, isStr); return s;
                // SET NOCOUNT is recorded, and any other SET option is accepted and ignored here,
                // while SQL Server applies it to the session.
                case "set":
                    if (t.Count > 1 && t[1].K == TK.Param) break;
                    if (w1 == "nocount") { s.Kind = SK.NoCount; s.Flag = t.Count > 2 && t[2].Is("on"); return s; }
                    s.Kind = SK.Nop; return s;   // session options (ansi_nulls, transaction isolation level, ...)
                case "use": case "print":
                    s.Kind = SK.Nop; return s;
                case "begin":
                    if (w1 == "tran" || w1 == "transaction") { s.Kind = SK.Begin; return s; }
                    break;
                case "commit": s.Kind = SK.Commit; return s;
                case "rollback": s.Kind = SK.Rollback; return s;
                case "alter": case "pragma":
                    s.Kind = SK.Dml; s.CurCmd = 0xC6; s.Sql = Expr(t, s.Params, isStr); return s;
            }
            // Variables and control flow run only inside procedures (Interpreter.cs), not in batches.
            s.Kind = SK.Unsupported;
            s.Sql = "T-SQL statement '" + (t[0].T) + "' is not supported by this SQL Server stand-in yet.";
            return s;
        }

        // ---------------------------------------------------------------- expressions
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase) {
            "select","from","where","and","or","not","like","in","is","between","as","on","join","inner","left","right","outer",
            "full","cross","group","by","order","having","union","all","distinct","top","into","values","insert","update","delete",
            "set","case","when","then","else","end","exists","asc","desc","with","over","partition","escape","collate","limit",
            "offset","primary","key","default","references","check","constraint","create","table","index","unique","foreign",
            "if","while","begin","return","declare","exec","execute","output","rows","range","except","intersect","using",
            "natural","apply","percent","ties","glob","match","regexp","drop","alter","add","column" };

        sealed class Atom
        {
            public Tok Tok; public string Text; public bool Sp; public bool Group; public bool Case;
            public bool IsKw(string w) => Tok != null && Tok.K == TK.Word && Tok.Is(w);
            public bool IsOp(string o) => Tok != null && Tok.K == TK.Op && Tok.T == o;
        }

        /// <summary>Translates DML/expression tokens: top → limit, isnull → ifnull, + on strings, dbo. prefixes, parameters.</summary>
        public static string Expr(List<Tok> t, List<string> prms, Func<string, bool> isStr)
        {
            int i = 0;
            return Level(t, ref i, null, prms, isStr ?? (_ => false));
        }

        static string Level(List<Tok> t, ref int i, string closer, List<string> prms, Func<string, bool> isStr)
        {
            // 1. Atoms: single tokens, parenthesised groups and CASE ... END blocks (translated recursively).
            var a = new List<Atom>();
            while (i < t.Count)
            {
                var x = t[i];
                if (closer != null && x.Is(closer)) break;
                if (x.Is("("))
                {
                    i++; string inner = Level(t, ref i, ")", prms, isStr); i++;
                    a.Add(new Atom { Text = "(" + inner + ")", Sp = x.Sp, Group = true });
                }
                else if (x.K == TK.Word && x.Is("case"))
                {
                    i++; string inner = Level(t, ref i, "end", prms, isStr); i++;
                    a.Add(new Atom { Text = "case " + inner + " end", Sp = x.Sp, Case = true });
                }
                else
                {
                    if (x.K == TK.Param && !prms.Contains(x.T)) prms.Add(x.T);
                    if ((x.Is("dbo") || (x.K == TK.Quoted && x.Name.Equals("dbo", StringComparison.OrdinalIgnoreCase))) && i + 1 < t.Count && t[i + 1].Is("."))
                    { i += 2; if (i < t.Count) t[i].Sp = x.Sp; continue; }
                    a.Add(new Atom { Tok = x, Text = x.T, Sp = x.Sp });
                    i++;
                }
            }
            // 2. TOP n → LIMIT n at the end of that select (before a UNION at this level, or at the end).
            var outp = new StringBuilder(); string pendingLimit = null;
            for (int k = 0; k < a.Count;)
            {
                if (a[k].IsKw("select"))
                {
                    int j = k + 1;
                    if (j < a.Count && (a[j].IsKw("distinct") || a[j].IsKw("all"))) j++;
                    if (j + 1 < a.Count && a[j].IsKw("top"))
                    {
                        // Only the single atom after TOP moves into LIMIT. TOP n PERCENT and WITH
                        // TIES leave their words in the output instead of being applied as SQL
                        // Server would apply them.
                        pendingLimit = a[j + 1].Text; a.RemoveRange(j, 2);
                    }
                }
                if (pendingLimit != null && (a[k].IsKw("union") || a[k].IsKw("except") || a[k].IsKw("intersect")))
                { outp.Append(" limit ").Append(pendingLimit); pendingLimit = null; }
                if (StartsOperand(a, k))
                {
                    k = Chain(a, k, outp, isStr);
                    continue;
                }
                Emit(outp, a[k].Sp, a[k].Text);
                k++;
            }
            if (pendingLimit != null) outp.Append(" limit ").Append(pendingLimit);
            return outp.ToString();
        }

        static void Emit(StringBuilder sb, bool sp, string text) { if (sp && sb.Length > 0) sb.Append(' '); sb.Append(text); }

        static bool IsUnitStart(List<Atom> a, int k)
        {
            if (k >= a.Count) return false;
            var x = a[k];
            if (x.Group || x.Case) return true;
            var tk = x.Tok;
            switch (tk.K)
            {
                case TK.Str: case TK.Num: case TK.Param: case TK.Quoted: return true;
                case TK.Word:
                    if (!Keywords.Contains(tk.T)) return true;
                    return (tk.Is("left") || tk.Is("right")) && k + 1 < a.Count && a[k + 1].Group;
                default: return false;
            }
        }

        static bool StartsOperand(List<Atom> a, int k)
        {
            if (IsUnitStart(a, k)) return true;
            return k < a.Count && (a[k].IsOp("-") || a[k].IsOp("+") || a[k].IsOp("~")) && StartsOperand(a, k + 1);   // unary
        }

        // One unit: a literal, parameter, (qualified) name, function call (with OVER (...)), group or CASE block.
        static int Unit(List<Atom> a, int k, StringBuilder sb)
        {
            var x = a[k];
            if (x.Tok != null && x.Tok.K == TK.Word && k + 1 < a.Count && a[k + 1].Group)
            {
                string fn = x.Tok.T.ToLowerInvariant();
                var dec = fn == "cast" ? CastDecimalRx.Match(a[k + 1].Text) : null;
                // cast(x as decimal(p,s)) → round(cast(x as real), s): SQL Server rounds to the scale; the column's declared type types results.
                if (dec != null && dec.Success) { sb.Append("round(cast(").Append(dec.Groups[1].Value).Append(" as real), ").Append(dec.Groups[2].Success ? dec.Groups[2].Value : "0").Append(')'); return k + 2; }
                // len becomes SQLite's length, which counts trailing spaces, while SQL Server's
                // LEN leaves them out.
                fn = fn == "isnull" ? "ifnull" : fn == "len" ? "length" : x.Tok.T;
                sb.Append(fn).Append(a[k + 1].Text); k += 2;
                if (k + 1 < a.Count && a[k].IsKw("over") && a[k + 1].Group) { sb.Append(" over").Append(a[k + 1].Text); k += 2; }
                return k;
            }
            sb.Append(x.Text); k++;
            if (x.Tok != null && (x.Tok.K == TK.Word || x.Tok.K == TK.Quoted))
                while (k + 1 < a.Count && a[k].IsOp(".") && a[k + 1].Tok != null && (a[k + 1].Tok.K == TK.Word || a[k + 1].Tok.K == TK.Quoted || a[k + 1].IsOp("*")))
                { sb.Append('.').Append(a[k + 1].Text); k += 2; }
            return k;
        }

        // A multiplicative term: unary* unit ((*|/|%) unary* unit)*
        static int Term(List<Atom> a, int k, StringBuilder sb, out int units, out bool single)
        {
            units = 0; single = true;
            while (true)
            {
                while (k < a.Count && (a[k].IsOp("-") || a[k].IsOp("+") || a[k].IsOp("~"))) { sb.Append(a[k].Text); k++; single = false; }
                if (!IsUnitStart(a, k)) return k;
                k = Unit(a, k, sb); units++;
                if (k + 1 < a.Count && (a[k].IsOp("*") || a[k].IsOp("/") || a[k].IsOp("%")) && StartsOperandAfterOp(a, k + 1))
                { sb.Append(' ').Append(a[k].Text).Append(' '); k++; single = false; continue; }
                return k;
            }
        }

        static bool StartsOperandAfterOp(List<Atom> a, int k)
        {
            while (k < a.Count && (a[k].IsOp("-") || a[k].IsOp("+") || a[k].IsOp("~"))) k++;
            return IsUnitStart(a, k);
        }

        // An additive chain of terms. With a '+' in it, '+' becomes '||' when a term is a string literal or a
        // string parameter, and tsql_add(x, y) (numbers add, strings concatenate) otherwise.
        static int Chain(List<Atom> a, int k, StringBuilder outp, Func<string, bool> isStr)
        {
            var terms = new List<string>(); var ops = new List<string>(); bool anyStr = false, allNum = true, anyPlus = false;
            bool sp = a[k].Sp;
            while (true)
            {
                int start = k; var sb = new StringBuilder();
                k = Term(a, k, sb, out int units, out bool single);
                if (units == 0) { k = start; break; }
                var at = a[start];
                bool isS = single && units == 1 && at.Tok != null && (at.Tok.K == TK.Str || (at.Tok.K == TK.Param && isStr(at.Tok.T)));
                bool isN = single && units == 1 && at.Tok != null && at.Tok.K == TK.Num;
                anyStr |= isS; allNum &= isN;
                terms.Add(sb.ToString());
                if (k + 1 < a.Count && (a[k].IsOp("+") || a[k].IsOp("-")) && StartsOperandAfterOp(a, k + 1))
                { ops.Add(a[k].Text); anyPlus |= a[k].Text == "+"; k++; continue; }
                break;
            }
            if (terms.Count == 0) { Emit(outp, a[k].Sp, a[k].Text); return k + 1; }
            string res;
            if (!anyPlus || allNum)
            {
                res = terms[0];
                for (int j = 0; j < ops.Count; j++) res += " " + ops[j] + " " + terms[j + 1];
            }
            else if (anyStr)
            {
                // With any string literal or string parameter in the chain, every + concatenates.
                // So '1' + 2 gives '12' here, while SQL Server converts the string to a number and
                // gives 3.
                res = "(" + terms[0] + ")";
                for (int j = 0; j < ops.Count; j++)
                    res = ops[j] == "+" ? res + " || (" + terms[j + 1] + ")" : "(" + res + " - (" + terms[j + 1] + "))";
                res = "(" + res + ")";
            }
            else
            {
                res = terms[0];
                for (int j = 0; j < ops.Count; j++)
                    res = ops[j] == "+" ? "tsql_add(" + res + ", " + terms[j + 1] + ")" : "(" + res + " - " + terms[j + 1] + ")";
            }
            Emit(outp, sp, res);
            return k;
        }

        // ---------------------------------------------------------------- DDL
        static string CreateTable(List<Tok> t, List<string> prms, Func<string, bool> isStr)
        {
            int i = 2; var name = new List<Tok>();
            while (i < t.Count && !t[i].Is("(")) name.Add(t[i++]);
            if (name.Count >= 2 && name[1].Is(".")) name.RemoveRange(0, 2);
            int depth = 0, start = i + 1, end = i;
            for (; end < t.Count; end++) { if (t[end].Is("(")) depth++; else if (t[end].Is(")") && --depth == 0) break; }
            var defs = SplitTop(t.GetRange(start, Math.Max(0, end - start)), ",");
            var outDefs = new List<string>();
            foreach (var d in defs)
            {
                if (d.Count == 0) continue;
                var clean = StripTableJunk(d);
                if (d[0].Is("constraint") || d[0].Is("primary") || d[0].Is("unique") || d[0].Is("foreign") || d[0].Is("check"))
                { outDefs.Add(Expr(clean, prms, isStr)); continue; }
                // column: name type[(args)] constraints...
                string col = d[0].T; int k = 1;
                string type = k < d.Count ? d[k].Name.ToLowerInvariant() : "int"; k++;
                string args = "";
                if (k < d.Count && d[k].Is("("))
                {
                    int e = k; while (e < d.Count && !d[e].Is(")")) e++;
                    args = string.Concat(d.GetRange(k + 1, e - k - 1).Select(x => x.T));
                    k = e + 1;
                }
                var rest = new List<Tok>(); bool identity = false;
                for (; k < d.Count; k++)
                {
                    var x = d[k];
                    if (x.Is("identity")) { identity = true; if (k + 1 < d.Count && d[k + 1].Is("(")) { while (!d[k].Is(")")) k++; } continue; }
                    // A column's COLLATE clause is dropped, and string columns get nocase (GUID
                    // columns tsql_guid) instead. A case-sensitive collation named in the DDL
                    // therefore does not apply here as it would in SQL Server.
                    if (x.Is("collate")) { k++; continue; }
                    if (x.Is("clustered") || x.Is("nonclustered") || x.Is("rowguidcol") || x.Is("sparse")) continue;
                    if (x.Is("not") && k + 2 < d.Count && d[k + 1].Is("for") && d[k + 2].Is("replication")) { k += 2; continue; }
                    rest.Add(x);
                }
                string decl = SqliteType(type, args);
                // Identity seed and increment are skipped. Only an identity column that is also
                // declared primary key gets generated values, by becoming an SQLite integer
                // primary key. Without a primary key the column is not filled in automatically,
                // unlike in SQL Server.
                if (identity) decl = rest.Any(x => x.Is("primary")) ? "integer" : decl;
                string coll = decl == "uniqueidentifier_text" ? " collate tsql_guid" : IsStringType(decl) ? " collate nocase" : "";
                outDefs.Add(col + " " + decl + coll + (rest.Count > 0 ? " " + Expr(rest, prms, isStr) : ""));
            }
            return "create table " + Join(name) + " (" + string.Join(", ", outDefs) + ")";
        }

        static List<Tok> StripTableJunk(List<Tok> d)
        {
            var r = new List<Tok>();
            for (int k = 0; k < d.Count; k++)
            {
                var x = d[k];
                if (x.Is("clustered") || x.Is("nonclustered")) continue;
                // WITH (...) options and ON filegroup clauses are dropped. ON followed by DELETE
                // or UPDATE is kept as a referential action.
                if (x.Is("with") && k + 1 < d.Count && d[k + 1].Is("(")) { while (k < d.Count && !d[k].Is(")")) k++; continue; }
                if (x.Is("on") && k + 1 < d.Count && !d[k + 1].Is("delete") && !d[k + 1].Is("update")) { k++; continue; }
                r.Add(x);
            }
            return r;
        }

        static bool IsStringType(string decl) => decl.Contains("char") || decl.StartsWith("text") || decl.StartsWith("ntext");

        /// <summary>
        /// The SQLite declared type for a T-SQL column type. It keeps the T-SQL type readable (so that result
        /// columns can be typed as SQL Server would type them) and picks SQLite's affinity: decimal columns get
        /// REAL affinity (so 85*50/100 gives 42.5 as in SQL Server), GUIDs and dates TEXT affinity.
        /// No name is ever one of INTEGER/REAL/TEXT/BLOB, which Microsoft.Data.Sqlite reports for expressions.
        /// </summary>
        public static string SqliteType(string type, string args)
        {
            string[] a = args.Split(',');
            switch (type)
            {
                case "uniqueidentifier": return "uniqueidentifier_text";
                case "decimal": case "numeric":
                    return "decimal_" + (a[0].Length > 0 ? a[0] : "18") + "_" + (a.Length > 1 ? a[1] : "0") + "_real";
                case "money": return "decimal_19_4_real";
                case "smallmoney": return "decimal_10_4_real";
                case "integer": return "int";
                case "real": return "float4_real";
                case "datetime": case "smalldatetime": case "datetime2": case "date": case "time": case "datetimeoffset": return type + "_text";
                case "text": case "ntext": return type + "_max";
                case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": return type + "_blob";
                case "char": case "varchar": case "nchar": case "nvarchar":
                    return args.Equals("max", StringComparison.OrdinalIgnoreCase) ? type + "_max" : type;
                default: return type;
            }
        }
    }
}
