// Stand-in for SQL Server: one client session. Runs batches and procedures statement by
// statement on SQLite: control flow, variables, procedure calls and transactions here, plain SQL
// statements translated by Translator.
using System;
using System.Collections.Generic;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    /// <summary>Where results, messages and state changes of a session go (TDS, or osql's text output).</summary>
    interface IResultSink
    {
        void ResultSet(List<Column> cols, List<object[]> rows, bool count);
        void RowCount(ushort curCmd, long count);
        void Message(bool error, int number, byte cls, string text);
        void Database(string newDb, string oldDb);
        void Transaction(byte type, long newId, long oldId);
    }

    sealed class Variable
    {
        public SqlType Type;
        public object Value;
    }

    sealed class Frame
    {
        public readonly Dictionary<string, Variable> Vars = new Dictionary<string, Variable>();
        public int? Return;
    }

    /// <summary>An argument of a procedure call (RPC or EXEC).</summary>
    sealed class ProcArg
    {
        public string Name;       // as the caller wrote it, or null when positional
        public object Value;
        public SqlType Type;      // type the caller sent (RPC), or null
        public bool Output;
        public bool Default;      // "not supplied": the procedure default applies
        public object OutValue;
        public SqlType OutType;
    }

    enum Flow { Next, Break, Continue, Return }

    sealed class Session : ITranslateContext, IDisposable
    {
        public readonly string User;
        public string Database;
        public IResultSink Sink;
        public bool NoCount;
        public object Identity;
        public long RowCount;
        public int TranCount;
        public int Line;
        readonly Dictionary<string, SqliteConnection> conns = new Dictionary<string, SqliteConnection>();
        readonly Dictionary<SqliteConnection, HashSet<string>> attached = new Dictionary<SqliteConnection, HashSet<string>>();
        SqliteConnection tranConn;
        bool tranPending;
        long tranId;
        static long nextTran;
        Frame frame;

        public Session(string user, string database, IResultSink sink)
        {
            User = user;
            Database = Catalog.Canonical(database) ?? "master";
            Sink = sink;
        }

        public string CurrentDb { get { return Database; } }

        public Procedure Function(string name)
        {
            return Catalog.LoadProcedure(Conn, "main", name, "FN");
        }

        public SqlType VariableType(string name)
        {
            Variable v;
            return frame != null && frame.Vars.TryGetValue(name, out v) ? v.Type : null;
        }

        SqliteConnection Conn { get { return ConnFor(Database); } }

        SqliteConnection ConnFor(string db)
        {
            string key = db.ToLowerInvariant();
            SqliteConnection c;
            if (!conns.TryGetValue(key, out c))
            {
                c = Catalog.Open(db);
                conns[key] = c;
                attached[c] = new HashSet<string>();
            }
            // As on SQL Server, a transaction locks nothing until its first statement runs.
            if (c == tranConn && tranPending)
            {
                tranPending = false;
                Catalog.Exec(c, "BEGIN IMMEDIATE");
            }
            return c;
        }

        public void Dispose()
        {
            foreach (SqliteConnection c in conns.Values) c.Dispose();
            conns.Clear();
            attached.Clear();
            TranCount = 0;
            tranPending = false;
        }

        /// <summary>Back to the state of a fresh login (a pooled connection being reused).</summary>
        public void Reset(string database)
        {
            Dispose();
            Database = Catalog.Canonical(database) ?? "master";
            NoCount = false;
            Identity = null;
        }

        public void Use(string db)
        {
            string canon = Catalog.Canonical(db);
            if (canon == null) throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            string old = Database;
            Database = canon;
            Sink.Database(canon, old);
        }

        // ------------------------------------------------------------ transactions

        public void Begin()
        {
            if (TranCount == 0)
            {
                tranConn = Conn;
                tranPending = true;
                tranId = System.Threading.Interlocked.Increment(ref nextTran);
                Sink.Transaction(8, tranId, 0);
            }
            TranCount++;
        }

        public void Commit()
        {
            if (TranCount == 0) throw new SqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            if (--TranCount > 0) return;
            if (tranPending) tranPending = false;
            else Catalog.Exec(tranConn, "COMMIT");
            Sink.Transaction(9, 0, tranId);
        }

        public void Rollback()
        {
            if (TranCount == 0) throw new SqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
            TranCount = 0;
            if (tranPending) tranPending = false;
            else Catalog.Exec(tranConn, "ROLLBACK");
            Sink.Transaction(10, 0, tranId);
        }

        // ------------------------------------------------------------ batches and statements

        public void ExecuteBatch(string sql)
        {
            Run(Parser.ParseBatch(sql), new Frame());
        }

        Flow Run(List<Stmt> list, Frame f)
        {
            foreach (Stmt s in list)
            {
                Flow r = Exec(s, f);
                if (r != Flow.Next) return r;
            }
            return Flow.Next;
        }

        Flow Exec(Stmt s, Frame f)
        {
            frame = f;
            Line = s.Line;
            if (s is Block) return Run(((Block)s).Body, f);
            var ifs = s as IfStmt;
            if (ifs != null)
            {
                if (Truth(ifs.Cond)) return Exec(ifs.Then, f);
                return ifs.Else != null ? Exec(ifs.Else, f) : Flow.Next;
            }
            var ws = s as WhileStmt;
            if (ws != null)
            {
                while (Truth(ws.Cond))
                {
                    Flow r = Exec(ws.Body, f);
                    if (r == Flow.Break) break;
                    if (r == Flow.Return) return r;
                }
                return Flow.Next;
            }
            var ds = s as DeclareStmt;
            if (ds != null)
            {
                foreach (Param p in ds.Vars)
                {
                    if (f.Vars.ContainsKey(p.Name)) throw new SqlError(134, "The variable name '" + p.DeclaredName + "' has already been declared. Variable names must be unique within a query batch or stored procedure.");
                    f.Vars[p.Name] = new Variable { Type = p.Type, Value = p.Default == null ? null : p.Type.Coerce(Eval(p.Default)) };
                }
                return Flow.Next;
            }
            var sv = s as SetVarStmt;
            if (sv != null)
            {
                Variable v = Var(f, sv.Var);
                List<Token> expr = sv.Expr;
                if (sv.Op != "=")
                {
                    expr = new List<Token> { new Token(TokenKind.Variable, sv.Var, 0, 0), Token.Sym(sv.Op.Substring(0, 1)), Token.Sym("(") };
                    expr.AddRange(sv.Expr);
                    expr.Add(Token.Sym(")"));
                }
                v.Value = v.Type.Coerce(Eval(expr));
                return Flow.Next;
            }
            var so = s as SetOptionStmt;
            if (so != null)
            {
                if (so.Option == "NOCOUNT") NoCount = so.Value.Count > 0 && so.Value[0].Is("ON");
                return Flow.Next;
            }
            var sa = s as SelectAssignStmt;
            if (sa != null)
            {
                var toks = new List<Token> { Token.Word("SELECT") };
                toks.AddRange(sa.Prefix);
                for (int i = 0; i < sa.Exprs.Count; i++)
                {
                    if (i > 0) toks.Add(Token.Sym(","));
                    toks.AddRange(sa.Exprs[i]);
                }
                toks.AddRange(sa.Rest);
                List<Column> cols;
                List<object[]> rows = Query(Translator.Translate(toks, this), out cols);
                if (rows.Count > 0)
                    for (int i = 0; i < sa.Vars.Count; i++)
                    {
                        Variable v = Var(f, sa.Vars[i]);
                        v.Value = v.Type.Coerce(rows[rows.Count - 1][i]);
                    }
                RowCount = rows.Count;
                return Flow.Next;
            }
            var rs = s as ReturnStmt;
            if (rs != null)
            {
                f.Return = rs.Expr.Count == 0 ? 0 : (int)SqlType.ToInt64(Eval(rs.Expr) ?? 0L, "int");
                return Flow.Return;
            }
            var js = s as JumpStmt;
            if (js != null) return js.Break ? Flow.Break : Flow.Continue;
            var us = s as UseStmt;
            if (us != null) { Use(us.Db); return Flow.Next; }
            var ts = s as TranStmt;
            if (ts != null)
            {
                if (ts.Kind == "BEGIN") Begin();
                else if (ts.Kind == "COMMIT") Commit();
                else if (ts.Kind == "ROLLBACK") Rollback();
                return Flow.Next;
            }
            var ps = s as PrintStmt;
            if (ps != null) { Sink.Message(false, 0, 0, SqlType.ToText(Eval(ps.Expr))); return Flow.Next; }
            var rais = s as RaiseStmt;
            if (rais != null) { RaiseError(rais); return Flow.Next; }
            var cp = s as CreateProcStmt;
            if (cp != null)
            {
                Procedure parsed = Parser.ParseProcedure(cp.Proc.Text);
                Catalog.SaveProcedure(Conn, "main", parsed, cp.Alter, cp.Function ? "FN" : "P");
                return Flow.Next;
            }
            var es = s as ExecStmt;
            if (es != null) { ExecProc(es, f); return Flow.Next; }
            ExecSql(((SqlStmt)s).Tokens);
            return Flow.Next;
        }

        static Variable Var(Frame f, string name)
        {
            Variable v;
            if (!f.Vars.TryGetValue(name, out v)) throw new SqlError(137, "Must declare the scalar variable \"" + name + "\".");
            return v;
        }

        void RaiseError(RaiseStmt r)
        {
            var vals = r.Args.Select(a => Eval(a)).ToList();
            string msg = vals[0] is long ? "Error " + vals[0] : SqlType.ToText(vals[0]);
            int arg = 3;
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < msg.Length; i++)
            {
                if (msg[i] == '%' && i + 1 < msg.Length && "sdiu".IndexOf(msg[i + 1]) >= 0)
                {
                    sb.Append(arg < vals.Count ? SqlType.ToText(vals[arg++]) : "(null)");
                    i++;
                }
                else sb.Append(msg[i]);
            }
            long sev = vals.Count > 1 ? SqlType.ToInt64(vals[1] ?? 16L, "int") : 16;
            Sink.Message(sev > 10, vals[0] is long ? (int)(long)vals[0] : 50000, (byte)Math.Min(sev, 25), sb.ToString());
        }

        // ------------------------------------------------------------ expressions

        object Eval(List<Token> expr)
        {
            var toks = new List<Token> { Token.Word("SELECT") };
            toks.AddRange(expr);
            List<Column> cols;
            List<object[]> rows = Query(Translator.Translate(toks, this), out cols);
            return rows.Count == 0 ? null : rows[0][0];
        }

        bool Truth(List<Token> cond)
        {
            var toks = new List<Token> { Token.Word("CASE"), Token.Word("WHEN") };
            toks.AddRange(cond);
            toks.AddRange(new[] { Token.Word("THEN"), new Token(TokenKind.Number, "1", 0, 0), Token.Word("ELSE"), new Token(TokenKind.Number, "0", 0, 0), Token.Word("END") });
            object v = Eval(toks);
            return v is long && (long)v == 1;
        }

        // ------------------------------------------------------------ SQL statements

        SqliteCommand Prepare(Translation tr)
        {
            SqliteConnection c = Conn;
            foreach (string db in tr.Attach)
            {
                string schema = db.ToLowerInvariant();
                if (attached[c].Contains(schema)) continue;
                Catalog.Scalar(c, "ATTACH DATABASE @a0 AS " + Token.Quote(schema), Catalog.PathOf(db));
                attached[c].Add(schema);
            }
            if (tr.SysDatabases) Catalog.RefreshSysDatabases(c);
            var cmd = c.CreateCommand();
            cmd.CommandText = tr.Sql;
            if (Program.Trace) Console.Error.WriteLine("sql: " + tr.Sql);
            foreach (string p in tr.Params)
            {
                object v;
                if (p == "@__identity") v = Identity;
                else if (p == "@__rowcount") v = RowCount;
                else if (p == "@__trancount") v = (long)TranCount;
                else v = Var(frame ?? new Frame(), p).Value;
                cmd.Parameters.Add(new SqliteParameter(p, v ?? DBNull.Value));
            }
            return cmd;
        }

        static object Raw(SqliteDataReader r, int i)
        {
            try { return SqlType.Canon(r.GetValue(i)); }
            catch (Exception) { }
            try { return r.GetInt64(i); }
            catch (Exception) { }
            try { return r.GetDouble(i); }
            catch (Exception) { }
            try { return r.GetString(i); }
            catch (Exception) { return null; }
        }

        List<object[]> Query(Translation tr, out List<Column> cols)
        {
            var rows = new List<object[]>();
            cols = new List<Column>();
            try
            {
                using (SqliteCommand cmd = Prepare(tr))
                using (SqliteDataReader r = cmd.ExecuteReader())
                {
                    int n = r.FieldCount - tr.Extra, all = r.FieldCount;
                    var decl = new SqlType[all];
                    bool first = true;
                    while (r.Read())
                    {
                        if (first) { for (int i = 0; i < all; i++) decl[i] = DeclType(r, i); first = false; }
                        var row = new object[n];
                        for (int i = 0; i < n; i++) row[i] = Raw(r, i);
                        rows.Add(row);
                    }
                    if (first) for (int i = 0; i < all; i++) decl[i] = DeclType(r, i);
                    for (int i = 0; i < n; i++)
                    {
                        Hint h = tr.Hints != null && i < tr.Hints.Count ? tr.Hints[i] : null;
                        SqlType t = decl[i] ?? (h != null ? h.Type ?? (h.TypeColumn >= 0 ? decl[n + h.TypeColumn] : null) : null) ?? SqlType.Infer(rows.Select(x => x[i]));
                        var c = new Column(h != null && h.Name != null ? h.Name : r.GetName(i), t);
                        c.Measure(rows.Select(x => x[i]));
                        cols.Add(c);
                    }
                }
            }
            catch (SqliteException e)
            {
                throw Map(e);
            }
            return rows;
        }

        static SqlType DeclType(SqliteDataReader r, int i)
        {
            try
            {
                string d = r.GetDataTypeName(i);
                if (string.IsNullOrEmpty(d) || d.Equals("TEXT", StringComparison.OrdinalIgnoreCase) || d.Equals("REAL", StringComparison.OrdinalIgnoreCase)) return null;
                return SqlType.Parse(d);
            }
            catch (Exception)
            {
                return null;
            }
        }

        long NonQuery(Translation tr)
        {
            try
            {
                using (SqliteCommand cmd = Prepare(tr)) return cmd.ExecuteNonQuery();
            }
            catch (SqliteException e)
            {
                throw Map(e);
            }
        }

        public static Exception Map(SqliteException e)
        {
            SqlError inner = Functions.TakeError();
            if (inner != null) return inner;
            string m = e.Message;
            int nl = m.LastIndexOf('\n');
            if (nl >= 0) m = m.Substring(nl + 1);
            Func<string, string> after = prefix => m.Substring(prefix.Length).Trim();
            if (m.StartsWith("no such table: ")) return new SqlError(208, "Invalid object name '" + after("no such table: ") + "'.");
            if (m.StartsWith("no such column: ")) return new SqlError(207, "Invalid column name '" + after("no such column: ") + "'.");
            if (m.StartsWith("no such function: ")) return new SqlError(195, "'" + after("no such function: ") + "' is not a recognized built-in function name.");
            if (m.StartsWith("UNIQUE constraint failed: ") || m.StartsWith("PRIMARY KEY must be unique"))
            {
                string t = after("UNIQUE constraint failed: ").Split('.')[0];
                return new SqlError(2627, 14, 1, "Violation of PRIMARY KEY constraint 'PK_" + t + "'. Cannot insert duplicate key in object 'dbo." + t + "'.");
            }
            if (m.StartsWith("NOT NULL constraint failed: "))
            {
                string[] tc = after("NOT NULL constraint failed: ").Split('.');
                return new SqlError(515, "Cannot insert the value NULL into column '" + tc[tc.Length - 1] + "', table '" + tc[0] + "'; column does not allow nulls. INSERT fails.");
            }
            if (m.Contains("already exists")) return new SqlError(2714, "There is already an object named '" + m.Split(' ')[1] + "' in the database.");
            if (m.StartsWith("near \"")) return new SqlError(102, "Incorrect syntax near '" + m.Substring(6, m.IndexOf('"', 6) - 6) + "'.");
            if (m.Contains("database is locked")) return new SqlError(1222, "Lock request time out period exceeded.");
            return new SqlError(50000, m);
        }

        static ushort CurCmd(Token first)
        {
            return first.Is("INSERT") ? TdsWriter.CmdInsert : first.Is("UPDATE") ? TdsWriter.CmdUpdate : first.Is("DELETE") || first.Is("TRUNCATE") ? TdsWriter.CmdDelete : TdsWriter.CmdSelect;
        }

        void ExecSql(List<Token> t)
        {
            Token first = t[0];
            string kw = first.Text.ToUpperInvariant();
            string second = t.Count > 1 ? t[1].Text.ToUpperInvariant() : "";
            if ((kw == "CREATE" || kw == "ALTER") && (second == "UNIQUE" || second == "CLUSTERED" || second == "NONCLUSTERED" || second == "INDEX"))
            {
                if (kw == "CREATE") Ddl(Translator.CreateIndex(t, this));
                return;
            }
            switch (kw + " " + second)
            {
                case "CREATE DATABASE":
                    Catalog.Create(t[2].Text);
                    return;
                case "DROP DATABASE":
                    Catalog.Drop(t[2].Text);
                    return;
                case "CREATE TABLE":
                    {
                        long? seed;
                        string table;
                        bool temp;
                        List<string> dates;
                        Ddl(Translator.CreateTable(t, this, out seed, out table, out temp, out dates));
                        if (dates.Count > 0)
                        {
                            // datetime columns hold 'yyyy-MM-dd[ HH:mm:ss.fff]' whatever text a caller sends, as SQL Server converts it
                            string q = Token.Quote(table), set = string.Join(", ", dates.Select(d => Token.Quote(d) + " = tsql_date(" + Token.Quote(d) + ")"));
                            string when = string.Join(" OR ", dates.Select(d => "NEW." + Token.Quote(d) + " COLLATE BINARY IS NOT tsql_date(NEW." + Token.Quote(d) + ")"));
                            foreach (string ev in new[] { "INSERT", "UPDATE" })
                                Ddl("CREATE " + (temp ? "TEMP " : "") + "TRIGGER " + Token.Quote(table + "__dates_" + ev.ToLowerInvariant()) + " AFTER " + ev + " ON " + q
                                    + " FOR EACH ROW WHEN " + when + " BEGIN UPDATE " + q + " SET " + set + " WHERE rowid = NEW.rowid; END");
                        }
                        if (seed.HasValue && seed.Value != 1)
                            Catalog.Scalar(Conn, "INSERT INTO " + (temp ? "temp." : "") + "sqlite_sequence (name, seq) VALUES (@a0, @a1)", table, seed.Value - 1);
                        return;
                    }
                case "ALTER TABLE":
                    foreach (string sql in Translator.AlterTable(t, this)) Ddl(sql);
                    return;
                case "CREATE VIEW":
                case "ALTER VIEW":
                    {
                        string view;
                        string sql = Translator.CreateView(t, this, out view);
                        if (kw == "ALTER") Ddl("DROP VIEW IF EXISTS " + Token.Quote(view));
                        Ddl(sql);
                        return;
                    }
                case "DROP TABLE":
                case "DROP VIEW":
                case "DROP INDEX":
                    {
                        var names = t.Skip(2).ToList();
                        bool ifExists = names.Count > 1 && names[0].Is("IF") && names[1].Is("EXISTS");
                        if (ifExists) names = names.Skip(2).ToList();
                        foreach (List<Token> name in Parser.SplitCommas(names))
                        {
                            var tr = Translator.Translate(name, this);
                            if (second == "INDEX")
                            {
                                string[] parts = tr.Sql.Replace(" ", "").Replace("\"", "").Split('.');
                                Ddl("DROP INDEX IF EXISTS " + Token.Quote(parts.Length > 1 ? parts[parts.Length - 2] + "_" + parts[parts.Length - 1] : parts[0]));
                                continue;
                            }
                            bool temp = name.Count == 1 && name[0].Text.StartsWith("#");
                            Ddl("DROP " + second + (ifExists ? " IF EXISTS " : " ") + (temp ? "temp." : "") + tr.Sql);
                        }
                        return;
                    }
                case "DROP PROC":
                case "DROP PROCEDURE":
                    foreach (List<Token> name in Parser.SplitCommas(t.Skip(2).ToList()))
                        Catalog.DropProcedure(Conn, "main", name[name.Count - 1].Text);
                    return;
                case "DROP FUNCTION":
                    foreach (List<Token> name in Parser.SplitCommas(t.Skip(2).ToList()))
                        Catalog.DropProcedure(Conn, "main", name[name.Count - 1].Text, "FN");
                    return;
                case "DROP TRIGGER":
                    return;
            }
            if (kw == "GRANT" || kw == "DENY" || kw == "REVOKE" || kw == "CHECKPOINT") return;
            if (kw == "CREATE" || kw == "ALTER" || kw == "DROP" || kw == "OPEN" || kw == "FETCH" || kw == "CLOSE" || kw == "DEALLOCATE" || kw == "GOTO" || kw == "WAITFOR")
                throw new SqlError(102, "The stand-in does not support '" + kw + " " + second + "'.");
            if (kw != "SELECT" && kw != "WITH" && kw != "INSERT" && kw != "UPDATE" && kw != "DELETE" && kw != "TRUNCATE")
                throw new SqlError(102, "Incorrect syntax near '" + first.Text + "'.");
            Translation tr2 = Translator.Translate(t, this);
            if ((kw == "SELECT" || kw == "WITH") && !tr2.Sql.StartsWith("CREATE"))
            {
                List<Column> cols;
                List<object[]> rows = Query(tr2, out cols);
                RowCount = rows.Count;
                Sink.ResultSet(cols, rows, !NoCount);
                return;
            }
            long n = NonQuery(tr2);
            if (tr2.Sql.StartsWith("CREATE")) { Catalog.Sync(Conn, "main"); return; }
            RowCount = n;
            if (kw == "INSERT" && n > 0 && tr2.Target != null)
            {
                string schema = tr2.Target.StartsWith("#") ? "temp" : tr2.TargetSchema ?? "main";
                if (Catalog.Scalar(Conn, "SELECT 1 FROM " + Token.Quote(schema) + ".sqlite_master WHERE type = 'table' AND name = @a0 COLLATE NOCASE AND sql LIKE '%AUTOINCREMENT%'", tr2.Target) != null)
                    Identity = Catalog.Scalar(Conn, "SELECT last_insert_rowid()");
            }
            if (!NoCount) Sink.RowCount(CurCmd(first), n);
        }

        void Ddl(string sql)
        {
            try
            {
                Catalog.Exec(Conn, sql);
                Catalog.Sync(Conn, "main");
            }
            catch (SqliteException e)
            {
                throw Map(e);
            }
        }

        // ------------------------------------------------------------ procedures

        void ExecProc(ExecStmt es, Frame f)
        {
            if (es.Dynamic != null)
            {
                string sql = SqlType.ToText(Eval(es.Dynamic));
                Run(Parser.ParseBatch(sql), new Frame());
                frame = f;
                return;
            }
            var args = new List<ProcArg>();
            foreach (Arg a in es.Args)
            {
                var pa = new ProcArg { Name = a.Name, Output = a.Output };
                if (a.Expr.Count == 1 && a.Expr[0].Is("DEFAULT")) pa.Default = true;
                else pa.Value = Eval(a.Expr);
                args.Add(pa);
            }
            string name = string.Concat(es.Proc.Select(x => x.IsSymbol(".") ? "." : Token.Quote(x.Text)));
            int status = Call(name, args);
            frame = f;
            for (int i = 0; i < args.Count; i++)
                if (args[i].Output && es.Args[i].Expr.Count == 1 && es.Args[i].Expr[0].Kind == TokenKind.Variable)
                {
                    Variable v = Var(f, es.Args[i].Expr[0].Text.ToLowerInvariant());
                    v.Value = v.Type.Coerce(args[i].OutValue);
                }
            if (es.ResultVar != null) Var(f, es.ResultVar).Value = (long)status;
        }

        /// <summary>Splits "db.dbo.name", "[db]..name", "dbo.name" into database and name.</summary>
        static void SplitName(string raw, out string db, out string name)
        {
            var parts = new List<string> { "" };
            foreach (Token t in Lexer.Lex(raw))
            {
                if (t.IsSymbol(".")) parts.Add("");
                else if (t.IsSymbol(";")) break;
                else if (t.IsName) parts[parts.Count - 1] = t.Text;
            }
            name = parts[parts.Count - 1];
            db = parts.Count >= 3 ? parts[parts.Count - 3] : null;
            if (db == "") db = null;
        }

        static string Norm(string name)
        {
            name = name.Trim().ToLowerInvariant();
            return name.StartsWith("@") ? name : "@" + name;
        }

        /// <summary>Runs a procedure (built-in or stored) and returns its RETURN value; output
        /// arguments get OutValue and OutType.</summary>
        public int Call(string rawName, List<ProcArg> args)
        {
            string db, name;
            SplitName(rawName, out db, out name);
            switch (name.ToLowerInvariant())
            {
                case "sp_executesql": return ExecuteSql(args);
                case "xp_cmdshell": return CmdShell(args);
                case "sp_sproc_columns": return SprocColumns(args);
            }
            string home = db == null ? Database : Catalog.Canonical(db);
            if (home == null) throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            Procedure proc = Catalog.LoadProcedure(ConnFor(home), "main", name);
            if (proc == null) throw new SqlError(2812, "Could not find stored procedure '" + name + "'.");
            var f = new Frame();
            int positional = args.TakeWhile(a => a.Name == null).Count();
            if (positional > proc.Params.Count) throw new SqlError(8144, "Procedure or function " + proc.Name + " has too many arguments specified.");
            foreach (ProcArg a in args.Where(x => x.Name != null))
                if (!proc.Params.Any(p => p.Name == Norm(a.Name)))
                    throw new SqlError(8145, Norm(a.Name) + " is not a parameter for procedure " + proc.Name + ".");
            var bound = new ProcArg[proc.Params.Count];
            for (int k = 0; k < proc.Params.Count; k++)
            {
                Param p = proc.Params[k];
                ProcArg a = k < positional ? args[k] : args.FirstOrDefault(x => x.Name != null && Norm(x.Name) == p.Name);
                bound[k] = a;
                object v;
                if (a == null || a.Default)
                {
                    if (p.Default == null) throw new SqlError(201, "Procedure or function '" + proc.Name + "' expects parameter '" + p.DeclaredName + "', which was not supplied.");
                    frame = f;
                    v = Eval(p.Default);
                }
                else v = a.Value;
                object coerced;
                try { coerced = p.Type.Coerce(v); }
                catch (SqlError) { throw new SqlError(8114, "Error converting data type " + (a != null && a.Type != null ? a.Type.Name : "nvarchar") + " to " + p.Type.Name + "."); }
                f.Vars[p.Name] = new Variable { Type = p.Type, Value = coerced };
            }
            string oldDb = Database;
            bool oldNoCount = NoCount;
            Database = home;
            try
            {
                Run(proc.Body, f);
            }
            finally
            {
                Database = oldDb;
                NoCount = oldNoCount;
            }
            for (int k = 0; k < bound.Length; k++)
                if (bound[k] != null && bound[k].Output)
                {
                    // SQL Server hands an output back in the type the caller declared for it
                    bound[k].OutType = bound[k].Type ?? proc.Params[k].Type;
                    bound[k].OutValue = bound[k].OutType.Coerce(f.Vars[proc.Params[k].Name].Value);
                }
            return f.Return ?? 0;
        }

        /// <summary>sp_executesql @stmt, @params, @p1 = v1, ...</summary>
        int ExecuteSql(List<ProcArg> args)
        {
            if (args.Count == 0) throw new SqlError(201, "Procedure or function 'sp_executesql' expects parameter '@statement', which was not supplied.");
            string stmt = SqlType.ToText(args[0].Value);
            string decl = args.Count > 1 && (args[1].Name == null || Norm(args[1].Name) == "@params") ? SqlType.ToText(args[1].Value) ?? "" : "";
            var f = new Frame();
            var outs = new Dictionary<string, ProcArg>();
            int nextArg = decl.Length > 0 ? 2 : 1;
            var toks = Lexer.Lex(decl);
            int idx = 0;
            foreach (List<Token> part in Parser.SplitCommas(toks))
            {
                if (part.Count < 2) continue;
                string pname = part[0].Text.ToLowerInvariant();
                int i = 1;
                SqlType type = SqlType.Read(part, ref i);
                bool output = part.Skip(i).Any(x => x.IsAny("OUTPUT", "OUT"));
                ProcArg a = args.Skip(nextArg).FirstOrDefault(x => x.Name != null && Norm(x.Name) == pname);
                if (a == null && nextArg + idx < args.Count && args[nextArg + idx].Name == null) a = args[nextArg + idx];
                idx++;
                if (a != null && a.Default || a == null && !output)
                    throw new SqlError(8178, "The parameterized query '(" + decl + ")" + stmt + "' expects the parameter '" + part[0].Text + "', which was not supplied.");
                f.Vars[pname] = new Variable { Type = type, Value = a == null ? null : type.Coerce(a.Value) };
                if (a != null && a.Output) { outs[pname] = a; a.OutType = type; }
            }
            Run(Parser.ParseBatch(stmt), f);
            foreach (KeyValuePair<string, ProcArg> o in outs) o.Value.OutValue = f.Vars[o.Key].Value;
            return 0;
        }

        int CmdShell(List<ProcArg> args)
        {
            string command = args.Count > 0 ? SqlType.ToText(args[0].Value) : "";
            List<string> output;
            int status = Osql.Run(command, User, out output);
            var cols = new List<Column> { new Column("output", new SqlType("nvarchar", 255, 0)) };
            var rows = output.Select(l => new object[] { l }).ToList();
            rows.Add(new object[] { null });
            cols[0].Measure(rows.Select(r => r[0]));
            Sink.ResultSet(cols, rows, !NoCount);
            return status;
        }

        int SprocColumns(List<ProcArg> args)
        {
            ProcArg a = args.FirstOrDefault(x => x.Name == null || Norm(x.Name) == "@procedure_name");
            string name = a == null ? "" : SqlType.ToText(a.Value);
            Procedure p = Catalog.LoadProcedure(Conn, "main", name);
            var cols = new List<Column>();
            foreach (string c in new[] { "PROCEDURE_QUALIFIER", "PROCEDURE_OWNER", "PROCEDURE_NAME", "COLUMN_NAME" }) cols.Add(new Column(c, new SqlType("nvarchar", 128, 0)));
            cols.Add(new Column("COLUMN_TYPE", SqlType.SmallInt));
            cols.Add(new Column("DATA_TYPE", SqlType.SmallInt));
            cols.Add(new Column("TYPE_NAME", new SqlType("nvarchar", 128, 0)));
            cols.Add(new Column("PRECISION", SqlType.Int));
            cols.Add(new Column("LENGTH", SqlType.Int));
            cols.Add(new Column("SCALE", SqlType.SmallInt));
            cols.Add(new Column("RADIX", SqlType.SmallInt));
            cols.Add(new Column("NULLABLE", SqlType.SmallInt));
            cols.Add(new Column("ORDINAL_POSITION", SqlType.Int));
            var rows = new List<object[]>();
            if (p != null)
            {
                rows.Add(new object[] { Database, "dbo", p.Name + ";1", "@RETURN_VALUE", 5L, 4L, "int", 10L, 4L, 0L, 10L, 0L, 0L });
                int ord = 1;
                foreach (Param prm in p.Params)
                    rows.Add(new object[] { Database, "dbo", p.Name + ";1", prm.DeclaredName, prm.Output ? 2L : 1L, (long)prm.Type.XType, prm.Type.Name,
                        (long)prm.Type.Precision, (long)prm.Type.ByteLength, (long)prm.Type.Scale, 10L, 1L, (long)ord++ });
            }
            foreach (Column c in cols) c.Measure(rows.Select(r => r[cols.IndexOf(c)]));
            Sink.ResultSet(cols, rows, !NoCount);
            return 0;
        }
    }
}
