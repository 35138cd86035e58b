// Stand-in for SQL Server: the T-SQL data types the callers use, conversions between them and
// their TDS encoding. Values inside the stand-in are null, long, double, string or byte[];
// dates are text 'yyyy-MM-dd' (midnight) or 'yyyy-MM-dd HH:mm:ss.fff' so they compare as text;
// a datetime column compares other text as the datetime it converts to (collation tsql_datetime).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>An error reported to the client as SQL Server would (ERROR token).</summary>
    sealed class SqlError : Exception
    {
        public readonly int Number;
        public readonly byte Class;
        public readonly byte State;

        public SqlError(int number, string message) : this(number, 16, 1, message) { }

        public SqlError(int number, byte cls, byte state, string message) : base(message)
        {
            Number = number;
            Class = cls;
            State = state;
        }
    }

    sealed class SqlType
    {
        public readonly string Name;  // lower-case T-SQL name
        public readonly int Length;   // characters or bytes of string types (-1 = max); precision of decimal
        public readonly int Scale;

        public static readonly SqlType Int = new SqlType("int", 0, 0);
        public static readonly SqlType BigInt = new SqlType("bigint", 0, 0);
        public static readonly SqlType SmallInt = new SqlType("smallint", 0, 0);
        public static readonly SqlType TinyInt = new SqlType("tinyint", 0, 0);
        public static readonly SqlType Float = new SqlType("float", 0, 0);
        public static readonly SqlType NVarChar = new SqlType("nvarchar", 4000, 0);
        public static readonly SqlType VarBinary = new SqlType("varbinary", 8000, 0);
        public static readonly SqlType Identity = new SqlType("numeric", 38, 0);

        static readonly Dictionary<string, int> XTypes = new Dictionary<string, int>
        {
            { "bigint", 127 }, { "binary", 173 }, { "bit", 104 }, { "char", 175 }, { "datetime", 61 }, { "decimal", 106 },
            { "float", 62 }, { "image", 34 }, { "int", 56 }, { "money", 60 }, { "nchar", 239 }, { "ntext", 99 },
            { "numeric", 108 }, { "nvarchar", 231 }, { "real", 59 }, { "smalldatetime", 58 }, { "smallint", 52 },
            { "smallmoney", 122 }, { "sql_variant", 98 }, { "text", 35 }, { "timestamp", 189 }, { "tinyint", 48 },
            { "uniqueidentifier", 36 }, { "varbinary", 165 }, { "varchar", 167 }, { "sysname", 231 }, { "date", 40 }
        };

        public SqlType(string name, int length, int scale)
        {
            Name = name;
            Length = length;
            Scale = scale;
        }

        public bool IsInteger { get { return Name == "int" || Name == "bigint" || Name == "smallint" || Name == "tinyint" || Name == "bit"; } }
        public bool IsDecimal { get { return Name == "decimal" || Name == "numeric" || Name == "money" || Name == "smallmoney"; } }
        public bool IsFloat { get { return Name == "float" || Name == "real"; } }
        public bool IsString { get { return Name.EndsWith("char") || Name.EndsWith("text") || Name == "sysname"; } }
        public bool IsUnicode { get { return Name.StartsWith("n") || Name == "sysname"; } }
        public bool IsDate { get { return Name.Contains("date") || Name == "time"; } }
        public bool IsBinary { get { return Name.EndsWith("binary") || Name == "image" || Name == "timestamp"; } }
        public bool IsLong { get { return Name.EndsWith("text") || Name == "image" || Length < 0; } }
        public int XType { get { int x; return XTypes.TryGetValue(Name, out x) ? x : 167; } }

        /// <summary>Precision as syscolumns.prec reports it.</summary>
        public int Precision
        {
            get
            {
                switch (Name)
                {
                    case "bigint": return 19;
                    case "int": return 10;
                    case "smallint": return 5;
                    case "tinyint": return 3;
                    case "bit": return 1;
                    case "money": return 19;
                    case "smallmoney": return 10;
                    case "float": return 53;
                    case "real": return 24;
                    case "datetime": return 23;
                    case "smalldatetime": return 16;
                    case "uniqueidentifier": return 16;
                    default: return Length;
                }
            }
        }

        /// <summary>Bytes of storage as syscolumns.length reports it.</summary>
        public int ByteLength
        {
            get
            {
                switch (Name)
                {
                    case "bigint": case "float": case "money": case "datetime": return 8;
                    case "int": case "real": case "smallmoney": case "smalldatetime": return 4;
                    case "smallint": return 2;
                    case "tinyint": case "bit": return 1;
                    case "uniqueidentifier": return 16;
                    case "decimal": case "numeric": return Length <= 9 ? 5 : Length <= 19 ? 9 : Length <= 28 ? 13 : 17;
                    default: return Length < 0 ? -1 : IsUnicode ? Length * 2 : Length;
                }
            }
        }

        public override string ToString()
        {
            if (Name == "decimal" || Name == "numeric") return Name + "(" + Length + "," + Scale + ")";
            if ((IsString || IsBinary) && !IsLong && Name != "sysname") return Name + "(" + Length + ")";
            if (Length < 0 && (Name.StartsWith("var") || Name.StartsWith("nvar"))) return Name + "(max)";
            return Name;
        }

        /// <summary>The declared type a SQLite column gets: a leading affinity word keeps numbers
        /// as REAL and dates as TEXT, and keeps Mono.Data.Sqlite from converting the values.</summary>
        public string StorageType()
        {
            if (IsDecimal) return "REAL " + ToString();
            if (IsDate || Name == "uniqueidentifier") return "TEXT " + ToString();
            return ToString();
        }

        /// <summary>
        /// Unlike SQL Server, where date, time, datetime2, datetimeoffset and xml are separate
        /// types, this stub maps them all to datetime or ntext. A column declared date or time
        /// therefore takes datetime rules and datetime's wire format.
        /// </summary>
        static readonly Dictionary<string, string> Aliases = new Dictionary<string, string>
        {
            { "integer", "int" }, { "dec", "decimal" }, { "character", "char" }, { "double", "float" }, { "rowversion", "timestamp" },
            { "datetime2", "datetime" }, { "date", "datetime" }, { "time", "datetime" }, { "datetimeoffset", "datetime" }, { "xml", "ntext" }
        };

        /// <summary>Parses a type such as "varchar(50)", "decimal(18,4)", "REAL decimal(18,4)" or "INTEGER".
        /// Returns null for names that are not T-SQL types.</summary>
        public static SqlType Parse(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            string t = text.Trim().ToLowerInvariant().Replace("[", "").Replace("]", "");
            if (t.StartsWith("real ") || t.StartsWith("text ")) t = t.Substring(5).Trim();
            int a = 0, b = 0;
            bool max = false, hasArgs = false;
            int p = t.IndexOf('(');
            if (p >= 0)
            {
                string args = t.Substring(p + 1).TrimEnd(')', ' ');
                t = t.Substring(0, p).Trim();
                string[] parts = args.Split(',');
                hasArgs = true;
                if (parts[0].Trim() == "max") max = true;
                else int.TryParse(parts[0].Trim(), out a);
                if (parts.Length > 1) int.TryParse(parts[1].Trim(), out b);
            }
            if (t.EndsWith(" identity")) t = t.Substring(0, t.Length - 9);
            if (t == "double precision") t = "float";
            if (t == "char varying" || t == "character varying") t = "varchar";
            string alias;
            if (Aliases.TryGetValue(t, out alias)) t = alias;
            if (!XTypes.ContainsKey(t)) return null;
            switch (t)
            {
                case "decimal": case "numeric":
                    return new SqlType(t, hasArgs ? a : 18, b);
                case "char": case "varchar": case "nchar": case "nvarchar": case "binary": case "varbinary":
                    return new SqlType(t, max ? -1 : hasArgs ? a : 1, 0);
                case "sysname":
                    return new SqlType("nvarchar", 128, 0);
                case "text": case "ntext": case "image":
                    return new SqlType(t, -1, 0);
                case "float":
                    return hasArgs && a <= 24 ? new SqlType("real", 0, 0) : new SqlType("float", 0, 0);
                default:
                    return new SqlType(t, 0, 0);
            }
        }

        /// <summary>Reads a type from tokens at pos (name, optional (n[,m])); advances pos.</summary>
        public static SqlType Read(List<Token> toks, ref int pos)
        {
            if (pos >= toks.Count || !toks[pos].IsName) throw new SqlError(102, "Incorrect syntax near '" + (pos < toks.Count ? toks[pos].Text : "end") + "'.");
            string text = toks[pos++].Text;
            if (text.Equals("double", StringComparison.OrdinalIgnoreCase) && pos < toks.Count && toks[pos].Is("precision")) pos++;
            if (pos < toks.Count && toks[pos].Is("varying")) { text += " varying"; pos++; }
            if (pos < toks.Count && toks[pos].IsSymbol("("))
            {
                var sb = new StringBuilder(text + "(");
                pos++;
                while (pos < toks.Count && !toks[pos].IsSymbol(")")) sb.Append(toks[pos++].Text);
                pos++;
                text = sb.Append(")").ToString();
            }
            SqlType t = Parse(text);
            if (t == null) throw new SqlError(2715, "Column, parameter, or variable: Cannot find data type " + text + ".");
            return t;
        }

        // ---------------------------------------------------------------- values

        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static readonly DateTime BaseDate = new DateTime(1900, 1, 1);

        /// <summary>Turns a .NET value (from TDS or SQLite) into a stand-in value, keeping its kind.</summary>
        public static object Canon(object v)
        {
            if (v == null || v is DBNull) return null;
            if (v is long || v is double || v is string || v is byte[]) return v;
            if (v is int || v is short || v is byte || v is sbyte || v is ushort || v is uint) return Convert.ToInt64(v);
            if (v is bool) return (bool)v ? 1L : 0L;
            if (v is decimal || v is float) return Convert.ToDouble(v);
            if (v is DateTime) return FormatDate((DateTime)v);
            if (v is Guid) return ((Guid)v).ToString().ToUpperInvariant();
            if (v is char) return v.ToString();
            return v.ToString();
        }

        public static string FormatDate(DateTime d)
        {
            return d.TimeOfDay == TimeSpan.Zero ? d.ToString("yyyy-MM-dd", Inv) : d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv);
        }

        static readonly string[] DateFormats =
        {
            "yyyy-MM-dd", "yyyy-MM-dd HH:mm:ss.fff", "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.fff",
            "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy/M/d", "yyyy/M/d H:mm:ss", "yyyy-M-d", "yyyy-M-d H:mm:ss", "yyyy.M.d", "M/d/yyyy", "M/d/yyyy h:mm:ss tt", "M/d/yyyy H:mm:ss"
        };

        public static bool TryParseDate(string s, out DateTime d)
        {
            s = s.Trim();
            return DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(s, Inv, DateTimeStyles.AllowWhiteSpaces, out d)
                || DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out d);
        }

        /// <summary>Text as SQL Server converts it to datetime: blank is 1900-01-01.</summary>
        public static bool TryToDateTime(string s, out DateTime d)
        {
            d = BaseDate;
            return s.Trim().Length == 0 || TryParseDate(s, out d);
        }

        public static DateTime ToDateTime(object v)
        {
            v = Canon(v);
            if (v is string)
            {
                DateTime d;
                if (TryToDateTime((string)v, out d)) return d;
                throw new SqlError(241, "Conversion failed when converting date and/or time from character string.");
            }
            if (v is long || v is double) return BaseDate.AddDays(Convert.ToDouble(v));
            throw new SqlError(529, "Explicit conversion from data type varbinary to datetime is not allowed.");
        }

        public static double ToDouble(object v, string target)
        {
            v = Canon(v);
            if (v is long) return (long)v;
            if (v is double) return (double)v;
            string s = v as string;
            double d;
            if (s != null)
            {
                s = s.Trim();
                if (s.Length == 0 && target != "numeric" && target != "decimal") return 0;
                if (double.TryParse(s, NumberStyles.Float, Inv, out d)) return d;
                DateTime dt;
                if (TryParseDate(s, out dt) && s.Contains("-")) return (dt - BaseDate).TotalDays;
            }
            throw new SqlError(8114, "Error converting data type " + Describe(v) + " to " + target + ".");
        }

        public static long ToInt64(object v, string target)
        {
            v = Canon(v);
            if (v is long) return (long)v;
            if (v is double) return (long)Math.Truncate((double)v);
            string s = v as string;
            if (s != null)
            {
                s = s.Trim();
                long l;
                if (s.Length == 0) return 0;
                if (long.TryParse(s, NumberStyles.Integer, Inv, out l)) return l;
                if (target == "bit" && s.Equals("true", StringComparison.OrdinalIgnoreCase)) return 1;
                if (target == "bit" && s.Equals("false", StringComparison.OrdinalIgnoreCase)) return 0;
                throw new SqlError(245, "Conversion failed when converting the " + Describe(v) + " value '" + s + "' to data type " + target + ".");
            }
            throw new SqlError(8114, "Error converting data type " + Describe(v) + " to " + target + ".");
        }

        static string Describe(object v)
        {
            return v is string ? "nvarchar" : v is byte[] ? "varbinary" : v is double ? "float" : "int";
        }

        public static string ToText(object v)
        {
            v = Canon(v);
            if (v is double) return ((double)v).ToString("0.###############", Inv);
            if (v is byte[]) return "0x" + BitConverter.ToString((byte[])v).Replace("-", "");
            return Convert.ToString(v, Inv);
        }

        /// <summary>Converts a value to this type (assignment, parameter binding, CAST).</summary>
        public object Coerce(object v, bool truncate = true)
        {
            v = Canon(v);
            if (v == null) return null;
            if (IsInteger)
            {
                long l = ToInt64(v, Name);
                if (Name == "bit") return l != 0 ? 1L : 0L;
                long lo = Name == "int" ? int.MinValue : Name == "smallint" ? short.MinValue : Name == "tinyint" ? 0 : long.MinValue;
                long hi = Name == "int" ? int.MaxValue : Name == "smallint" ? short.MaxValue : Name == "tinyint" ? 255 : long.MaxValue;
                if (l < lo || l > hi) throw new SqlError(8115, "Arithmetic overflow error converting expression to data type " + Name + ".");
                return l;
            }
            // SQL Server keeps decimal, numeric and money values exact up to 38 digits. This stub
            // holds them as double, so only about 15 significant digits survive, and the scale is
            // capped at 15. For example, 12345678901234567.89 does not come back digit for digit.
            if (IsDecimal)
            {
                double d = ToDouble(v, Name);
                int scale = Name.EndsWith("money") ? 4 : Scale;
                return Math.Round(d, Math.Min(scale, 15), MidpointRounding.AwayFromZero);
            }
            if (IsFloat) return ToDouble(v, Name);
            // SQL Server rounds datetime to steps of .000, .003 or .007 seconds. This stub keeps
            // whatever milliseconds the text holds, such as .001. It rounds only when writing to
            // the wire, so a stored value can compare unequal to what a real server would have
            // kept.
            if (IsDate) return FormatDate(ToDateTime(v));
            if (Name == "uniqueidentifier")
            {
                Guid g;
                if (v is byte[] && ((byte[])v).Length == 16) return new Guid((byte[])v).ToString().ToUpperInvariant();
                if (Guid.TryParse(ToText(v), out g)) return g.ToString().ToUpperInvariant();
                throw new SqlError(8169, "Conversion failed when converting from a character string to uniqueidentifier.");
            }
            // SQL Server converts numbers to binary as their big-endian bytes, for example CAST(1
            // AS varbinary) gives 0x00000001. This stub turns any non-binary value into the UTF-16
            // bytes of its text.
            if (IsBinary) return v is byte[] ? v : Encoding.Unicode.GetBytes(ToText(v));
            string s = ToText(v);
            // This stub always cuts an over-long string to the column length without complaint. In
            // SQL Server that holds for CAST, but an INSERT or UPDATE into a too-short column
            // raises error 8152 under the default ANSI_WARNINGS setting. Passing truncate as false
            // keeps the whole string.
            if (truncate && Length > 0 && s.Length > Length) s = s.Substring(0, Length);
            return s;
        }

        /// <summary>Guesses the type of a result column that has no declared type from its values.</summary>
        public static SqlType Infer(IEnumerable<object> values)
        {
            bool anyText = false, anyReal = false, anyInt = false, anyBlob = false, big = false;
            foreach (object v in values)
            {
                if (v is string) anyText = true;
                else if (v is double) anyReal = true;
                else if (v is long) { anyInt = true; if ((long)v > int.MaxValue || (long)v < int.MinValue) big = true; }
                else if (v is byte[]) anyBlob = true;
            }
            if (anyText) return NVarChar;
            if (anyBlob) return VarBinary;
            if (anyReal) return Float;
            if (anyInt) return big ? BigInt : Int;
            return Int;
        }

        // ---------------------------------------------------------------- TDS

        /// <summary>Collation sent with character data: Chinese_PRC_CI_AS (code page 936).</summary>
        public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        public static readonly Encoding Ansi = Encoding.GetEncoding(936);

        /// <summary>Writes TYPE_INFO; maxBytes is the byte length for character and binary types.</summary>
        public void WriteTypeInfo(BinaryWriter w, int maxBytes)
        {
            switch (Name)
            {
                case "tinyint": w.Write((byte)0x26); w.Write((byte)1); return;
                case "smallint": w.Write((byte)0x26); w.Write((byte)2); return;
                case "int": w.Write((byte)0x26); w.Write((byte)4); return;
                case "bigint": w.Write((byte)0x26); w.Write((byte)8); return;
                case "bit": w.Write((byte)0x68); w.Write((byte)1); return;
                case "decimal": case "numeric":
                    w.Write((byte)(Name == "decimal" ? 0x6A : 0x6C)); w.Write((byte)17); w.Write((byte)Math.Max(1, Math.Min(38, Length))); w.Write((byte)Scale); return;
                case "money": w.Write((byte)0x6E); w.Write((byte)8); return;
                case "smallmoney": w.Write((byte)0x6E); w.Write((byte)4); return;
                case "float": w.Write((byte)0x6D); w.Write((byte)8); return;
                case "real": w.Write((byte)0x6D); w.Write((byte)4); return;
                case "uniqueidentifier": w.Write((byte)0x24); w.Write((byte)16); return;
            }
            if (IsDate) { w.Write((byte)0x6F); w.Write((byte)8); return; }
            if (IsString)
            {
                if (IsLong || maxBytes > 8000)
                {
                    w.Write((byte)(IsUnicode ? 0x63 : 0x23));
                    w.Write(int.MaxValue);
                    w.Write(Collation);
                    return;
                }
                w.Write((byte)(Name == "char" ? 0xAF : Name == "nchar" ? 0xEF : IsUnicode ? 0xE7 : 0xA7));
                w.Write((ushort)Math.Max(maxBytes, IsUnicode ? 2 : 1));
                w.Write(Collation);
                return;
            }
            if (IsLong || maxBytes > 8000) { w.Write((byte)0x22); w.Write(int.MaxValue); return; }
            w.Write((byte)0xA5);
            w.Write((ushort)Math.Max(maxBytes, 1));
        }

        /// <summary>The bytes of a character or binary value as they go on the wire.</summary>
        public byte[] Bytes(object v)
        {
            if (v == null) return null;
            if (IsBinary) return v as byte[] ?? Encoding.Unicode.GetBytes(ToText(v));
            string s = ToText(v);
            if ((Name == "char" || Name == "nchar") && Length > 0 && s.Length < Length) s = s.PadRight(Length);
            return IsUnicode ? Encoding.Unicode.GetBytes(s) : Ansi.GetBytes(s);
        }

        /// <summary>Writes a value in the format TYPE_INFO announced (maxBytes as given there).</summary>
        public void WriteValue(BinaryWriter w, object v, int maxBytes)
        {
            // a stored value SQL Server could not have held goes out as NULL rather than breaking the stream
            try { v = v == null ? null : Coerce(v, false); }
            catch (SqlError) { v = null; }
            if (IsString || IsBinary)
            {
                byte[] b = Bytes(v);
                if (IsLong || maxBytes > 8000)
                {
                    if (b == null) { w.Write((byte)0); return; }
                    w.Write((byte)16);
                    w.Write(new byte[16]);
                    w.Write(new byte[8]);
                    w.Write(b.Length);
                    w.Write(b);
                    return;
                }
                if (b == null) { w.Write((ushort)0xFFFF); return; }
                w.Write((ushort)b.Length);
                w.Write(b);
                return;
            }
            if (v == null) { w.Write((byte)0); return; }
            switch (Name)
            {
                case "tinyint": w.Write((byte)1); w.Write((byte)(long)v); return;
                case "smallint": w.Write((byte)2); w.Write((short)(long)v); return;
                case "int": w.Write((byte)4); w.Write((int)(long)v); return;
                case "bigint": w.Write((byte)8); w.Write((long)v); return;
                case "bit": w.Write((byte)1); w.Write((byte)((long)v != 0 ? 1 : 0)); return;
                case "float": w.Write((byte)8); w.Write((double)v); return;
                case "real": w.Write((byte)4); w.Write((float)(double)v); return;
                case "money":
                    {
                        long m = (long)Math.Round((double)v * 10000);
                        w.Write((byte)8); w.Write((int)(m >> 32)); w.Write((uint)m); return;
                    }
                case "smallmoney": w.Write((byte)4); w.Write((int)Math.Round((double)v * 10000)); return;
                case "decimal": case "numeric":
                    {
                        decimal d = (decimal)(double)v, unscaled = Math.Abs(d);
                        for (int i = 0; i < Math.Min(Scale, 20); i++) unscaled *= 10;
                        int[] bits = decimal.GetBits(Math.Round(unscaled, 0, MidpointRounding.AwayFromZero));
                        w.Write((byte)17);
                        w.Write((byte)(d < 0 ? 0 : 1));
                        w.Write(bits[0]); w.Write(bits[1]); w.Write(bits[2]); w.Write(0);
                        return;
                    }
                case "uniqueidentifier": w.Write((byte)16); w.Write(Guid.Parse((string)v).ToByteArray()); return;
            }
            if (IsDate)
            {
                DateTime d = ToDateTime(v);
                TimeSpan t = d.TimeOfDay;
                w.Write((byte)8);
                w.Write((int)(d.Date - BaseDate).TotalDays);
                w.Write((uint)Math.Min(25919999, Math.Round(t.TotalMilliseconds * 0.3)));
                return;
            }
            throw new SqlError(8114, "Type " + Name + " cannot be sent.");
        }

        /// <summary>Reads TYPE_INFO and a value of an RPC parameter. Returns the value as a stand-in value
        /// and the type the client sent.</summary>
        public static object ReadParam(BinaryReader r, out SqlType type)
        {
            byte tds = r.ReadByte();
            switch (tds)
            {
                case 0x26: // INTN
                    {
                        byte max = r.ReadByte();
                        type = max == 1 ? TinyInt : max == 2 ? SmallInt : max == 8 ? BigInt : Int;
                        byte len = r.ReadByte();
                        if (len == 0) return null;
                        return len == 1 ? r.ReadByte() : len == 2 ? r.ReadInt16() : len == 4 ? r.ReadInt32() : (object)r.ReadInt64();
                    }
                case 0x68: // BITN
                    {
                        r.ReadByte();
                        type = new SqlType("bit", 0, 0);
                        byte len = r.ReadByte();
                        return len == 0 ? null : (object)(r.ReadByte() != 0 ? 1L : 0L);
                    }
                case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                    {
                        r.ReadByte();
                        byte prec = r.ReadByte(), scale = r.ReadByte();
                        type = new SqlType("decimal", prec, scale);
                        byte len = r.ReadByte();
                        if (len == 0) return null;
                        bool positive = r.ReadByte() == 1;
                        var mag = new byte[16];
                        Buffer.BlockCopy(r.ReadBytes(len - 1), 0, mag, 0, len - 1);
                        var d = new decimal(BitConverter.ToInt32(mag, 0), BitConverter.ToInt32(mag, 4), BitConverter.ToInt32(mag, 8), !positive, (byte)Math.Min((int)scale, 28));
                        return (double)d;
                    }
                case 0x6E: // MONEYN
                    {
                        r.ReadByte();
                        type = new SqlType("money", 19, 4);
                        byte len = r.ReadByte();
                        if (len == 0) return null;
                        if (len == 4) return r.ReadInt32() / 10000.0;
                        long hi = r.ReadInt32();
                        long lo = r.ReadUInt32();
                        return ((hi << 32) | lo) / 10000.0;
                    }
                case 0x6D: // FLTN
                    {
                        r.ReadByte();
                        type = Float;
                        byte len = r.ReadByte();
                        return len == 0 ? null : len == 4 ? (double)r.ReadSingle() : (object)r.ReadDouble();
                    }
                case 0x6F: // DATETIMN
                    {
                        r.ReadByte();
                        type = new SqlType("datetime", 0, 0);
                        byte len = r.ReadByte();
                        if (len == 0) return null;
                        if (len == 4)
                        {
                            int days4 = r.ReadUInt16(), mins = r.ReadUInt16();
                            return FormatDate(BaseDate.AddDays(days4).AddMinutes(mins));
                        }
                        int days = r.ReadInt32();
                        uint ticks = r.ReadUInt32();
                        return FormatDate(BaseDate.AddDays(days).AddMilliseconds(Math.Round(ticks / 0.3)));
                    }
                case 0x24: // GUIDN
                    {
                        r.ReadByte();
                        type = new SqlType("uniqueidentifier", 0, 0);
                        byte len = r.ReadByte();
                        return len == 0 ? null : new Guid(r.ReadBytes(16)).ToString().ToUpperInvariant();
                    }
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: case 0xA5: case 0xAD:
                    {
                        bool unicode = tds == 0xE7 || tds == 0xEF, binary = tds == 0xA5 || tds == 0xAD;
                        ushort max = r.ReadUInt16();
                        Encoding enc = unicode ? Encoding.Unicode : Ansi;
                        if (!binary) enc = ReadCollation(r, enc);
                        string name = binary ? "varbinary" : unicode ? "nvarchar" : "varchar";
                        type = new SqlType(name, max == 0xFFFF ? -1 : unicode ? max / 2 : max, 0);
                        byte[] data;
                        if (max == 0xFFFF) data = ReadPlp(r);
                        else
                        {
                            ushort len = r.ReadUInt16();
                            data = len == 0xFFFF ? null : r.ReadBytes(len);
                        }
                        if (data == null) return null;
                        return binary ? (object)data : enc.GetString(data);
                    }
                case 0x23: case 0x63: case 0x22: // TEXT, NTEXT, IMAGE
                    {
                        r.ReadInt32();
                        Encoding enc = tds == 0x63 ? Encoding.Unicode : Ansi;
                        if (tds != 0x22) enc = ReadCollation(r, enc);
                        type = new SqlType(tds == 0x63 ? "ntext" : tds == 0x23 ? "text" : "image", -1, 0);
                        int len = r.ReadInt32();
                        if (len == -1) return null;
                        byte[] data = r.ReadBytes(len);
                        return tds == 0x22 ? (object)data : enc.GetString(data);
                    }
            }
            throw new SqlError(8016, "The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Data type 0x" + tds.ToString("X2") + " is unknown.");
        }

        static Encoding ReadCollation(BinaryReader r, Encoding unicodeOrAnsi)
        {
            uint info = r.ReadUInt32();
            byte sortId = r.ReadByte();
            if (unicodeOrAnsi == Encoding.Unicode) return unicodeOrAnsi;
            try
            {
                int lcid = (int)(info & 0xFFFFF);
                int cp = sortId != 0 ? 1252 : new CultureInfo(lcid).TextInfo.ANSICodePage;
                return cp == 936 ? Ansi : Encoding.GetEncoding(cp);
            }
            catch (Exception)
            {
                return Ansi;
            }
        }

        static byte[] ReadPlp(BinaryReader r)
        {
            ulong total = r.ReadUInt64();
            if (total == ulong.MaxValue) return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = r.ReadInt32();
                if (chunk == 0) break;
                ms.Write(r.ReadBytes(chunk), 0, chunk);
            }
            return ms.ToArray();
        }
    }
}
