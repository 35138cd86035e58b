// Stand-in for SQL Server: splits T-SQL batches and procedure bodies into statements. Plain SQL
// statements stay token lists (translated when they run); control flow (IF, WHILE, BEGIN..END,
// DECLARE, SET, RETURN, EXEC, ...) becomes small statement objects that the interpreter runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    sealed class Param
    {
        public string Name;          // with @, lower-case
        public string DeclaredName;  // as written
        public SqlType Type;
        public List<Token> Default;  // null when the parameter has no default
        public bool Output;
    }

    sealed class Procedure
    {
        public string Name;
        public string Text;
        public List<Param> Params = new List<Param>();
        public List<Stmt> Body;
    }

    abstract class Stmt { public int Line; }
    sealed class SqlStmt : Stmt { public List<Token> Tokens; public string Source; }
    sealed class Block : Stmt { public List<Stmt> Body = new List<Stmt>(); }
    sealed class IfStmt : Stmt { public List<Token> Cond; public Stmt Then, Else; }
    sealed class WhileStmt : Stmt { public List<Token> Cond; public Stmt Body; }
    sealed class DeclareStmt : Stmt { public List<Param> Vars = new List<Param>(); }
    sealed class SetVarStmt : Stmt { public string Var; public string Op; public List<Token> Expr; }
    sealed class SetOptionStmt : Stmt { public string Option; public List<Token> Value; }
    sealed class SelectAssignStmt : Stmt { public List<Token> Prefix; public List<string> Vars = new List<string>(); public List<List<Token>> Exprs = new List<List<Token>>(); public List<Token> Rest; }
    sealed class ReturnStmt : Stmt { public List<Token> Expr; }
    sealed class JumpStmt : Stmt { public bool Break; }
    sealed class UseStmt : Stmt { public string Db; }
    sealed class TranStmt : Stmt { public string Kind; }
    sealed class PrintStmt : Stmt { public List<Token> Expr; }
    sealed class RaiseStmt : Stmt { public List<List<Token>> Args; }
    sealed class CreateProcStmt : Stmt { public Procedure Proc; public bool Alter, Function; }
    sealed class ExecStmt : Stmt { public string ResultVar; public List<Token> Proc; public List<Arg> Args = new List<Arg>(); public List<Token> Dynamic; }

    sealed class Arg
    {
        public string Name;
        public List<Token> Expr;
        public bool Output;
    }

    sealed class Parser
    {
        static readonly HashSet<string> StatementStarts = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "SELECT", "INSERT", "UPDATE", "DELETE", "SET", "DECLARE", "IF", "ELSE", "WHILE", "BEGIN", "END", "RETURN", "EXEC", "EXECUTE",
            "CREATE", "ALTER", "DROP", "USE", "PRINT", "RAISERROR", "TRUNCATE", "BREAK", "CONTINUE", "COMMIT", "ROLLBACK", "SAVE",
            "GOTO", "WITH", "GRANT", "DENY", "REVOKE", "OPEN", "FETCH", "CLOSE", "DEALLOCATE", "WAITFOR"
        };

        readonly List<Token> toks;
        readonly string source;
        int pos;

        Parser(List<Token> toks, string source)
        {
            this.toks = toks;
            this.source = source;
        }

        public static List<Stmt> ParseBatch(string sql)
        {
            var p = new Parser(Lexer.Lex(sql), sql);
            var list = new List<Stmt>();
            while (p.pos < p.toks.Count)
            {
                Stmt s = p.Statement();
                if (s != null) list.Add(s);
            }
            return list;
        }

        public static Procedure ParseProcedure(string text)
        {
            var p = new Parser(Lexer.Lex(text), text);
            Procedure proc = p.ProcedureHeader(true);
            proc.Text = text;
            return proc;
        }

        Token Peek(int ahead = 0)
        {
            return pos + ahead < toks.Count ? toks[pos + ahead] : null;
        }

        bool PeekIs(string word, int ahead = 0)
        {
            Token t = Peek(ahead);
            return t != null && t.Is(word);
        }

        Exception Syntax()
        {
            Token t = Peek();
            return new SqlError(102, t == null ? "Incorrect syntax near the end of the batch." : "Incorrect syntax near '" + t.Text + "'.");
        }

        static bool IsStart(Token t)
        {
            return t.Kind == TokenKind.Word && StatementStarts.Contains(t.Text);
        }

        /// <summary>Reads tokens up to the end of a plain statement (a statement keyword at depth 0, ';' or the end).</summary>
        List<Token> ReadPlain(string kind)
        {
            var list = new List<Token>();
            int depth = 0, caseDepth = 0;
            bool setSeen = false, selectSeen = false;
            while (pos < toks.Count)
            {
                Token t = toks[pos];
                if (depth == 0 && caseDepth == 0 && list.Count > 0)
                {
                    if (t.IsSymbol(";")) { pos++; break; }
                    if (IsStart(t))
                    {
                        Token prev = list[list.Count - 1];
                        bool keep = false;
                        if (t.Is("SELECT") && (prev.IsAny("UNION", "ALL", "EXCEPT", "INTERSECT") || ((kind == "INSERT" || kind == "WITH" || kind == "VIEW") && !selectSeen))) keep = selectSeen = true;
                        else if (t.Is("SET") && kind == "UPDATE" && !setSeen) keep = setSeen = true;
                        else if (t.Is("WITH") && Peek(1) != null && Peek(1).IsSymbol("(")) keep = true;
                        else if (t.IsAny("EXEC", "EXECUTE") && kind == "INSERT" && !selectSeen) keep = selectSeen = true;
                        else if (t.IsAny("INSERT", "UPDATE", "DELETE") && kind == "WITH" && !selectSeen) keep = selectSeen = true;
                        if (!keep) break;
                    }
                }
                if (t.IsSymbol("(")) depth++;
                else if (t.IsSymbol(")")) depth--;
                else if (t.Is("CASE")) caseDepth++;
                else if (t.Is("END") && caseDepth > 0) caseDepth--;
                list.Add(t);
                pos++;
            }
            return list;
        }

        /// <summary>Splits tokens at commas at depth 0.</summary>
        public static List<List<Token>> SplitCommas(List<Token> list)
        {
            var parts = new List<List<Token>>();
            var cur = new List<Token>();
            int depth = 0, caseDepth = 0;
            foreach (Token t in list)
            {
                if (t.IsSymbol("(")) depth++;
                else if (t.IsSymbol(")")) depth--;
                else if (t.Is("CASE")) caseDepth++;
                else if (t.Is("END") && caseDepth > 0) caseDepth--;
                if (depth == 0 && caseDepth == 0 && t.IsSymbol(",")) { parts.Add(cur); cur = new List<Token>(); continue; }
                cur.Add(t);
            }
            if (cur.Count > 0 || parts.Count > 0) parts.Add(cur);
            return parts;
        }

        Stmt Statement()
        {
            Token t = Peek();
            if (t.IsSymbol(";")) { pos++; return null; }
            int line = t.Line;
            Stmt s = StatementCore(t);
            s.Line = line;
            return s;
        }

        Stmt StatementCore(Token t)
        {
            if (t.Kind != TokenKind.Word) throw Syntax();
            string kw = t.Text.ToUpperInvariant();
            switch (kw)
            {
                case "BEGIN":
                    if (PeekIs("TRAN", 1) || PeekIs("TRANSACTION", 1))
                    {
                        pos += 2;
                        // The transaction name after BEGIN TRAN is skipped and kept nowhere. SQL
                        // Server records it, and ROLLBACK TRAN accepts that name.
                        if (Peek() != null && (Peek().Kind == TokenKind.Word && !IsStart(Peek()) || Peek().Kind == TokenKind.Variable)) pos++;
                        return new TranStmt { Kind = "BEGIN" };
                    }
                    {
                        pos++;
                        var b = new Block();
                        while (true)
                        {
                            if (Peek() == null) throw Syntax();
                            if (PeekIs("END")) { pos++; break; }
                            Stmt s = Statement();
                            if (s != null) b.Body.Add(s);
                        }
                        return b;
                    }
                case "IF":
                case "WHILE":
                    {
                        pos++;
                        List<Token> cond = ReadPlain("COND");
                        if (cond.Count == 0 || Peek() == null) throw Syntax();
                        Stmt body = Statement();
                        if (kw == "WHILE") return new WhileStmt { Cond = cond, Body = body };
                        var ifs = new IfStmt { Cond = cond, Then = body };
                        if (PeekIs("ELSE")) { pos++; ifs.Else = Statement(); }
                        return ifs;
                    }
                case "DECLARE": return Declare();
                case "SET":
                    {
                        pos++;
                        Token v = Peek();
                        if (v != null && v.Kind == TokenKind.Variable)
                        {
                            pos++;
                            Token op = Peek();
                            if (op == null || op.Kind != TokenKind.Symbol) throw Syntax();
                            pos++;
                            return new SetVarStmt { Var = v.Text.ToLowerInvariant(), Op = op.Text, Expr = ReadPlain("SET") };
                        }
                        List<Token> rest = ReadPlain("SET");
                        if (rest.Count == 0) throw Syntax();
                        return new SetOptionStmt { Option = rest[0].Text.ToUpperInvariant(), Value = rest.Skip(1).ToList() };
                    }
                case "SELECT":
                    {
                        List<Token> list = ReadPlain("SELECT");
                        int i = 1;
                        if (i < list.Count && list[i].IsAny("DISTINCT", "ALL")) i++;
                        if (i < list.Count && list[i].Is("TOP"))
                        {
                            i++;
                            if (i < list.Count && list[i].IsSymbol("(")) while (i < list.Count && !list[i].IsSymbol(")")) i++;
                            i++;
                            if (i < list.Count && list[i].Is("PERCENT")) i++;
                        }
                        if (i < list.Count && list[i].Kind == TokenKind.Variable && i + 1 < list.Count && list[i + 1].Kind == TokenKind.Symbol && list[i + 1].Text.EndsWith("="))
                            return SelectAssign(list, i);
                        return new SqlStmt { Tokens = list, Source = SourceOf(list) };
                    }
                case "RETURN":
                    pos++;
                    return new ReturnStmt { Expr = ReadPlain("RETURN") };
                case "BREAK":
                case "CONTINUE":
                    pos++;
                    return new JumpStmt { Break = kw == "BREAK" };
                case "USE":
                    {
                        pos++;
                        Token db = Peek();
                        if (db == null || !db.IsName) throw Syntax();
                        pos++;
                        return new UseStmt { Db = db.Text };
                    }
                case "COMMIT":
                case "ROLLBACK":
                case "SAVE":
                    pos++;
                    if (PeekIs("TRAN") || PeekIs("TRANSACTION") || PeekIs("WORK")) pos++;
                    // A transaction or savepoint name is read and thrown away. SQL Server uses a
                    // savepoint name to roll back only part of a transaction.
                    if (Peek() != null && (Peek().Kind == TokenKind.Variable || Peek().IsName && !IsStart(Peek()))) pos++;
                    return new TranStmt { Kind = kw };
                case "PRINT":
                    pos++;
                    return new PrintStmt { Expr = ReadPlain("PRINT") };
                case "RAISERROR":
                    {
                        pos++;
                        List<Token> list = ReadPlain("RAISERROR");
                        int w = list.FindIndex(x => x.Is("WITH"));
                        // RAISERROR options after WITH (LOG, NOWAIT, SETERROR) are dropped here,
                        // while SQL Server acts on them.
                        if (w >= 0) list = list.Take(w).ToList();
                        if (list.Count > 1 && list[0].IsSymbol("(") && list[list.Count - 1].IsSymbol(")")) list = list.Skip(1).Take(list.Count - 2).ToList();
                        return new RaiseStmt { Args = SplitCommas(list) };
                    }
                case "EXEC":
                case "EXECUTE":
                    return Exec();
                case "CREATE":
                case "ALTER":
                    {
                        if (PeekIs("PROC", 1) || PeekIs("PROCEDURE", 1) || PeekIs("FUNCTION", 1))
                        {
                            // a scalar function is kept as a procedure whose body RETURNs one expression (Translator inlines it)
                            int start = pos;
                            bool function = PeekIs("FUNCTION", 1);
                            Procedure p = ProcedureHeader(false);
                            p.Text = "CREATE" + source.Substring(toks[start].Start + toks[start].Text.Length);
                            return new CreateProcStmt { Proc = p, Alter = kw == "ALTER", Function = function };
                        }
                        if (PeekIs("VIEW", 1) || PeekIs("TRIGGER", 1))
                        {
                            var rest = toks.Skip(pos).ToList();
                            pos = toks.Count;
                            return new SqlStmt { Tokens = rest, Source = SourceOf(rest) };
                        }
                        List<Token> list = ReadPlain(kw);
                        return new SqlStmt { Tokens = list, Source = SourceOf(list) };
                    }
                case "ELSE":
                case "END":
                    throw Syntax();
            }
            {
                List<Token> list = ReadPlain(kw);
                return new SqlStmt { Tokens = list, Source = SourceOf(list) };
            }
        }

        string SourceOf(List<Token> list)
        {
            if (list.Count == 0) return "";
            Token last = list[list.Count - 1];
            int end = last.Start + last.Text.Length + (last.Kind == TokenKind.String || last.Kind == TokenKind.Quoted ? 2 : 0);
            return source.Substring(list[0].Start, Math.Min(source.Length, end) - list[0].Start);
        }

        Stmt Declare()
        {
            pos++;
            var d = new DeclareStmt();
            foreach (List<Token> part in SplitCommas(ReadPlain("DECLARE")))
            {
                if (part.Count < 2 || part[0].Kind != TokenKind.Variable) throw new SqlError(102, "Incorrect syntax near 'DECLARE'.");
                int i = 1;
                if (part[i].Is("AS")) i++;
                if (part[i].IsAny("TABLE", "CURSOR")) throw new SqlError(102, "The stand-in does not support " + part[i].Text.ToUpperInvariant() + " variables.");
                SqlType type = SqlType.Read(part, ref i);
                List<Token> init = null;
                if (i < part.Count && part[i].IsSymbol("=")) init = part.Skip(i + 1).ToList();
                d.Vars.Add(new Param { Name = part[0].Text.ToLowerInvariant(), DeclaredName = part[0].Text, Type = type, Default = init });
            }
            return d;
        }

        Stmt SelectAssign(List<Token> list, int first)
        {
            var s = new SelectAssignStmt { Prefix = list.Skip(1).Take(first - 1).ToList() };
            int depth = 0, caseDepth = 0, from = list.Count;
            for (int i = first; i < list.Count; i++)
            {
                Token t = list[i];
                if (t.IsSymbol("(")) depth++;
                else if (t.IsSymbol(")")) depth--;
                else if (t.Is("CASE")) caseDepth++;
                else if (t.Is("END") && caseDepth > 0) caseDepth--;
                else if (depth == 0 && caseDepth == 0 && t.IsAny("FROM", "WHERE", "GROUP", "HAVING", "ORDER", "UNION")) { from = i; break; }
            }
            foreach (List<Token> item in SplitCommas(list.Skip(first).Take(from - first).ToList()))
            {
                if (item.Count < 3 || item[0].Kind != TokenKind.Variable || item[1].Kind != TokenKind.Symbol || !item[1].Text.EndsWith("="))
                    throw new SqlError(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                s.Vars.Add(item[0].Text.ToLowerInvariant());
                List<Token> expr = item.Skip(2).ToList();
                if (item[1].Text.Length == 2)
                {
                    expr.Insert(0, Token.Sym("("));
                    expr.Insert(0, Token.Sym(item[1].Text.Substring(0, 1)));
                    expr.Insert(0, item[0]);
                    expr.Add(Token.Sym(")"));
                }
                s.Exprs.Add(expr);
            }
            s.Rest = list.Skip(from).ToList();
            return s;
        }

        Stmt Exec()
        {
            pos++;
            var e = new ExecStmt();
            List<Token> list = ReadPlain("EXEC");
            int i = 0;
            if (list.Count > 0 && list[0].IsSymbol("("))
            {
                e.Dynamic = list.Skip(1).Take(list.Count - 2).ToList();
                return e;
            }
            if (list.Count > 2 && list[0].Kind == TokenKind.Variable && list[1].IsSymbol("="))
            {
                e.ResultVar = list[0].Text.ToLowerInvariant();
                i = 2;
            }
            e.Proc = new List<Token>();
            while (i < list.Count && (list[i].IsName || list[i].IsSymbol(".")))
            {
                e.Proc.Add(list[i]);
                i++;
                if (i < list.Count && !list[i].IsSymbol(".") && !list[i - 1].IsSymbol(".")) break;
            }
            if (i < list.Count && list[i].IsSymbol(";") && i + 1 < list.Count && list[i + 1].Kind == TokenKind.Number) i += 2;
            if (e.Proc.Count == 0) throw Syntax();
            foreach (List<Token> part in SplitCommas(list.Skip(i).ToList()))
            {
                if (part.Count == 0) continue;
                var a = new Arg();
                int k = 0;
                if (part.Count > 2 && part[0].Kind == TokenKind.Variable && part[1].IsSymbol("=")) { a.Name = part[0].Text; k = 2; }
                var expr = part.Skip(k).ToList();
                if (expr.Count > 1 && expr[expr.Count - 1].IsAny("OUTPUT", "OUT")) { a.Output = true; expr.RemoveAt(expr.Count - 1); }
                a.Expr = expr;
                e.Args.Add(a);
            }
            return e;
        }

        /// <summary>Reads CREATE|ALTER PROC[EDURE] name params [WITH ...] AS and, when asked, the body.</summary>
        Procedure ProcedureHeader(bool withBody)
        {
            pos += 2;
            var p = new Procedure();
            var name = new List<Token>();
            while (Peek() != null && (Peek().IsName || Peek().IsSymbol(".")))
            {
                name.Add(Peek());
                pos++;
                if (Peek() != null && !Peek().IsSymbol(".") && !name[name.Count - 1].IsSymbol(".")) break;
            }
            if (name.Count == 0) throw Syntax();
            p.Name = name[name.Count - 1].Text;
            // The ;number group suffix is skipped, so numbered procedures share one name here. SQL
            // Server keeps each number as a separate member of the procedure group.
            if (Peek() != null && Peek().IsSymbol(";")) pos += 2;
            bool paren = Peek() != null && Peek().IsSymbol("(");
            if (paren) pos++;
            while (Peek() != null && Peek().Kind == TokenKind.Variable)
            {
                var prm = new Param { DeclaredName = Peek().Text, Name = Peek().Text.ToLowerInvariant() };
                pos++;
                if (PeekIs("AS")) pos++;
                prm.Type = SqlType.Read(toks, ref pos);
                if (PeekIs("VARYING")) pos++;
                if (Peek() != null && Peek().IsSymbol("="))
                {
                    pos++;
                    prm.Default = new List<Token>();
                    int depth = 0;
                    while (Peek() != null)
                    {
                        Token t = Peek();
                        if (depth == 0 && (t.IsSymbol(",") || t.IsAny("OUTPUT", "OUT", "READONLY", "AS", "WITH") || t.IsSymbol(")") && paren)) break;
                        if (t.IsSymbol("(")) depth++;
                        if (t.IsSymbol(")")) depth--;
                        prm.Default.Add(t);
                        pos++;
                    }
                }
                while (PeekIs("OUTPUT") || PeekIs("OUT") || PeekIs("READONLY"))
                {
                    if (!PeekIs("READONLY")) prm.Output = true;
                    pos++;
                }
                p.Params.Add(prm);
                if (Peek() != null && Peek().IsSymbol(",")) pos++;
            }
            if (paren && Peek() != null && Peek().IsSymbol(")")) pos++;
            while (Peek() != null && !PeekIs("AS")) pos++;
            if (Peek() == null) throw new SqlError(102, "Incorrect syntax: AS expected in procedure " + p.Name + ".");
            pos++;
            if (withBody)
            {
                p.Body = new List<Stmt>();
                while (pos < toks.Count)
                {
                    Stmt s = Statement();
                    if (s != null) p.Body.Add(s);
                }
            }
            else pos = toks.Count;
            return p;
        }
    }
}
