// Stand-in for SQL Server: master..xp_cmdshell with the one command the callers run through it,
// "osql -S server -U user -P password -d database -i file": the script's GO-separated batches
// run into the database, and the output lines come back as xp_cmdshell's result rows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Osql
    {
        /// <summary>Text output of a script run, in the manner of osql.</summary>
        sealed class TextSink : IResultSink
        {
            public readonly List<string> Lines;
            public int Errors;
            public Session Session;

            public TextSink(List<string> lines)
            {
                Lines = lines;
            }

            public void ResultSet(List<Column> cols, List<object[]> rows, bool count)
            {
                Lines.Add(string.Join(" ", cols.Select(c => c.Name)));
                foreach (object[] r in rows) Lines.Add(string.Join(" ", r.Select(v => v == null ? "NULL" : SqlType.ToText(v))));
                if (count) Lines.Add("(" + rows.Count + " row" + (rows.Count == 1 ? "" : "s") + " affected)");
            }

            public void RowCount(ushort curCmd, long count)
            {
                Lines.Add("(" + count + " row" + (count == 1 ? "" : "s") + " affected)");
            }

            public void Message(bool error, int number, byte cls, string text)
            {
                if (error)
                {
                    Errors++;
                    Lines.Add("Msg " + number + ", Level " + cls + ", State 1, Server STANDIN, Line " + (Session != null ? Session.Line : 1));
                }
                Lines.Add(text);
            }

            public void Database(string newDb, string oldDb) { }

            public void Transaction(byte type, long newId, long oldId) { }
        }

        static List<string> SplitArgs(string command)
        {
            var args = new List<string>();
            var sb = new StringBuilder();
            bool quoted = false, any = false;
            foreach (char c in command)
            {
                if (c == '"') { quoted = !quoted; any = true; continue; }
                if (char.IsWhiteSpace(c) && !quoted)
                {
                    if (any) args.Add(sb.ToString());
                    sb.Length = 0;
                    any = false;
                    continue;
                }
                sb.Append(c);
                any = true;
            }
            if (any) args.Add(sb.ToString());
            return args;
        }

        /// <summary>Runs an osql command line; returns the exit status.</summary>
        public static int Run(string command, string sessionUser, out List<string> output)
        {
            output = new List<string>();
            List<string> args = SplitArgs(command ?? "");
            string exe = args.Count > 0 ? Path.GetFileNameWithoutExtension(args[0].Replace('\\', '/')).ToLowerInvariant() : "";
            if (exe != "osql" && exe != "sqlcmd")
            {
                output.Add("'" + (args.Count > 0 ? args[0] : "") + "' is not recognized as an internal or external command,");
                output.Add("operable program or batch file.");
                return 1;
            }
            string user = null, password = null, db = "master", file = null;
            bool trusted = false;
            // The -S server and every option but -E, -U, -P, -d and -i are read past without
            // effect, where osql connects to the named server and acts on the rest.
            for (int i = 1; i < args.Count; i++)
            {
                string a = args[i];
                if (a.Length < 2 || a[0] != '-' && a[0] != '/') continue;
                char opt = char.ToLowerInvariant(a[1]);
                if (opt == 'e' && a.Length == 2) { trusted = true; continue; }
                string value = a.Length > 2 ? a.Substring(2) : i + 1 < args.Count ? args[++i] : "";
                if (opt == 'u') user = value;
                else if (opt == 'p') password = value;
                else if (opt == 'd') db = value;
                else if (opt == 'i') file = value;
            }
            if (!trusted && (!string.Equals(user, Program.User, StringComparison.OrdinalIgnoreCase) || password != Program.Password))
            {
                output.Add("Login failed for user '" + user + "'.");
                return 1;
            }
            if (file == null)
            {
                output.Add("usage: osql -S server -U login -P password -d database -i inputfile");
                return 1;
            }
            return RunScript(Resolve(file.Replace('\\', '/')), db, user ?? sessionUser, output) ? 0 : 1;
        }

        /// <summary>Finds the file whose path equals this one without regard to case, as Windows would.</summary>
        static string Resolve(string path)
        {
            if (File.Exists(path) || !path.StartsWith("/")) return path;
            string cur = "/";
            foreach (string part in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string next = Path.Combine(cur, part);
                if (!File.Exists(next) && !Directory.Exists(next))
                {
                    if (!Directory.Exists(cur)) return path;
                    next = Directory.GetFileSystemEntries(cur).FirstOrDefault(e => string.Equals(Path.GetFileName(e), part, StringComparison.OrdinalIgnoreCase));
                    if (next == null) return path;
                }
                cur = next;
            }
            return cur;
        }

        /// <summary>Runs a script file's batches into a database; false when it could not run or a batch failed.</summary>
        public static bool RunScript(string path, string db, string user, List<string> output)
        {
            if (!File.Exists(path))
            {
                output.Add("Cannot open input file - '" + path + "'.");
                return false;
            }
            if (Catalog.Canonical(db) == null)
            {
                output.Add("Msg 4060, Level 11, State 1, Server STANDIN, Line 1");
                output.Add("Cannot open database \"" + db + "\" requested by the login. The login failed.");
                return false;
            }
            var sink = new TextSink(output);
            using (var s = new Session(user, db, sink))
            {
                sink.Session = s;
                foreach (string batch in Lexer.SplitBatches(ReadText(path)))
                {
                    try
                    {
                        s.ExecuteBatch(batch);
                    }
                    catch (SqlError e)
                    {
                        sink.Message(true, e.Number, e.Class, e.Message);
                    }
                    catch (SqliteException e)
                    {
                        var m = (SqlError)Session.Map(e);
                        sink.Message(true, m.Number, m.Class, m.Message);
                    }
                }
                if (s.TranCount > 0) s.Rollback();
            }
            return sink.Errors == 0;
        }

        /// <summary>Reads a script as osql does: Unicode with a byte-order mark, else UTF-8, else the ANSI code page.</summary>
        static string ReadText(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            if (b.Length >= 2 && b[0] == 0xFF && b[1] == 0xFE) return Encoding.Unicode.GetString(b, 2, b.Length - 2);
            if (b.Length >= 2 && b[0] == 0xFE && b[1] == 0xFF) return Encoding.BigEndianUnicode.GetString(b, 2, b.Length - 2);
            if (b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF) return Encoding.UTF8.GetString(b, 3, b.Length - 3);
            try
            {
                return new UTF8Encoding(false, true).GetString(b);
            }
            catch (DecoderFallbackException)
            {
                return SqlType.Ansi.GetString(b);
            }
        }
    }
}
