// Stand-in for SQL Server: T-SQL functions the translated SQL calls, registered with SQLite.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Functions
    {
        public static void Register()
        {
            foreach (Type t in typeof(Functions).GetNestedTypes(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
                if (t.IsSubclassOf(typeof(Fn)) && !t.IsAbstract) SqliteFunction.RegisterFunction(t);
            SqliteFunction.RegisterFunction(typeof(DateCollation));
        }

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        [ThreadStatic]
        static SqlError lastError;

        /// <summary>The error a function raised in the statement that just failed, if any.</summary>
        public static SqlError TakeError()
        {
            SqlError e = lastError;
            lastError = null;
            return e;
        }

        /// <summary>Base of the functions: an exception must not cross SQLite's native frames, so it is
        /// returned (SQLite reports it as the statement's error) and kept for the caller.</summary>
        abstract class Fn : SqliteFunction
        {
            public sealed override object Invoke(object[] args)
            {
                try
                {
                    return Call(args);
                }
                catch (SqlError e)
                {
                    lastError = e;
                    return e;
                }
                catch (Exception e)
                {
                    return e;
                }
            }

            protected abstract object Call(object[] args);
        }

        static object Arg(object v)
        {
            return SqlType.Canon(v);
        }

        /// <summary>T-SQL '+': concatenation when both sides are text, otherwise addition
        /// (text is converted to a number, or a date plus a number of days).</summary>
        [SqliteFunction(Name = "tsql_add", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class Add : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]), b = Arg(args[1]);
                if (a == null || b == null) return null;
                if (a is string && b is string) return (string)a + (string)b;
                if (a is byte[] || b is byte[]) throw new SqlError(402, "The data types are incompatible in the add operator.");
                DateTime d;
                if (a is string && !IsNumber((string)a) && SqlType.TryParseDate((string)a, out d)) return SqlType.FormatDate(d.AddDays(SqlType.ToDouble(b, "float")));
                if (b is string && !IsNumber((string)b) && SqlType.TryParseDate((string)b, out d)) return SqlType.FormatDate(d.AddDays(SqlType.ToDouble(a, "float")));
                if (a is long && b is long) return (long)a + (long)b;
                if (a is long && b is string && IsInteger((string)b)) return (long)a + long.Parse(((string)b).Trim(), Inv);
                if (b is long && a is string && IsInteger((string)a)) return long.Parse(((string)a).Trim(), Inv) + (long)b;
                return SqlType.ToDouble(a, "int") + SqlType.ToDouble(b, "int");
            }
        }

        static bool IsNumber(string s)
        {
            double d;
            return double.TryParse(s.Trim(), NumberStyles.Float, Inv, out d);
        }

        static bool IsInteger(string s)
        {
            long l;
            return long.TryParse(s.Trim(), NumberStyles.Integer, Inv, out l);
        }

        [SqliteFunction(Name = "tsql_right", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class Right : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]), n = Arg(args[1]);
                if (a == null || n == null) return null;
                string s = SqlType.ToText(a);
                // A negative length gives an empty string here, where SQL Server's RIGHT raises an
                // invalid length error.
                int len = (int)Math.Max(0, SqlType.ToInt64(n, "int"));
                return len >= s.Length ? s : s.Substring(s.Length - len);
            }
        }

        [SqliteFunction(Name = "tsql_charindex", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class CharIndex : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]), b = Arg(args[1]), st = Arg(args[2]);
                if (a == null || b == null) return null;
                string s = SqlType.ToText(b), find = SqlType.ToText(a);
                int start = (int)Math.Max(1, st == null ? 1 : SqlType.ToInt64(st, "int"));
                if (start > s.Length) return 0L;
                return (long)(s.IndexOf(find, start - 1, StringComparison.OrdinalIgnoreCase) + 1);
            }
        }

        [SqliteFunction(Name = "tsql_text", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class Text : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]);
                return a == null ? null : SqlType.ToText(a);
            }
        }

        /// <summary>The collation of datetime columns: a datetime column compared (or sorted) with text compares the text
        /// converted to datetime, as SQL Server converts a character value that meets a datetime. Text that is no date
        /// compares as text.</summary>
        [SqliteFunction(Name = "tsql_datetime", FuncType = FunctionType.Collation)]
        sealed class DateCollation : SqliteFunction
        {
            public override int Compare(string a, string b)
            {
                DateTime x, y;
                if (SqlType.TryToDateTime(a, out x) && SqlType.TryToDateTime(b, out y)) return x.CompareTo(y);
                return string.Compare(a, b, StringComparison.OrdinalIgnoreCase);
            }
        }

        [SqliteFunction(Name = "tsql_date", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class Date : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]);
                return a == null ? null : SqlType.FormatDate(SqlType.ToDateTime(a));
            }
        }

        /// <summary>CONVERT(varchar, date, style) for the common styles.</summary>
        [SqliteFunction(Name = "tsql_convert", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class ConvertStyle : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]), st = Arg(args[1]);
                if (a == null) return null;
                DateTime d;
                if (!(a is string) || !SqlType.TryParseDate((string)a, out d)) return SqlType.ToText(a);
                switch ((int)SqlType.ToInt64(st ?? 0L, "int"))
                {
                    case 23: case 120: case 20: return d.ToString(st.Equals(23L) ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", Inv);
                    case 121: case 21: return d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
                    case 112: return d.ToString("yyyyMMdd", Inv);
                    case 111: return d.ToString("yyyy/MM/dd", Inv);
                    case 102: return d.ToString("yyyy.MM.dd", Inv);
                    case 101: return d.ToString("MM/dd/yyyy", Inv);
                    case 108: case 8: return d.ToString("HH:mm:ss", Inv);
                    case 114: return d.ToString("HH:mm:ss:fff", Inv);
                    // Every style not listed, 103 for one, falls to the default format here, where
                    // SQL Server formats each style it defines.
                    default: return d.ToString("MMM d yyyy h:mmtt", Inv);
                }
            }
        }

        static DateTime Shift(string part, long n, DateTime d)
        {
            switch (part)
            {
                case "year": case "yy": case "yyyy": return d.AddYears((int)n);
                case "quarter": case "qq": case "q": return d.AddMonths((int)n * 3);
                case "month": case "mm": case "m": return d.AddMonths((int)n);
                case "week": case "wk": case "ww": return d.AddDays(7 * n);
                case "hour": case "hh": return d.AddHours(n);
                case "minute": case "mi": case "n": return d.AddMinutes(n);
                case "second": case "ss": case "s": return d.AddSeconds(n);
                case "millisecond": case "ms": return d.AddMilliseconds(n);
                // A date part that matches no case adds days here, where SQL Server rejects an
                // unknown date part.
                default: return d.AddDays(n);
            }
        }

        [SqliteFunction(Name = "tsql_dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class DateAdd : Fn
        {
            protected override object Call(object[] args)
            {
                object n = Arg(args[1]), d = Arg(args[2]);
                if (n == null || d == null) return null;
                return SqlType.FormatDate(Shift((string)args[0], SqlType.ToInt64(n, "int"), SqlType.ToDateTime(d)));
            }
        }

        [SqliteFunction(Name = "tsql_datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
        sealed class DateDiff : Fn
        {
            protected override object Call(object[] args)
            {
                object x = Arg(args[1]), y = Arg(args[2]);
                if (x == null || y == null) return null;
                DateTime a = SqlType.ToDateTime(x), b = SqlType.ToDateTime(y);
                switch ((string)args[0])
                {
                    case "year": case "yy": case "yyyy": return (long)(b.Year - a.Year);
                    case "quarter": case "qq": case "q": return (long)((b.Year * 12 + b.Month - 1) / 3 - (a.Year * 12 + a.Month - 1) / 3);
                    case "month": case "mm": case "m": return (long)(b.Year * 12 + b.Month - a.Year * 12 - a.Month);
                    case "week": case "wk": case "ww": return (long)Math.Floor(((b.Date - a.Date).TotalDays + (int)a.DayOfWeek) / 7);
                    case "hour": case "hh": return (long)Math.Floor((b - a.Date).TotalHours) - (long)a.TimeOfDay.TotalHours;
                    case "minute": case "mi": case "n": return (long)(new DateTime(b.Year, b.Month, b.Day, b.Hour, b.Minute, 0) - new DateTime(a.Year, a.Month, a.Day, a.Hour, a.Minute, 0)).TotalMinutes;
                    case "second": case "ss": case "s": return (long)(b.AddMilliseconds(-b.Millisecond) - a.AddMilliseconds(-a.Millisecond)).TotalSeconds;
                    default: return (long)(b.Date - a.Date).TotalDays;
                }
            }
        }

        [SqliteFunction(Name = "tsql_datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class DatePart : Fn
        {
            protected override object Call(object[] args)
            {
                object x = Arg(args[1]);
                if (x == null) return null;
                DateTime d = SqlType.ToDateTime(x);
                switch ((string)args[0])
                {
                    case "year": case "yy": case "yyyy": return (long)d.Year;
                    case "quarter": case "qq": case "q": return (long)((d.Month - 1) / 3 + 1);
                    case "month": case "mm": case "m": return (long)d.Month;
                    case "dayofyear": case "dy": case "y": return (long)d.DayOfYear;
                    // This ignores SET DATEFIRST and always counts Sunday as 1, where SQL Server's
                    // weekday follows the DATEFIRST setting.
                    case "weekday": case "dw": return (long)d.DayOfWeek + 1;
                    case "hour": case "hh": return (long)d.Hour;
                    case "minute": case "mi": case "n": return (long)d.Minute;
                    case "second": case "ss": case "s": return (long)d.Second;
                    // Week, millisecond and unknown parts all give the day of the month here,
                    // unlike SQL Server.
                    default: return (long)d.Day;
                }
            }
        }

        [SqliteFunction(Name = "tsql_newid", Arguments = 0, FuncType = FunctionType.Scalar)]
        sealed class NewId : Fn
        {
            protected override object Call(object[] args)
            {
                return Guid.NewGuid().ToString().ToUpperInvariant();
            }
        }

        [SqliteFunction(Name = "tsql_isnumeric", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class IsNumeric : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]);
                return a is long || a is double || a is string && IsNumber((string)a) ? 1L : 0L;
            }
        }

        [SqliteFunction(Name = "tsql_isdate", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class IsDate : Fn
        {
            protected override object Call(object[] args)
            {
                DateTime d;
                object a = Arg(args[0]);
                return a is string && SqlType.TryParseDate((string)a, out d) ? 1L : 0L;
            }
        }

        [SqliteFunction(Name = "tsql_replicate", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class Replicate : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]), n = Arg(args[1]);
                if (a == null || n == null) return null;
                var sb = new System.Text.StringBuilder();
                // A negative count gives an empty string here, where SQL Server's REPLICATE
                // returns NULL.
                for (long i = SqlType.ToInt64(n, "int"); i > 0; i--) sb.Append(SqlType.ToText(a));
                return sb.ToString();
            }
        }

        static object Math1(object v, Func<double, double> f)
        {
            v = Arg(v);
            if (v == null) return null;
            double r = f(SqlType.ToDouble(v, "float"));
            return v is long ? (object)(long)r : r;
        }

        [SqliteFunction(Name = "tsql_ceiling", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class Ceiling : Fn
        {
            protected override object Call(object[] args) { return Math1(args[0], Math.Ceiling); }
        }

        [SqliteFunction(Name = "tsql_floor", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class Floor : Fn
        {
            protected override object Call(object[] args) { return Math1(args[0], Math.Floor); }
        }

        [SqliteFunction(Name = "tsql_sqrt", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class Sqrt : Fn
        {
            /// <summary>
            /// A negative argument gives NaN here, where SQL Server raises an invalid floating
            /// point operation.
            /// </summary>
            protected override object Call(object[] args) { object v = Arg(args[0]); return v == null ? null : (object)Math.Sqrt(SqlType.ToDouble(v, "float")); }
        }

        [SqliteFunction(Name = "tsql_power", Arguments = 2, FuncType = FunctionType.Scalar)]
        sealed class Power : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]), b = Arg(args[1]);
                return a == null || b == null ? null : Math1(a, x => Math.Pow(x, SqlType.ToDouble(b, "float")));
            }
        }

        [SqliteFunction(Name = "tsql_objname", Arguments = 1, FuncType = FunctionType.Scalar)]
        sealed class ObjName : Fn
        {
            protected override object Call(object[] args)
            {
                object a = Arg(args[0]);
                if (a == null) return null;
                string[] parts = SqlType.ToText(a).Replace("[", "").Replace("]", "").Split('.');
                return parts[parts.Length - 1];
            }
        }
    }
}
