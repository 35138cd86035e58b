// Stand-in for SQL Server: rewrites the T-SQL of one statement into SQLite SQL. Handles what the
// callers and their scripts use: [names], N'..', db..table / db.dbo.table / dbo.x, TOP n, ISNULL,
// GETDATE, LEN, SUBSTRING, LEFT/RIGHT, CHARINDEX, CAST/CONVERT, DATEADD/DATEDIFF/DATEPART,
// string + (run-time: concatenation or addition by the operands' kinds), "alias = expr",
// 'string' aliases, ORDER BY 'alias', table hints, SELECT INTO, UPDATE/DELETE with FROM and joins, and
// calls dbo.f(...) of scalar functions whose body is one RETURN (inlined).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    interface ITranslateContext
    {
        string CurrentDb { get; }
        SqlType VariableType(string name);
        Procedure Function(string name);  // a scalar function (CREATE FUNCTION), or null
    }

    /// <summary>Name and type a result column gets when SQLite does not know them.</summary>
    sealed class Hint
    {
        public string Name;   // null: as SQLite names it; "": an expression without a name
        public SqlType Type;
        public List<Node> Source;  // the column an aggregate or ISNULL is over: its declared type is the result's
        public int TypeColumn = -1;  // index of the hidden column that carries Source
    }

    sealed class Translation
    {
        public string Sql;
        public readonly List<string> Params = new List<string>();
        public readonly List<string> Attach = new List<string>();
        public bool SysDatabases;
        public List<Hint> Hints;
        public int Extra;            // hidden columns at the end of the result
        public string Target;        // INSERT target table
        public string TargetSchema;  // its attached schema, or null for the current database
    }

    enum NodeKind { Leaf, Paren, Case, Call }

    sealed class Node
    {
        public NodeKind Kind;
        public Token Tok;           // leaf token, or the name of a call
        public List<Node> Kids;     // contents of (...), CASE ... END or the call's parentheses

        public static Node Leaf(Token t) { return new Node { Kind = NodeKind.Leaf, Tok = t }; }
        public static Node Paren(List<Node> kids) { return new Node { Kind = NodeKind.Paren, Kids = kids }; }
        public static Node Call(string name, List<Node> kids) { return new Node { Kind = NodeKind.Call, Tok = Token.Word(name), Kids = kids }; }

        public bool IsWord(string w) { return Kind == NodeKind.Leaf && Tok.Is(w); }
        public bool IsSym(string s) { return Kind == NodeKind.Leaf && Tok.IsSymbol(s); }
    }

    sealed class Translator
    {
        static readonly HashSet<string> Keywords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "AS", "ON", "JOIN", "INNER", "LEFT", "RIGHT", "OUTER", "FULL", "CROSS", "IN", "IS",
            "LIKE", "BETWEEN", "EXISTS", "WHEN", "THEN", "ELSE", "END", "CASE", "GROUP", "BY", "ORDER", "HAVING", "UNION", "ALL", "DISTINCT",
            "TOP", "INTO", "VALUES", "SET", "UPDATE", "INSERT", "DELETE", "ASC", "DESC", "LIMIT", "ESCAPE", "COLLATE", "WITH", "OVER",
            "PARTITION", "OFFSET", "PERCENT", "TIES", "EXCEPT", "INTERSECT", "DEFAULT", "CREATE", "TABLE", "VIEW", "INDEX", "UNIQUE", "PRIMARY",
            "KEY", "REFERENCES", "FOREIGN", "CONSTRAINT", "CHECK", "TEMP"
        };

        static readonly HashSet<string> LockHints = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "NOLOCK", "READUNCOMMITTED", "UPDLOCK", "ROWLOCK", "TABLOCK", "TABLOCKX", "HOLDLOCK", "READPAST", "XLOCK", "PAGLOCK",
            "NOWAIT", "READCOMMITTED", "REPEATABLEREAD", "SERIALIZABLE", "INDEX", "FASTFIRSTROW"
        };

        readonly ITranslateContext ctx;
        readonly Translation result = new Translation();
        bool hintsTaken, typeColumns;

        Translator(ITranslateContext ctx)
        {
            this.ctx = ctx;
        }

        /// <summary>Translates one statement (a query, DML, or an expression wrapped in SELECT).</summary>
        public static Translation Translate(List<Token> tokens, ITranslateContext ctx, bool typeColumns = true)
        {
            var t = new Translator(ctx);
            List<Token> toks = t.Names(t.Inline(tokens));
            toks = t.Restructure(toks);
            t.typeColumns = typeColumns && toks.Count > 0 && toks[0].IsAny("SELECT", "WITH");
            int i = 0;
            List<Node> nodes = Build(toks, ref i, null);
            nodes = t.Level(nodes, true);
            t.result.Sql = Render(Flatten(nodes));
            return t.result;
        }

        /// <summary>Translates an expression (a DEFAULT, a procedure parameter default).</summary>
        public static string Expression(List<Token> tokens, ITranslateContext ctx)
        {
            var t = new Translator(ctx);
            int i = 0;
            List<Node> nodes = Build(t.Names(tokens), ref i, null);
            return Render(Flatten(t.Level(nodes, false)));
        }

        public static string Render(List<Token> toks)
        {
            var sb = new StringBuilder();
            foreach (Token t in toks)
            {
                if (sb.Length > 0) sb.Append(' ');
                sb.Append(t.Sql());
            }
            return sb.ToString();
        }

        // ------------------------------------------------------------ names, variables, hints

        List<Token> Names(List<Token> src)
        {
            var o = new List<Token>();
            for (int i = 0; i < src.Count; i++)
            {
                Token t = src[i];
                if (t.Kind == TokenKind.Variable)
                {
                    string v = t.Text.ToLowerInvariant();
                    switch (v)
                    {
                        case "@@identity": o.Add(Var("@__identity")); continue;
                        case "@@rowcount": o.Add(Var("@__rowcount")); continue;
                        case "@@trancount": o.Add(Var("@__trancount")); continue;
                        // @@ERROR and @@FETCH_STATUS are always 0 in this stub. SQL Server sets
                        // @@ERROR to the number of the last statement's error and @@FETCH_STATUS
                        // to -1 or -2 after a failed fetch.
                        case "@@error": case "@@fetch_status": o.Add(new Token(TokenKind.Number, "0", 0, 0)); continue;
                        // The session id is fixed at 51 here. SQL Server gives each session its
                        // own id.
                        case "@@spid": o.Add(new Token(TokenKind.Number, "51", 0, 0)); continue;
                        case "@@servername": case "@@servicename": o.Add(Token.Str("STANDIN")); continue;
                        case "@@version": o.Add(Token.Str("Microsoft SQL Server stand-in (SQLite)")); continue;
                    }
                    o.Add(Var(v));
                    continue;
                }
                if (t.IsName && (o.Count == 0 || !o[o.Count - 1].IsSymbol(".")))
                {
                    // db..obj, db.dbo.obj, dbo.obj
                    if (i + 3 < src.Count && src[i + 1].IsSymbol(".") && src[i + 2].IsSymbol(".") && src[i + 3].IsName)
                    {
                        Qualified(o, t.Text, src[i + 3].Text);
                        i += 3;
                        continue;
                    }
                    if (i + 4 < src.Count && src[i + 1].IsSymbol(".") && src[i + 2].IsName && src[i + 2].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase)
                        && src[i + 3].IsSymbol(".") && src[i + 4].IsName)
                    {
                        Qualified(o, t.Text, src[i + 4].Text);
                        i += 4;
                        continue;
                    }
                    if (t.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i + 2 < src.Count && src[i + 1].IsSymbol(".") && src[i + 2].IsName)
                    {
                        i += 1;
                        continue;
                    }
                    if (t.Text.Equals("sysdatabases", StringComparison.OrdinalIgnoreCase))
                    {
                        Qualified(o, "master", t.Text);
                        continue;
                    }
                }
                // Table hints are dropped, so no locking or isolation change takes effect. SQL
                // Server applies them.
                if (t.Is("WITH") && i + 2 < src.Count && src[i + 1].IsSymbol("(") && src[i + 2].Kind == TokenKind.Word && LockHints.Contains(src[i + 2].Text))
                {
                    while (i < src.Count && !src[i].IsSymbol(")")) i++;
                    continue;
                }
                if (t.IsSymbol("(") && i + 2 < src.Count && src[i + 1].Kind == TokenKind.Word && LockHints.Contains(src[i + 1].Text) && src[i + 2].IsSymbol(")")
                    && o.Count > 0 && o[o.Count - 1].IsName && !Keywords.Contains(o[o.Count - 1].Text))
                {
                    i += 2;
                    continue;
                }
                if (t.Is("COLLATE") && i + 1 < src.Count)
                {
                    i++;
                    // Only collations with _CI in the name survive, as NOCASE. Any other collation
                    // is dropped, whereas SQL Server uses the named collation for comparing and
                    // sorting.
                    if (src[i].Text.IndexOf("_CI", StringComparison.OrdinalIgnoreCase) >= 0) { o.Add(t); o.Add(Token.Word("NOCASE")); }
                    continue;
                }
                if (t.Is("CURRENT_TIMESTAMP"))
                {
                    o.Add(Token.Word("GETDATE"));
                    o.Add(Token.Sym("("));
                    o.Add(Token.Sym(")"));
                    continue;
                }
                o.Add(t);
            }
            return o;
        }

        /// <summary>Replaces each call dbo.f(args) of a scalar function by its RETURN expression, the arguments in place
        /// of the parameters (functions of one RETURN only).</summary>
        List<Token> Inline(List<Token> src)
        {
            var o = new List<Token>();
            for (int i = 0; i < src.Count; i++)
            {
                Procedure fn = null;
                if (i >= 2 && src[i].IsName && src[i - 1].IsSymbol(".") && src[i - 2].Text.Equals("dbo", StringComparison.OrdinalIgnoreCase)
                    && i + 1 < src.Count && src[i + 1].IsSymbol("(")) fn = ctx.Function(src[i].Text);
                List<Token> body = fn == null ? null : ReturnExpr(fn.Body);
                if (body == null) { o.Add(src[i]); continue; }
                o.RemoveRange(o.Count - 2, 2);
                var args = new List<List<Token>> { new List<Token>() };
                int depth = 0, j = i + 2;
                for (; j < src.Count; j++)
                {
                    if (src[j].IsSymbol(")") && depth == 0) break;
                    if (src[j].IsSymbol("(")) depth++;
                    if (src[j].IsSymbol(")")) depth--;
                    if (src[j].IsSymbol(",") && depth == 0) args.Add(new List<Token>());
                    else args[args.Count - 1].Add(src[j]);
                }
                o.Add(Token.Sym("("));
                foreach (Token b in body)
                {
                    int k = b.Kind == TokenKind.Variable ? fn.Params.FindIndex(p => p.Name == b.Text.ToLowerInvariant()) : -1;
                    if (k < 0) { o.Add(b); continue; }
                    o.Add(Token.Sym("("));
                    o.AddRange(k < args.Count ? Inline(args[k]) : new List<Token> { Token.Word("NULL") });
                    o.Add(Token.Sym(")"));
                }
                o.Add(Token.Sym(")"));
                i = j;
            }
            return o;
        }

        static List<Token> ReturnExpr(List<Stmt> body)
        {
            foreach (Stmt s in body ?? new List<Stmt>())
            {
                var r = s as ReturnStmt;
                if (r != null) return r.Expr;
                var b = s as Block;
                List<Token> e = b == null ? null : ReturnExpr(b.Body);
                if (e != null) return e;
            }
            return null;
        }

        Token Var(string name)
        {
            if (!result.Params.Contains(name)) result.Params.Add(name);
            return new Token(TokenKind.Variable, name, 0, 0);
        }

        void Qualified(List<Token> o, string db, string obj)
        {
            if (obj.Equals("sysdatabases", StringComparison.OrdinalIgnoreCase))
            {
                result.SysDatabases = true;
                o.Add(Token.Word("temp"));
                o.Add(Token.Sym("."));
                o.Add(Token.Word("sysdatabases"));
                return;
            }
            if (db.Equals("tempdb", StringComparison.OrdinalIgnoreCase))
            {
                o.Add(Token.Word("temp"));
                o.Add(Token.Sym("."));
                o.Add(Token.Name(obj));
                return;
            }
            string canon = Catalog.Canonical(db);
            if (canon == null) throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            if (!canon.Equals(ctx.CurrentDb, StringComparison.OrdinalIgnoreCase))
            {
                string schema = canon.ToLowerInvariant();
                if (!result.Attach.Contains(canon)) result.Attach.Add(canon);
                o.Add(Token.Name(schema));
                o.Add(Token.Sym("."));
            }
            o.Add(Token.Name(obj));
        }

        // ------------------------------------------------------------ statement shapes

        static int FindWord(List<Token> t, string word, int from)
        {
            int depth = 0, caseDepth = 0;
            for (int i = from; i < t.Count; i++)
            {
                if (t[i].IsSymbol("(")) depth++;
                else if (t[i].IsSymbol(")")) depth--;
                else if (t[i].Is("CASE")) caseDepth++;
                else if (t[i].Is("END") && caseDepth > 0) caseDepth--;
                else if (depth == 0 && caseDepth == 0 && t[i].Is(word)) return i;
            }
            return -1;
        }

        /// <summary>Reads a table reference (name parts, optional AS alias) at pos.</summary>
        static void TableRef(List<Token> t, ref int pos, out List<Token> name, out string alias)
        {
            name = new List<Token>();
            while (pos < t.Count && (t[pos].IsName || t[pos].IsSymbol(".")) && !(t[pos].Kind == TokenKind.Word && Keywords.Contains(t[pos].Text) && !t[pos].Is("temp")))
            {
                name.Add(t[pos++]);
                if (pos < t.Count && !t[pos].IsSymbol(".") && !name[name.Count - 1].IsSymbol(".")) break;
            }
            alias = null;
            if (pos < t.Count && t[pos].Is("AS")) pos++;
            if (pos < t.Count && t[pos].IsName && !(t[pos].Kind == TokenKind.Word && Keywords.Contains(t[pos].Text))) alias = t[pos++].Text;
        }

        List<Token> Restructure(List<Token> t)
        {
            if (t.Count == 0) return t;
            Token first = t[0];
            // TRUNCATE becomes a plain DELETE. Unlike SQL Server's TRUNCATE, it does not reset the
            // identity seed.
            if (first.Is("TRUNCATE") && t.Count > 2)
            {
                var o = new List<Token> { Token.Word("DELETE"), Token.Word("FROM") };
                o.AddRange(t.Skip(2));
                return o;
            }
            if (first.Is("INSERT"))
            {
                var o = new List<Token>(t);
                if (!o[1].Is("INTO")) o.Insert(1, Token.Word("INTO"));
                int p = 2;
                List<Token> name;
                string alias;
                TableRef(o, ref p, out name, out alias);
                if (name.Count > 0)
                {
                    result.Target = name[name.Count - 1].Text;
                    if (name.Count == 3) result.TargetSchema = name[0].Text;
                }
                return o;
            }
            if (first.Is("DELETE")) return Delete(t);
            if (first.Is("UPDATE")) return Update(t);
            if (first.Is("SELECT"))
            {
                int into = FindWord(t, "INTO", 1), from = FindWord(t, "FROM", 1);
                if (into > 0 && (from < 0 || into < from))
                {
                    int p = into + 1;
                    List<Token> name;
                    string alias;
                    TableRef(t, ref p, out name, out alias);
                    var o = new List<Token> { Token.Word("CREATE") };
                    if (name.Count == 1 && name[0].Text.StartsWith("#")) o.Add(Token.Word("TEMP"));
                    o.Add(Token.Word("TABLE"));
                    o.AddRange(name);
                    o.Add(Token.Word("AS"));
                    o.AddRange(t.Take(into));
                    o.AddRange(t.Skip(p));
                    return o;
                }
            }
            return t;
        }

        List<Token> Delete(List<Token> t)
        {
            int p = 1;
            if (p < t.Count && t[p].Is("FROM")) p++;
            List<Token> target;
            string alias;
            TableRef(t, ref p, out target, out alias);
            var o = new List<Token> { Token.Word("DELETE"), Token.Word("FROM") };
            if (p < t.Count && t[p].Is("FROM"))
            {
                // DELETE x FROM t x JOIN ... WHERE ...  ->  DELETE FROM t WHERE rowid IN (SELECT x.rowid FROM ...)
                int q = p + 1;
                List<Token> table;
                string tAlias;
                TableRef(t, ref q, out table, out tAlias);
                string x = target[target.Count - 1].Text;
                List<Token> real = (tAlias != null && tAlias.Equals(x, StringComparison.OrdinalIgnoreCase)) || table.Count == 0 ? table : target;
                o.AddRange(real);
                o.Add(Token.Word("WHERE"));
                o.Add(Token.Word("rowid"));
                o.Add(Token.Word("IN"));
                o.Add(Token.Sym("("));
                o.Add(Token.Word("SELECT"));
                o.Add(Token.Name(x));
                o.Add(Token.Sym("."));
                o.Add(Token.Word("rowid"));
                o.AddRange(t.Skip(p));
                o.Add(Token.Sym(")"));
                return o;
            }
            o.AddRange(target);
            o.AddRange(t.Skip(p));
            return o;
        }

        List<Token> Update(List<Token> t)
        {
            int p = 1;
            List<Token> target;
            string alias;
            TableRef(t, ref p, out target, out alias);
            int set = FindWord(t, "SET", p);
            if (set < 0) return t;
            int from = FindWord(t, "FROM", set), where = FindWord(t, "WHERE", from > 0 ? from : set);
            int setEnd = from > 0 ? from : where > 0 ? where : t.Count;
            // SET list: strip qualifiers on the assigned columns
            var setList = new List<Token>();
            foreach (List<Token> item in Parser.SplitCommas(t.GetRange(set + 1, setEnd - set - 1)))
            {
                if (setList.Count > 0) setList.Add(Token.Sym(","));
                int eq = item.FindIndex(tok => tok.IsSymbol("="));
                int k = 0;
                if (eq > 1) k = eq - 1;
                setList.AddRange(item.Skip(k));
            }
            var o = new List<Token> { Token.Word("UPDATE") };
            if (from < 0)
            {
                o.AddRange(target);
                o.Add(Token.Word("SET"));
                o.AddRange(setList);
                o.AddRange(t.Skip(setEnd));
                return o;
            }
            int fromEnd = where > 0 ? where : t.Count;
            List<Token> fromList = t.GetRange(from + 1, fromEnd - from - 1);
            string x = target[target.Count - 1].Text;
            // find the reference to the target in FROM; turn [INNER] JOIN .. ON .. into comma joins with WHERE terms
            var refs = new List<List<Token>>();
            var conds = new List<List<Token>>();
            List<Token> realTable = target;
            string realAlias = null;
            int q = 0;
            bool simple = true;
            while (q < fromList.Count)
            {
                List<Token> name;
                string a;
                int before = q;
                TableRef(fromList, ref q, out name, out a);
                if (name.Count == 0) { simple = false; break; }
                string refName = name[name.Count - 1].Text;
                if ((a != null && a.Equals(x, StringComparison.OrdinalIgnoreCase)) || (a == null && refName.Equals(x, StringComparison.OrdinalIgnoreCase)))
                {
                    realTable = name;
                    realAlias = a;
                }
                else refs.Add(fromList.GetRange(before, q - before));
                if (q < fromList.Count && fromList[q].Is("ON"))
                {
                    int c = q + 1, depth = 0;
                    while (c < fromList.Count && !(depth == 0 && (fromList[c].IsAny("JOIN", "INNER", "LEFT", "RIGHT", "CROSS", "FULL") || fromList[c].IsSymbol(","))))
                    {
                        if (fromList[c].IsSymbol("(")) depth++;
                        if (fromList[c].IsSymbol(")")) depth--;
                        c++;
                    }
                    conds.Add(fromList.GetRange(q + 1, c - q - 1));
                    q = c;
                }
                if (q >= fromList.Count) break;
                if (fromList[q].IsSymbol(",")) { q++; continue; }
                if (fromList[q].Is("INNER")) q++;
                if (q < fromList.Count && fromList[q].Is("JOIN")) { q++; continue; }
                simple = false;
                break;
            }
            // SQL Server also accepts outer joins in UPDATE ... FROM. This stub rejects them with
            // error 102.
            if (!simple) throw new SqlError(102, "The stand-in supports UPDATE ... FROM with inner joins only.");
            o.AddRange(realTable);
            if (realAlias != null) { o.Add(Token.Word("AS")); o.Add(Token.Name(realAlias)); }
            o.Add(Token.Word("SET"));
            o.AddRange(setList);
            if (refs.Count > 0)
            {
                o.Add(Token.Word("FROM"));
                for (int i = 0; i < refs.Count; i++)
                {
                    if (i > 0) o.Add(Token.Sym(","));
                    o.AddRange(refs[i]);
                }
            }
            if (where > 0) conds.Add(t.Skip(where + 1).ToList());
            for (int i = 0; i < conds.Count; i++)
            {
                o.Add(Token.Word(i == 0 ? "WHERE" : "AND"));
                o.Add(Token.Sym("("));
                o.AddRange(conds[i]);
                o.Add(Token.Sym(")"));
            }
            return o;
        }

        // ------------------------------------------------------------ expression trees

        static List<Node> Build(List<Token> t, ref int i, string stop)
        {
            var list = new List<Node>();
            while (i < t.Count)
            {
                Token tok = t[i];
                if (stop == ")" && tok.IsSymbol(")")) { i++; return list; }
                if (stop == "END" && tok.Is("END")) { i++; return list; }
                if (tok.IsSymbol("("))
                {
                    i++;
                    list.Add(Node.Paren(Build(t, ref i, ")")));
                    continue;
                }
                if (tok.Is("CASE"))
                {
                    i++;
                    list.Add(new Node { Kind = NodeKind.Case, Kids = Build(t, ref i, "END") });
                    continue;
                }
                if (tok.Kind == TokenKind.Word && (!Keywords.Contains(tok.Text) || tok.IsAny("LEFT", "RIGHT")) && i + 1 < t.Count && t[i + 1].IsSymbol("(")
                    && (list.Count == 0 || !list[list.Count - 1].IsSym(".")))
                {
                    i += 2;
                    list.Add(new Node { Kind = NodeKind.Call, Tok = tok, Kids = Build(t, ref i, ")") });
                    continue;
                }
                list.Add(Node.Leaf(tok));
                i++;
            }
            return list;
        }

        static List<Token> Flatten(List<Node> nodes)
        {
            var o = new List<Token>();
            foreach (Node n in nodes) Flatten(n, o);
            return o;
        }

        static void Flatten(Node n, List<Token> o)
        {
            switch (n.Kind)
            {
                case NodeKind.Leaf: o.Add(n.Tok); return;
                case NodeKind.Case: o.Add(Token.Word("CASE")); foreach (Node k in n.Kids) Flatten(k, o); o.Add(Token.Word("END")); return;
                case NodeKind.Call: o.Add(n.Tok); goto case NodeKind.Paren;
                case NodeKind.Paren: o.Add(Token.Sym("(")); foreach (Node k in n.Kids) Flatten(k, o); o.Add(Token.Sym(")")); return;
            }
        }

        static List<List<Node>> Split(List<Node> nodes)
        {
            var parts = new List<List<Node>>();
            var cur = new List<Node>();
            foreach (Node n in nodes)
            {
                if (n.IsSym(",")) { parts.Add(cur); cur = new List<Node>(); }
                else cur.Add(n);
            }
            if (cur.Count > 0 || parts.Count > 0) parts.Add(cur);
            return parts;
        }

        static List<Node> Join(List<List<Node>> parts)
        {
            var o = new List<Node>();
            for (int i = 0; i < parts.Count; i++)
            {
                if (i > 0) o.Add(Node.Leaf(Token.Sym(",")));
                o.AddRange(parts[i]);
            }
            return o;
        }

        /// <summary>Processes one nesting level: select lists, calls, sub-levels, then string '+'.</summary>
        List<Node> Level(List<Node> nodes, bool top)
        {
            if (nodes.Count > 0 && nodes.Any(n => n.IsWord("SELECT"))) nodes = SelectLists(nodes, top);
            var o = new List<Node>();
            foreach (Node n in nodes)
            {
                switch (n.Kind)
                {
                    case NodeKind.Paren: o.Add(Node.Paren(Level(n.Kids, false))); break;
                    case NodeKind.Case: o.Add(new Node { Kind = NodeKind.Case, Kids = Level(n.Kids, false) }); break;
                    case NodeKind.Call: o.AddRange(Call(n)); break;
                    default: o.Add(n); break;
                }
            }
            return Plus(o);
        }

        static readonly HashSet<string> ClauseWords = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "FROM", "INTO", "WHERE", "GROUP", "HAVING", "ORDER", "UNION", "EXCEPT", "INTERSECT", "FOR", "OPTION", "LIMIT"
        };

        List<Node> SelectLists(List<Node> nodes, bool top)
        {
            var o = new List<Node>();
            List<Node> limit = null;
            int i = 0;
            while (i < nodes.Count)
            {
                Node n = nodes[i];
                if (n.IsWord("ORDER") && i + 1 < nodes.Count && nodes[i + 1].IsWord("BY"))
                {
                    o.Add(n);
                    o.Add(nodes[i + 1]);
                    i += 2;
                    bool itemStart = true;
                    while (i < nodes.Count && !(nodes[i].Kind == NodeKind.Leaf && nodes[i].Tok.Kind == TokenKind.Word && ClauseWords.Contains(nodes[i].Tok.Text)))
                    {
                        Node m = nodes[i++];
                        if (itemStart && m.Kind == NodeKind.Leaf && m.Tok.Kind == TokenKind.String) m = Node.Leaf(Token.Name(m.Tok.Text));
                        itemStart = m.IsSym(",");
                        o.Add(m);
                    }
                    continue;
                }
                if (!n.IsWord("SELECT")) { o.Add(n); i++; continue; }
                o.Add(n);
                i++;
                if (i < nodes.Count && (nodes[i].IsWord("DISTINCT") || nodes[i].IsWord("ALL"))) o.Add(nodes[i++]);
                if (i < nodes.Count && nodes[i].IsWord("TOP"))
                {
                    i++;
                    Node count = nodes[i++];
                    bool percent = i < nodes.Count && nodes[i].IsWord("PERCENT");
                    if (percent) i++;
                    if (i + 1 < nodes.Count && nodes[i].IsWord("WITH") && nodes[i + 1].IsWord("TIES")) i += 2;
                    // TOP n PERCENT puts no limit on the rows here, and WITH TIES is ignored. SQL
                    // Server returns that percentage of the rows, plus any rows tied with the last
                    // one.
                    if (!percent && limit == null) limit = new List<Node> { count };
                }
                int end = i;
                while (end < nodes.Count && !(nodes[end].Kind == NodeKind.Leaf && nodes[end].Tok.Kind == TokenKind.Word && ClauseWords.Contains(nodes[end].Tok.Text))) end++;
                List<List<Node>> items = Split(nodes.GetRange(i, end - i));
                bool takeHints = top && !hintsTaken;
                if (takeHints) { hintsTaken = true; result.Hints = new List<Hint>(); }
                for (int k = 0; k < items.Count; k++) items[k] = SelectItem(items[k], takeHints);
                bool plain = !o.Any(x => x.IsWord("DISTINCT")) && !nodes.Any(x => x.IsWord("UNION") || x.IsWord("EXCEPT") || x.IsWord("INTERSECT"));
                if (takeHints && result.Hints != null && plain && typeColumns)
                    foreach (Hint h in result.Hints.Where(x => x.Type == null && x.Source != null))
                    {
                        h.TypeColumn = result.Extra++;
                        items.Add(Toks(h.Source, "AS", Token.Name("__type" + h.TypeColumn)));
                    }
                o.AddRange(Join(items));
                i = end;
            }
            if (limit != null)
            {
                o.Add(Node.Leaf(Token.Word("LIMIT")));
                o.AddRange(limit);
            }
            return o;
        }

        List<Node> SelectItem(List<Node> item, bool hints)
        {
            string alias = null;
            List<Node> expr = item;
            if (item.Count > 2 && item[0].Kind == NodeKind.Leaf && (item[0].Tok.IsName || item[0].Tok.Kind == TokenKind.String) && item[1].IsSym("="))
            {
                alias = item[0].Tok.Text;
                expr = item.Skip(2).ToList();
            }
            else if (item.Count > 2 && item[item.Count - 2].IsWord("AS") && item[item.Count - 1].Kind == NodeKind.Leaf)
            {
                alias = item[item.Count - 1].Tok.Text;
                expr = item.Take(item.Count - 2).ToList();
            }
            else if (item.Count > 1)
            {
                Node last = item[item.Count - 1], prev = item[item.Count - 2];
                bool lastIsAlias = last.Kind == NodeKind.Leaf && (last.Tok.Kind == TokenKind.String || last.Tok.Kind == TokenKind.Quoted
                    || last.Tok.Kind == TokenKind.Word && !Keywords.Contains(last.Tok.Text));
                bool prevEndsExpr = prev.Kind != NodeKind.Leaf || prev.Tok.Kind == TokenKind.Number || prev.Tok.Kind == TokenKind.String
                    || prev.Tok.Kind == TokenKind.Variable || prev.Tok.IsName && !Keywords.Contains(prev.Tok.Text) || prev.IsWord("NULL");
                if (lastIsAlias && prevEndsExpr)
                {
                    alias = last.Tok.Text;
                    expr = item.Take(item.Count - 1).ToList();
                }
            }
            if (hints)
            {
                bool star = expr.Count > 0 && expr[expr.Count - 1].IsSym("*") && (expr.Count == 1 || expr[expr.Count - 2].IsSym("."));
                if (star) result.Hints = null;
                else if (result.Hints != null)
                {
                    var h = new Hint { Name = alias, Type = TypeOf(expr), Source = ColumnUnder(expr) };
                    bool columnRef = expr.All(n => n.Kind == NodeKind.Leaf && (n.Tok.IsName && !n.Tok.Is("NULL") || n.Tok.IsSymbol(".")));
                    if (alias == null && !columnRef) h.Name = "";
                    result.Hints.Add(h);
                }
            }
            if (alias == null) return expr;
            var o = new List<Node>(expr);
            o.Add(Node.Leaf(Token.Word("AS")));
            o.Add(Node.Leaf(Token.Name(alias)));
            return o;
        }

        static List<Node> ColumnUnder(List<Node> expr)
        {
            if (expr.Count > 0 && expr.All(n => n.Kind == NodeKind.Leaf && (n.Tok.IsName && !Keywords.Contains(n.Tok.Text) || n.Tok.IsSymbol("."))))
                return expr;
            if (expr.Count == 1 && expr[0].Kind == NodeKind.Paren) return ColumnUnder(expr[0].Kids);
            if (expr.Count == 1 && expr[0].Kind == NodeKind.Call && expr[0].Tok.IsAny("SUM", "MIN", "MAX", "AVG", "ISNULL", "ABS", "ROUND", "COALESCE"))
                return ColumnUnder(Split(expr[0].Kids)[0]);
            return null;
        }

        SqlType TypeOf(List<Node> expr)
        {
            if (expr.Count == 1 && expr[0].Kind == NodeKind.Leaf && expr[0].Tok.Kind == TokenKind.Variable)
            {
                string v = expr[0].Tok.Text;
                if (v == "@__identity") return SqlType.Identity;
                if (v == "@__rowcount" || v == "@__trancount") return SqlType.Int;
                return ctx.VariableType(v);
            }
            if (expr.Count == 1 && expr[0].Kind == NodeKind.Call)
            {
                string f = expr[0].Tok.Text.ToUpperInvariant();
                List<List<Node>> args = Split(expr[0].Kids);
                if (f == "CAST" && args.Count == 1)
                {
                    int a = args[0].FindIndex(n => n.IsWord("AS"));
                    if (a > 0) return CastType(args[0].Skip(a + 1).ToList());
                }
                if (f == "CONVERT" && args.Count >= 2) return CastType(args[0]);
                if (f == "GETDATE" || f == "DATEADD") return new SqlType("datetime", 0, 0);
                if (f == "COUNT" || f == "LEN" || f == "DATEDIFF" || f == "CHARINDEX" || f == "DATEPART") return SqlType.Int;
            }
            return null;
        }

        // ------------------------------------------------------------ functions

        static List<Node> Toks(params object[] parts)
        {
            var o = new List<Node>();
            foreach (object p in parts)
            {
                if (p is string) o.Add(Node.Leaf(((string)p).Length <= 2 && !char.IsLetter(((string)p)[0]) ? Token.Sym((string)p) : Token.Word((string)p)));
                else if (p is Token) o.Add(Node.Leaf((Token)p));
                else if (p is Node) o.Add((Node)p);
                else if (p is List<Node>) o.AddRange((List<Node>)p);
            }
            return o;
        }

        static Node Str(string s) { return Node.Leaf(Token.Str(s)); }

        static string PartName(List<Node> arg)
        {
            string s = arg.Count == 1 && arg[0].Kind == NodeKind.Leaf ? arg[0].Tok.Text : "";
            return s.ToLowerInvariant();
        }

        List<Node> Call(Node n)
        {
            string f = n.Tok.Text.ToUpperInvariant();
            List<List<Node>> raw = Split(n.Kids);
            if (raw.Count == 1 && raw[0].Count == 0) raw.Clear();
            // date parts are names, not expressions
            string part = (f == "DATEADD" || f == "DATEDIFF" || f == "DATEPART" || f == "DATENAME") && raw.Count > 0 ? PartName(raw[0]) : null;
            SqlType castType = null;
            if (f == "CAST" && raw.Count == 1)
            {
                int a = raw[0].FindIndex(x => x.IsWord("AS"));
                if (a > 0)
                {
                    castType = CastType(raw[0].Skip(a + 1).ToList());
                    raw[0] = raw[0].Take(a).ToList();
                }
            }
            if (f == "CONVERT" && raw.Count >= 2) castType = CastType(raw[0]);
            var args = raw.Select(a => Level(a, false)).ToList();
            switch (f)
            {
                case "ISNULL": return Toks(Node.Call("IFNULL", Join(args)));
                case "GETDATE": case "SYSDATETIME": return Toks(Node.Call("strftime", Toks(Str("%Y-%m-%d %H:%M:%f"), ",", Str("now"), ",", Str("localtime"))));
                case "GETUTCDATE": return Toks(Node.Call("strftime", Toks(Str("%Y-%m-%d %H:%M:%f"), ",", Str("now"))));
                case "LEN": return Toks(Node.Call("length", Toks(Node.Call("rtrim", args[0]))));
                // SQLite's length() counts characters in text. SQL Server's DATALENGTH counts
                // bytes, for example two per character of nvarchar.
                case "DATALENGTH": return Toks(Node.Call("length", args[0]));
                case "SUBSTRING": return Toks(Node.Call("substr", Join(args)));
                case "LEFT": return Toks(Node.Call("substr", Toks(args[0], ",", new Token(TokenKind.Number, "1", 0, 0), ",", args[1])));
                case "RIGHT": return Toks(Node.Call("tsql_right", Join(args)));
                case "CHARINDEX": return Toks(Node.Call("tsql_charindex", Join(args.Count == 2 ? new List<List<Node>> { args[0], args[1], Toks(new Token(TokenKind.Number, "1", 0, 0)) } : args)));
                case "DATEADD": return Toks(Node.Call("tsql_dateadd", Toks(Str(part), ",", args[1], ",", args[2])));
                case "DATEDIFF": return Toks(Node.Call("tsql_datediff", Toks(Str(part), ",", args[1], ",", args[2])));
                // DATENAME gives the same result as DATEPART here. In SQL Server, DATENAME returns
                // the part as a character string, such as the month's name.
                case "DATEPART": case "DATENAME": return Toks(Node.Call("tsql_datepart", Toks(Str(part), ",", args[1])));
                case "YEAR": case "MONTH": case "DAY": return Toks(Node.Call("tsql_datepart", Toks(Str(f.ToLowerInvariant()), ",", args[0])));
                case "NEWID": return Toks(Node.Call("tsql_newid", new List<Node>()));
                // IDENT_CURRENT ignores its table argument and returns the last identity of this
                // connection, as SCOPE_IDENTITY does. SQL Server returns the last identity of the
                // named table from any session.
                case "SCOPE_IDENTITY": case "IDENT_CURRENT": return Toks(Var("@__identity"));
                case "DB_NAME": return Toks(Str(ctx.CurrentDb));
                // Always 'dbo'. SQL Server returns the actual user or login.
                case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": case "CURRENT_USER": return Toks(Str("dbo"));
                case "ISNUMERIC": case "ISDATE": case "REPLICATE": case "CEILING": case "FLOOR": case "POWER": case "SQRT":
                    return Toks(Node.Call("tsql_" + f.ToLowerInvariant(), Join(args)));
                case "SPACE": return Toks(Node.Call("tsql_replicate", Toks(Str(" "), ",", args[0])));
                case "ASCII": return Toks(Node.Call("unicode", Join(args)));
                case "NCHAR": return Toks(Node.Call("char", Join(args)));
                case "COUNT_BIG": return Toks(Node.Call("count", Join(args)));
                // The third argument of ROUND is dropped. In SQL Server a nonzero third argument
                // truncates instead of rounding.
                case "ROUND": return Toks(Node.Call("round", Join(args.Take(2).ToList())));
                case "IIF": return Toks(new Node { Kind = NodeKind.Case, Kids = Toks("WHEN", args[0], "THEN", args[1], "ELSE", args[2]) });
                case "CONCAT":
                    {
                        var o = new List<Node>();
                        foreach (List<Node> a in args)
                        {
                            if (o.Count > 0) o.Add(Node.Leaf(Token.Sym("||")));
                            o.Add(Node.Call("IFNULL", Toks(a, ",", Str(""))));
                        }
                        return Toks(Node.Paren(o));
                    }
                case "OBJECT_ID": return ObjectId(args[0]);
                case "OBJECTPROPERTY":
                    {
                        string prop = PartName(args[1]);
                        // Any property other than IsProcedure or IsView is tested as "is a user
                        // table". SQL Server answers each property on its own terms.
                        string xtype = prop == "isprocedure" ? "P" : prop == "isview" ? "V" : "U";
                        return Toks(Node.Paren(Toks("SELECT", "CASE", "WHEN", "xtype", "=", Str(xtype), "THEN", new Token(TokenKind.Number, "1", 0, 0),
                            "ELSE", new Token(TokenKind.Number, "0", 0, 0), "END", "FROM", "sysobjects", "op_", "WHERE", "op_", ".", "id", "=", args[0])));
                    }
                case "CAST":
                case "CONVERT":
                    {
                        if (castType == null) throw new SqlError(243, "Type " + Render(Flatten(raw[0])) + " is not a defined system type.");
                        List<Node> value = f == "CAST" ? args[0] : args[1];
                        // The style argument of CONVERT is applied only when converting to a
                        // character type. SQL Server also uses it when converting a string to a
                        // date.
                        if (f == "CONVERT" && args.Count > 2 && castType.IsString)
                            value = Toks(Node.Call("tsql_convert", Toks(value, ",", args[2])));
                        return Cast(value, castType);
                    }
            }
            return Toks(new Node { Kind = NodeKind.Call, Tok = n.Tok, Kids = Join(args) });
        }

        /// <summary>The type of CAST/CONVERT; character types without a length have 30, as in SQL Server.</summary>
        static SqlType CastType(List<Node> type)
        {
            string text = Render(Flatten(type)).Replace(" ", "");
            SqlType t = SqlType.Parse(text);
            return t != null && (t.IsString || t.IsBinary) && !t.IsLong && text.IndexOf('(') < 0 ? new SqlType(t.Name, 30, 0) : t;
        }

        static List<Node> Cast(List<Node> value, SqlType t)
        {
            if (t.IsInteger) return Toks(Node.Call("CAST", Toks(value, "AS", "INTEGER")));
            // Decimal and money values are cast to REAL and rounded to the scale (money: 4
            // places). SQL Server keeps exact decimal arithmetic.
            if (t.IsDecimal)
                return Toks(Node.Call("round", Toks(Node.Call("CAST", Toks(value, "AS", "REAL")), ",", new Token(TokenKind.Number, (t.Name.EndsWith("money") ? 4 : t.Scale).ToString(CultureInfo.InvariantCulture), 0, 0))));
            if (t.IsFloat) return Toks(Node.Call("CAST", Toks(value, "AS", "REAL")));
            if (t.IsDate) return Toks(Node.Call("tsql_date", value));
            if (t.Name == "uniqueidentifier") return Toks(Node.Call("upper", value));
            if (t.IsString)
            {
                List<Node> s = Toks(Node.Call("tsql_text", value));
                if (t.Length > 0) s = Toks(Node.Call("substr", Toks(s, ",", new Token(TokenKind.Number, "1", 0, 0), ",", new Token(TokenKind.Number, t.Length.ToString(CultureInfo.InvariantCulture), 0, 0))));
                return s;
            }
            return value;
        }

        List<Node> ObjectId(List<Node> arg)
        {
            if (arg.Count == 1 && arg[0].Kind == NodeKind.Leaf && arg[0].Tok.Kind == TokenKind.String)
            {
                string s = arg[0].Tok.Text.Replace("[", "").Replace("]", "");
                string[] parts = s.Split('.');
                string name = parts[parts.Length - 1];
                if (parts.Length >= 3 && parts[0].Equals("tempdb", StringComparison.OrdinalIgnoreCase) || name.StartsWith("#"))
                    return Toks(Node.Paren(Toks("SELECT", "rowid", "FROM", "temp", ".", "sqlite_master", "WHERE", "name", "=", Str(name))));
                var o = new List<Token>();
                if (parts.Length >= 3 && parts[0].Length > 0) Qualified(o, parts[0], "sysobjects");
                else o.Add(Token.Word("sysobjects"));
                return Toks(Node.Paren(Toks("SELECT", "id", "FROM", o.Select(Node.Leaf).ToList(), "WHERE", "name", "=", Str(name))));
            }
            return Toks(Node.Paren(Toks("SELECT", "id", "FROM", "sysobjects", "WHERE", "name", "=", Node.Call("tsql_objname", arg))));
        }

        // ------------------------------------------------------------ string '+'

        static readonly string[] BinOps = { "+", "-", "*", "/", "%" };

        static bool IsOperandStart(Node n)
        {
            if (n.Kind != NodeKind.Leaf) return true;
            Token t = n.Tok;
            if (t.Kind == TokenKind.Number || t.Kind == TokenKind.String || t.Kind == TokenKind.Variable || t.Kind == TokenKind.Quoted) return true;
            return t.Kind == TokenKind.Word && (!Keywords.Contains(t.Text) || t.Is("NULL"));
        }

        static bool Operand(List<Node> nodes, ref int j, out List<Node> operand)
        {
            operand = new List<Node>();
            int k = j;
            while (k < nodes.Count && (nodes[k].IsSym("-") || nodes[k].IsSym("+") || nodes[k].IsSym("~"))) operand.Add(nodes[k++]);
            if (k >= nodes.Count || !IsOperandStart(nodes[k])) return false;
            operand.Add(nodes[k++]);
            if (operand[operand.Count - 1].Kind == NodeKind.Leaf && operand[operand.Count - 1].Tok.IsName)
                while (k + 1 < nodes.Count && nodes[k].IsSym(".") && (nodes[k + 1].Kind == NodeKind.Leaf && nodes[k + 1].Tok.IsName || nodes[k + 1].IsSym("*")))
                {
                    operand.Add(nodes[k]);
                    operand.Add(nodes[k + 1]);
                    k += 2;
                }
            j = k;
            return true;
        }

        static List<Node> Plus(List<Node> nodes)
        {
            if (!nodes.Any(n => n.IsSym("+"))) return nodes;
            var o = new List<Node>();
            int i = 0;
            while (i < nodes.Count)
            {
                int j = i;
                List<Node> first;
                bool afterOperand = o.Count > 0 && (IsOperandStart(o[o.Count - 1]) || o[o.Count - 1].IsSym(")"));
                if (afterOperand && (nodes[i].IsSym("-") || nodes[i].IsSym("+")) || !Operand(nodes, ref j, out first))
                {
                    o.Add(nodes[i++]);
                    continue;
                }
                var items = new List<List<Node>> { first };
                var ops = new List<string>();
                while (j < nodes.Count && nodes[j].Kind == NodeKind.Leaf && nodes[j].Tok.Kind == TokenKind.Symbol && BinOps.Contains(nodes[j].Tok.Text))
                {
                    int k = j + 1;
                    List<Node> next;
                    if (!Operand(nodes, ref k, out next)) break;
                    ops.Add(nodes[j].Tok.Text);
                    items.Add(next);
                    j = k;
                }
                if (!ops.Contains("+")) o.AddRange(nodes.GetRange(i, j - i));
                else
                {
                    // multiplicative terms first, then fold + and - from the left
                    var terms = new List<List<Node>> { new List<Node>(items[0]) };
                    var addOps = new List<string>();
                    for (int k = 0; k < ops.Count; k++)
                    {
                        if (ops[k] == "+" || ops[k] == "-") { addOps.Add(ops[k]); terms.Add(new List<Node>(items[k + 1])); }
                        else { terms[terms.Count - 1].Add(Node.Leaf(Token.Sym(ops[k]))); terms[terms.Count - 1].AddRange(items[k + 1]); }
                    }
                    List<Node> acc = terms[0];
                    for (int k = 0; k < addOps.Count; k++)
                    {
                        bool numeric = acc.Count == 1 && acc[0].Kind == NodeKind.Leaf && acc[0].Tok.Kind == TokenKind.Number
                            && terms[k + 1].Count == 1 && terms[k + 1][0].Kind == NodeKind.Leaf && terms[k + 1][0].Tok.Kind == TokenKind.Number;
                        if (addOps[k] == "+" && !numeric) acc = Toks(Node.Call("tsql_add", Toks(acc, ",", terms[k + 1])));
                        else acc = Toks(acc, addOps[k], terms[k + 1]);
                    }
                    o.AddRange(acc);
                }
                i = j;
            }
            return o;
        }

        // ------------------------------------------------------------ DDL

        /// <summary>Translates CREATE TABLE into SQLite; identity columns become INTEGER PRIMARY KEY AUTOINCREMENT.
        /// Returns the seed of the identity (or null).</summary>
        public static string CreateTable(List<Token> toks, ITranslateContext ctx, out long? seed, out string table, out bool temp)
        {
            List<string> dates;
            return CreateTable(toks, ctx, out seed, out table, out temp, out dates);
        }

        public static string CreateTable(List<Token> toks, ITranslateContext ctx, out long? seed, out string table, out bool temp, out List<string> dates)
        {
            dates = new List<string>();
            var tr = new Translator(ctx);
            toks = tr.Names(toks);
            int p = 2;
            List<Token> name;
            string alias;
            TableRef(toks, ref p, out name, out alias);
            table = name[name.Count - 1].Text;
            temp = table.StartsWith("#");
            if (p >= toks.Count || !toks[p].IsSymbol("(")) throw new SqlError(102, "Incorrect syntax near '" + table + "'.");
            int i = p + 1;
            List<Node> inner = Build(toks, ref i, ")");
            var cols = new List<string>();
            var constraints = new List<string>();
            string identity = null, pkColumn = null;
            seed = null;
            foreach (List<Node> def in Split(inner))
            {
                List<Token> d = Flatten(def);
                if (d.Count == 0) continue;
                int k = 0;
                if (d[0].Is("CONSTRAINT")) k = 2;
                if (d[k].IsAny("PRIMARY", "UNIQUE", "FOREIGN", "CHECK"))
                {
                    // CHECK constraints are dropped, so they are never enforced. SQL Server
                    // enforces them.
                    if (d[k].Is("CHECK")) continue;
                    var c = d.Skip(k).Where(x => !x.IsAny("CLUSTERED", "NONCLUSTERED")).ToList();
                    int close = c.FindIndex(x => x.IsSymbol(")"));
                    if (!d[k].Is("FOREIGN") && close > 0) c = c.Take(close + 1).Where(x => !x.IsAny("ASC", "DESC")).ToList();
                    else if (d[k].Is("FOREIGN")) { int on = c.FindIndex(x => x.Is("ON")); if (on > 0) c = c.Take(on).ToList(); }
                    constraints.Add(Render(c));
                    continue;
                }
                string col = d[0].Text;
                int q = 1;
                SqlType type = SqlType.Read(d, ref q);
                var sb = new StringBuilder(Token.Quote(col) + " ");
                bool isIdentity = false, notNull = false;
                string extra = "";
                while (q < d.Count)
                {
                    Token t = d[q];
                    if (t.Is("IDENTITY"))
                    {
                        isIdentity = true;
                        q++;
                        if (q < d.Count && d[q].IsSymbol("("))
                        {
                            long s;
                            // Only the identity seed is read. The increment is ignored, whereas
                            // SQL Server steps by it.
                            if (long.TryParse(d[q + 1].Text, out s)) seed = s;
                            while (q < d.Count && !d[q].IsSymbol(")")) q++;
                            q++;
                        }
                        continue;
                    }
                    if (t.Is("NOT") && q + 1 < d.Count && d[q + 1].Is("NULL")) { notNull = true; q += 2; continue; }
                    if (t.Is("CONSTRAINT")) { q += 2; continue; }
                    if (t.Is("DEFAULT"))
                    {
                        q++;
                        int st = q, depth = 0;
                        if (q < d.Count && d[q].Is("NULL")) q++;
                        else while (q < d.Count && (depth > 0 || !(d[q].IsAny("NOT", "NULL", "CONSTRAINT", "PRIMARY", "UNIQUE", "IDENTITY", "CHECK", "REFERENCES", "COLLATE"))))
                        {
                            if (d[q].IsSymbol("(")) depth++;
                            if (d[q].IsSymbol(")")) depth--;
                            q++;
                        }
                        extra += " DEFAULT (" + Expression(d.GetRange(st, q - st), ctx) + ")";
                        continue;
                    }
                    if (t.Is("PRIMARY")) { pkColumn = col; q += 2; while (q < d.Count && d[q].IsAny("CLUSTERED", "NONCLUSTERED")) q++; continue; }
                    if (t.Is("UNIQUE")) { extra += " UNIQUE"; q++; while (q < d.Count && d[q].IsAny("CLUSTERED", "NONCLUSTERED")) q++; continue; }
                    // Column-level CHECK and REFERENCES clauses are skipped entirely. In SQL
                    // Server they are enforced.
                    if (t.Is("CHECK") || t.Is("REFERENCES"))
                    {
                        q++;
                        while (q < d.Count && !d[q].IsSymbol("(")) q++;
                        int depth = 0;
                        do
                        {
                            if (d[q].IsSymbol("(")) depth++;
                            if (d[q].IsSymbol(")")) depth--;
                            q++;
                        }
                        while (q < d.Count && depth > 0);
                        continue;
                    }
                    q++;
                }
                if (isIdentity)
                {
                    identity = col;
                    sb.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
                }
                else sb.Append(type.StorageType());
                if (type.IsDate) dates.Add(col);
                if (notNull) sb.Append(" NOT NULL");
                sb.Append(extra);
                if (type.IsString) sb.Append(" COLLATE NOCASE");
                if (type.IsDate) sb.Append(" COLLATE tsql_datetime");
                cols.Add(sb.ToString());
            }
            if (pkColumn != null)
            {
                if (identity == null) cols[cols.FindIndex(c => c.StartsWith(Token.Quote(pkColumn) + " "))] += " PRIMARY KEY";
                else if (!pkColumn.Equals(identity, StringComparison.OrdinalIgnoreCase)) cols[cols.FindIndex(c => c.StartsWith(Token.Quote(pkColumn) + " "))] += " UNIQUE";
            }
            for (int k = 0; k < constraints.Count; k++)
            {
                string c = constraints[k];
                if (identity != null && c.StartsWith("PRIMARY", StringComparison.OrdinalIgnoreCase))
                {
                    if (c.Replace(" ", "").Equals("PRIMARYKEY(" + Token.Quote(identity) + ")", StringComparison.OrdinalIgnoreCase)
                        || c.Replace(" ", "").Equals("PRIMARYKEY(" + identity + ")", StringComparison.OrdinalIgnoreCase)) continue;
                    c = "UNIQUE" + c.Substring(c.IndexOf('('));
                }
                cols.Add(c);
            }
            string head = temp ? "CREATE TEMP TABLE " : "CREATE TABLE ";
            return head + Render(name) + " (" + string.Join(", ", cols) + ")";
        }

        /// <summary>ALTER TABLE t ADD col type ... -> one ALTER TABLE ADD COLUMN per column; other ALTERs -> null.</summary>
        public static List<string> AlterTable(List<Token> toks, ITranslateContext ctx)
        {
            var tr = new Translator(ctx);
            toks = tr.Names(toks);
            int p = 2;
            List<Token> name;
            string alias;
            TableRef(toks, ref p, out name, out alias);
            var o = new List<string>();
            if (p < toks.Count && toks[p].Is("ADD") && p + 1 < toks.Count && !toks[p + 1].IsAny("CONSTRAINT", "PRIMARY", "FOREIGN", "UNIQUE", "CHECK", "DEFAULT"))
            {
                var fake = new List<Token> { Token.Word("CREATE"), Token.Word("TABLE"), Token.Name("x"), Token.Sym("(") };
                fake.AddRange(toks.Skip(p + 1));
                fake.Add(Token.Sym(")"));
                long? seed;
                string t;
                bool temp;
                string created = CreateTable(fake, ctx, out seed, out t, out temp);
                string inner = created.Substring(created.IndexOf('(') + 1);
                inner = inner.Substring(0, inner.Length - 1);
                foreach (string col in SplitTop(inner)) o.Add("ALTER TABLE " + Render(name) + " ADD COLUMN " + col.Replace(" PRIMARY KEY", ""));
            }
            else if (p + 1 < toks.Count && toks[p].Is("DROP") && toks[p + 1].Is("COLUMN"))
                foreach (Token c in toks.Skip(p + 2).Where(x => x.IsName)) o.Add("ALTER TABLE " + Render(name) + " DROP COLUMN " + c.Sql());
            return o;
        }

        static List<string> SplitTop(string s)
        {
            var parts = new List<string>();
            int depth = 0, start = 0;
            bool quote = false;
            for (int i = 0; i < s.Length; i++)
            {
                char c = s[i];
                if (c == '\'' || c == '"') quote = !quote;
                else if (!quote && c == '(') depth++;
                else if (!quote && c == ')') depth--;
                else if (!quote && depth == 0 && c == ',') { parts.Add(s.Substring(start, i - start).Trim()); start = i + 1; }
            }
            parts.Add(s.Substring(start).Trim());
            return parts;
        }

        /// <summary>CREATE [UNIQUE] [NON]CLUSTERED INDEX i ON t (cols) ... -> SQLite (index names get the table prefix).</summary>
        public static string CreateIndex(List<Token> toks, ITranslateContext ctx)
        {
            var tr = new Translator(ctx);
            toks = tr.Names(toks).Where(t => !t.IsAny("CLUSTERED", "NONCLUSTERED")).ToList();
            bool unique = toks[1].Is("UNIQUE");
            int p = unique ? 3 : 2;
            string index = toks[p].Text;
            int on = p + 1;
            p = on + 1;
            List<Token> name;
            string alias;
            TableRef(toks, ref p, out name, out alias);
            int close = toks.FindIndex(p, t => t.IsSymbol(")"));
            var cols = toks.GetRange(p, close - p + 1);
            string schema = name.Count == 3 ? name[0].Sql() + "." : "";
            return "CREATE " + (unique ? "UNIQUE " : "") + "INDEX IF NOT EXISTS " + schema + Token.Quote(name[name.Count - 1].Text + "_" + index) + " ON " + name[name.Count - 1].Sql() + " " + Render(cols);
        }

        /// <summary>CREATE|ALTER VIEW name [(cols)] AS select -> SQLite CREATE VIEW.</summary>
        public static string CreateView(List<Token> toks, ITranslateContext ctx, out string view)
        {
            var tr = new Translator(ctx);
            int a = toks.FindIndex(t => t.Is("AS"));
            List<Token> head = tr.Names(toks.Take(a).ToList());
            int p = 2;
            List<Token> name;
            string alias;
            TableRef(head, ref p, out name, out alias);
            view = name[name.Count - 1].Text;
            Translation body = Translate(toks.Skip(a + 1).ToList(), ctx, false);
            return "CREATE VIEW " + Render(name) + " " + Render(head.Skip(p).ToList()) + " AS " + body.Sql;
        }
    }
}
