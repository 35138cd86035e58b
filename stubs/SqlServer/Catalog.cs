// Stand-in for SQL Server: one SQLite file per database in the data directory, with the catalog
// (sysobjects, syscolumns, systypes, sysdatabases) built from the stored procedure definitions and
// the SQLite schema.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Catalog
    {
        public static string DataDir;
        static readonly object Lock = new object();

        const string Bootstrap = @"
CREATE TABLE IF NOT EXISTS __objects (id INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar(128) COLLATE NOCASE NOT NULL UNIQUE,
  xtype char(2) NOT NULL, definition ntext);
CREATE TABLE IF NOT EXISTS __params (objid int NOT NULL, colorder smallint NOT NULL, name nvarchar(128) COLLATE NOCASE,
  xtype tinyint, typename nvarchar(128), prec smallint, scale tinyint, length smallint, isoutput int, PRIMARY KEY (objid, colorder));
CREATE VIEW IF NOT EXISTS sysobjects AS SELECT name, id, xtype, xtype AS type, 1 AS uid, 0 AS parent_obj, 0 AS status FROM __objects;
CREATE VIEW IF NOT EXISTS syscolumns AS
  SELECT objid AS id, name, colorder, xtype, xtype AS xusertype, length, prec, scale, CASE WHEN isoutput = 1 THEN 4 ELSE 0 END AS colstat,
    isoutput AS isoutparam, 1 AS isnullable FROM __params
  UNION ALL
  SELECT o.id, c.name, c.cid + 1, CASE
    WHEN lower(c.type) LIKE '%nvarchar%' THEN 231 WHEN lower(c.type) LIKE '%nchar%' THEN 239 WHEN lower(c.type) LIKE '%ntext%' THEN 99
    WHEN lower(c.type) LIKE '%varchar%' THEN 167 WHEN lower(c.type) LIKE '%datetime%' THEN 61 WHEN lower(c.type) LIKE '%uniqueidentifier%' THEN 36
    WHEN lower(c.type) LIKE '%char%' THEN 175 WHEN lower(c.type) LIKE '%bigint%' THEN 127 WHEN lower(c.type) LIKE '%smallint%' THEN 52
    WHEN lower(c.type) LIKE '%tinyint%' THEN 48 WHEN lower(c.type) LIKE '%int%' THEN 56 WHEN lower(c.type) LIKE '%bit%' THEN 104
    WHEN lower(c.type) LIKE '%decimal%' THEN 106 WHEN lower(c.type) LIKE '%numeric%' THEN 108 WHEN lower(c.type) LIKE '%smallmoney%' THEN 122
    WHEN lower(c.type) LIKE '%money%' THEN 60 WHEN lower(c.type) LIKE '%float%' THEN 62 WHEN lower(c.type) LIKE '%real%' THEN 59
    WHEN lower(c.type) LIKE '%text%' THEN 35 ELSE 167 END, 0, 0, 0, 0, 0, 0, 1 - c.""notnull""
  FROM __objects o, pragma_table_info(o.name) c WHERE o.xtype IN ('U', 'V');
CREATE VIEW IF NOT EXISTS systypes AS SELECT column1 AS name, column2 AS xtype, column2 AS xusertype FROM (VALUES
  ('bigint',127),('binary',173),('bit',104),('char',175),('datetime',61),('decimal',106),('float',62),('image',34),('int',56),
  ('money',60),('nchar',239),('ntext',99),('numeric',108),('nvarchar',231),('real',59),('smalldatetime',58),('smallint',52),
  ('smallmoney',122),('sql_variant',98),('sysname',231),('text',35),('timestamp',189),('tinyint',48),('uniqueidentifier',36),
  ('varbinary',165),('varchar',167));";

        /// <summary>Path of an existing database file (name compared without case), or null.</summary>
        public static string PathOf(string db)
        {
            if (string.IsNullOrEmpty(db) || db.IndexOfAny(new[] { '/', '\\' }) >= 0) return null;
            foreach (string f in Directory.GetFiles(DataDir, "*.db"))
                if (string.Equals(Path.GetFileNameWithoutExtension(f), db, StringComparison.OrdinalIgnoreCase)) return f;
            return null;
        }

        /// <summary>The name of a database as it was created, or null when it does not exist.</summary>
        public static string Canonical(string db)
        {
            string p = PathOf(db);
            return p == null ? null : Path.GetFileNameWithoutExtension(p);
        }

        public static List<string> Names()
        {
            return Directory.GetFiles(DataDir, "*.db").Select(f => Path.GetFileNameWithoutExtension(f)).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();
        }

        public static void Create(string db)
        {
            lock (Lock)
            {
                if (string.IsNullOrEmpty(db) || db.IndexOfAny(new[] { '/', '\\', '.' }) >= 0) throw new SqlError(102, "Incorrect syntax near '" + db + "'.");
                if (PathOf(db) != null) throw new SqlError(1801, "Database '" + db + "' already exists. Choose a different database name.");
                using (var c = new SqliteConnection("Data Source=" + Path.Combine(DataDir, db + ".db")))
                {
                    c.Open();
                    Exec(c, "PRAGMA journal_mode=WAL;" + Bootstrap);
                }
            }
        }

        /// <summary>
        /// Drop does not check whether the database is in use, unlike SQL Server, which refuses
        /// with error 3702 while any session is using it.
        /// </summary>
        public static void Drop(string db)
        {
            string p = PathOf(db);
            if (p == null) throw new SqlError(3701, "Cannot drop the database '" + db + "', because it does not exist or you do not have permission.");
            SqliteConnection.ClearAllPools();
            foreach (string f in new[] { p, p + "-wal", p + "-shm" }) if (File.Exists(f)) File.Delete(f);
        }

        public static SqliteConnection Open(string db)
        {
            string p = PathOf(db);
            if (p == null) throw new SqlError(911, "Database '" + db + "' does not exist. Make sure that the name is entered correctly.");
            var c = new SqliteConnection("Data Source=" + p + ";Pooling=False");
            c.Open();
            // Foreign keys are switched off here, so they are not enforced, unlike SQL Server,
            // which enforces FOREIGN KEY constraints.
            Exec(c, "PRAGMA busy_timeout=15000; PRAGMA foreign_keys=OFF;");
            if (Scalar(c, "SELECT count(*) FROM sqlite_master WHERE name = 'systypes'").ToString() == "0") Exec(c, Bootstrap);
            return c;
        }

        public static void Exec(SqliteConnection c, string sql)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.ExecuteNonQuery();
            }
        }

        public static object Scalar(SqliteConnection c, string sql, params object[] args)
        {
            using (var cmd = c.CreateCommand())
            {
                cmd.CommandText = sql;
                for (int i = 0; i < args.Length; i++) cmd.Parameters.Add(new SqliteParameter("@a" + i, args[i]));
                object v = cmd.ExecuteScalar();
                return v is DBNull ? null : v;
            }
        }

        /// <summary>Brings __objects in line with the tables and views of the file (after DDL).</summary>
        public static void Sync(SqliteConnection c, string schema)
        {
            string s = Token.Quote(schema) + ".";
            Exec(c, "INSERT OR IGNORE INTO " + s + "__objects (name, xtype) SELECT name, CASE type WHEN 'table' THEN 'U' ELSE 'V' END FROM " + s +
                "sqlite_master WHERE type IN ('table', 'view') AND name NOT LIKE 'sqlite%' AND substr(name, 1, 2) <> '__' AND name NOT IN ('sysobjects', 'syscolumns', 'systypes');" +
                "DELETE FROM " + s + "__objects WHERE xtype IN ('U', 'V') AND name NOT IN (SELECT name FROM " + s + "sqlite_master);");
        }

        /// <summary>Fills the connection's temp.sysdatabases with the database files.</summary>
        public static void RefreshSysDatabases(SqliteConnection c)
        {
            // In this stub, dbid is just the position in name order and crdate keeps only the
            // date. SQL Server gives master, tempdb, model and msdb fixed ids 1 to 4 and keeps the
            // time of creation.
            Exec(c, "CREATE TEMP TABLE IF NOT EXISTS sysdatabases (name nvarchar(128) COLLATE NOCASE, dbid smallint, sid varbinary(85), mode smallint, status int, crdate TEXT datetime, filename nvarchar(260), cmptlevel tinyint); DELETE FROM temp.sysdatabases;");
            int id = 1;
            foreach (string n in Names())
                Scalar(c, "INSERT INTO temp.sysdatabases (name, dbid, mode, status, crdate, filename, cmptlevel) VALUES (@a0, @a1, 0, 0, @a2, @a3, 90)",
                    n, (long)id++, SqlType.FormatDate(File.GetCreationTime(PathOf(n)).Date), PathOf(n));
        }

        // ---------------------------------------------------------------- procedures

        public static void SaveProcedure(SqliteConnection c, string schema, Procedure p, bool alter, string xtype = "P")
        {
            string s = Token.Quote(schema) + ".";
            object id = Scalar(c, "SELECT id FROM " + s + "__objects WHERE name = @a0", p.Name);
            if (id != null && !alter) throw new SqlError(2714, "There is already an object named '" + p.Name + "' in the database.");
            if (id == null && alter) throw new SqlError(208, "Invalid object name '" + p.Name + "'.");
            if (id == null)
            {
                Scalar(c, "INSERT INTO " + s + "__objects (name, xtype, definition) VALUES (@a0, @a2, @a1)", p.Name, p.Text, xtype);
                id = Scalar(c, "SELECT id FROM " + s + "__objects WHERE name = @a0", p.Name);
            }
            else Scalar(c, "UPDATE " + s + "__objects SET definition = @a1 WHERE id = @a0", id, p.Text);
            Scalar(c, "DELETE FROM " + s + "__params WHERE objid = @a0", id);
            int order = 1;
            foreach (Param prm in p.Params)
                Scalar(c, "INSERT INTO " + s + "__params (objid, colorder, name, xtype, typename, prec, scale, length, isoutput) VALUES (@a0, @a1, @a2, @a3, @a4, @a5, @a6, @a7, @a8)",
                    id, (long)order++, prm.DeclaredName, (long)prm.Type.XType, prm.Type.ToString(), (long)prm.Type.Precision, (long)prm.Type.Scale, (long)prm.Type.ByteLength, prm.Output ? 1L : 0L);
        }

        public static void DropProcedure(SqliteConnection c, string schema, string name, string xtype = "P")
        {
            string s = Token.Quote(schema) + ".";
            object id = Scalar(c, "SELECT id FROM " + s + "__objects WHERE name = @a0 AND xtype = @a1", name, xtype);
            if (id == null) throw new SqlError(3701, "Cannot drop the procedure '" + name + "', because it does not exist or you do not have permission.");
            Scalar(c, "DELETE FROM " + s + "__params WHERE objid = @a0", id);
            Scalar(c, "DELETE FROM " + s + "__objects WHERE id = @a0", id);
        }

        static readonly Dictionary<string, Procedure> Parsed = new Dictionary<string, Procedure>();

        /// <summary>The stored procedure of that name in the schema, parsed, or null.</summary>
        public static Procedure LoadProcedure(SqliteConnection c, string schema, string name, string xtype = "P")
        {
            object text = Scalar(c, "SELECT definition FROM " + Token.Quote(schema) + ".__objects WHERE name = @a0 AND xtype = @a1", name, xtype);
            if (text == null) return null;
            lock (Parsed)
            {
                Procedure p;
                if (!Parsed.TryGetValue((string)text, out p))
                {
                    p = Parser.ParseProcedure((string)text);
                    Parsed[(string)text] = p;
                }
                return p;
            }
        }
    }
}
