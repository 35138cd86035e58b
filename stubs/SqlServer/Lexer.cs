// Stand-in for SQL Server: tokenizer for the T-SQL that the callers and their scripts send.
using System;
using System.Collections.Generic;
using System.Text;

namespace SqlServerStandIn
{
    enum TokenKind { Word, Quoted, Variable, String, Number, Symbol }

    sealed class Token
    {
        public TokenKind Kind;
        public string Text;   // words and symbols as written; quoted names and strings without their quotes
        public int Start;     // offset in the source text
        public int Line;

        public Token(TokenKind kind, string text, int start, int line)
        {
            Kind = kind;
            Text = text;
            Start = start;
            Line = line;
        }

        public bool Is(string word)
        {
            return Kind == TokenKind.Word && string.Equals(Text, word, StringComparison.OrdinalIgnoreCase);
        }

        public bool IsAny(params string[] words)
        {
            foreach (string w in words)
                if (Is(w)) return true;
            return false;
        }

        public bool IsSymbol(string s)
        {
            return Kind == TokenKind.Symbol && Text == s;
        }

        public bool IsName
        {
            get { return Kind == TokenKind.Word || Kind == TokenKind.Quoted; }
        }

        /// <summary>The token as SQLite text.</summary>
        public string Sql()
        {
            switch (Kind)
            {
                case TokenKind.Quoted: return Quote(Text);
                case TokenKind.String: return "'" + Text.Replace("'", "''") + "'";
                case TokenKind.Word: return Text.StartsWith("#") ? Quote(Text) : Text;
                default: return Text;
            }
        }

        public static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        public override string ToString()
        {
            return Kind == TokenKind.String ? "'" + Text + "'" : Text;
        }

        public static Token Word(string w) { return new Token(TokenKind.Word, w, 0, 0); }
        public static Token Sym(string s) { return new Token(TokenKind.Symbol, s, 0, 0); }
        public static Token Str(string s) { return new Token(TokenKind.String, s, 0, 0); }
        public static Token Name(string s) { return new Token(TokenKind.Quoted, s, 0, 0); }
    }

    static class Lexer
    {
        static readonly string[] TwoCharSymbols = { "<=", ">=", "<>", "!=", "!<", "!>", "+=", "-=", "*=", "/=", "||" };

        static bool IsWordChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_' || c == '#' || c == '$' || c == '@';
        }

        public static List<Token> Lex(string sql)
        {
            var list = new List<Token>();
            int i = 0, n = sql.Length, line = 1;
            while (i < n)
            {
                char c = sql[i];
                if (c == '\n') { line++; i++; continue; }
                if (char.IsWhiteSpace(c)) { i++; continue; }
                int start = i;
                if (c == '-' && i + 1 < n && sql[i + 1] == '-')
                {
                    while (i < n && sql[i] != '\n') i++;
                    continue;
                }
                if (c == '/' && i + 1 < n && sql[i + 1] == '*')
                {
                    // A block comment left open swallows the rest of the text without error here,
                    // where SQL Server reports a missing end comment mark.
                    int depth = 0;
                    while (i < n)
                    {
                        if (sql[i] == '/' && i + 1 < n && sql[i + 1] == '*') { depth++; i += 2; }
                        else if (sql[i] == '*' && i + 1 < n && sql[i + 1] == '/') { depth--; i += 2; if (depth == 0) break; }
                        else { if (sql[i] == '\n') line++; i++; }
                    }
                    continue;
                }
                if ((c == 'N' || c == 'n') && i + 1 < n && sql[i + 1] == '\'')
                {
                    i++;
                    c = '\'';
                }
                if (c == '\'' || c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : c;
                    var sb = new StringBuilder();
                    i++;
                    while (true)
                    {
                        if (i >= n) throw new SqlError(105, "Unclosed quotation mark after the character string '" + sb + "'.");
                        if (sql[i] == close)
                        {
                            if (i + 1 < n && sql[i + 1] == close) { sb.Append(close); i += 2; continue; }
                            i++;
                            break;
                        }
                        if (sql[i] == '\n') line++;
                        sb.Append(sql[i++]);
                    }
                    list.Add(new Token(c == '\'' ? TokenKind.String : TokenKind.Quoted, sb.ToString(), start, line));
                    continue;
                }
                if (c == '@')
                {
                    i++;
                    while (i < n && IsWordChar(sql[i])) i++;
                    list.Add(new Token(TokenKind.Variable, sql.Substring(start, i - start), start, line));
                    continue;
                }
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(sql[i + 1])))
                {
                    if (c == '0' && i + 1 < n && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
                    {
                        i += 2;
                        while (i < n && Uri.IsHexDigit(sql[i])) i++;
                    }
                    else
                    {
                        while (i < n && (char.IsDigit(sql[i]) || sql[i] == '.')) i++;
                        if (i < n && (sql[i] == 'e' || sql[i] == 'E') && i + 1 < n && (char.IsDigit(sql[i + 1]) || sql[i + 1] == '-' || sql[i + 1] == '+'))
                        {
                            i += 2;
                            while (i < n && char.IsDigit(sql[i])) i++;
                        }
                    }
                    list.Add(new Token(TokenKind.Number, sql.Substring(start, i - start), start, line));
                    continue;
                }
                if (IsWordChar(c))
                {
                    while (i < n && IsWordChar(sql[i])) i++;
                    list.Add(new Token(TokenKind.Word, sql.Substring(start, i - start), start, line));
                    continue;
                }
                string sym = c.ToString();
                if (i + 1 < n && Array.IndexOf(TwoCharSymbols, sql.Substring(i, 2)) >= 0) sym = sql.Substring(i, 2);
                i += sym.Length;
                list.Add(new Token(TokenKind.Symbol, sym, start, line));
            }
            return list;
        }

        /// <summary>Splits a script at lines that hold only GO, as osql does.</summary>
        public static List<string> SplitBatches(string script)
        {
            var batches = new List<string>();
            var sb = new StringBuilder();
            foreach (string raw in script.Replace("\r\n", "\n").Split('\n'))
            {
                string t = raw.Trim();
                // GO followed by a count is accepted here but the batch still runs once; osql and
                // sqlcmd run a batch that many times.
                if (t.Length >= 2 && t.Substring(0, 2).Equals("GO", StringComparison.OrdinalIgnoreCase) && (t.Length == 2 || t.Substring(2).Trim().Length == 0 || IsDigits(t.Substring(2).Trim())))
                {
                    if (sb.ToString().Trim().Length > 0) batches.Add(sb.ToString());
                    sb.Length = 0;
                }
                else sb.Append(raw).Append('\n');
            }
            if (sb.ToString().Trim().Length > 0) batches.Add(sb.ToString());
            return batches;
        }

        static bool IsDigits(string s)
        {
            foreach (char c in s) if (!char.IsDigit(c)) return false;
            return s.Length > 0;
        }
    }
}
