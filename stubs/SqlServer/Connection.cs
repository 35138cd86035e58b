// Stand-in for SQL Server: one client connection. PRELOGIN (no encryption), LOGIN7 checked against
// the one configured login, then SQL batches, RPC requests and transaction-manager requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    sealed class Connection : IResultSink
    {
        readonly TcpClient client;
        readonly TdsStream io;
        readonly TdsWriter w = new TdsWriter();
        Session session;
        string loginDb;
        bool inProc;

        public Connection(TcpClient client)
        {
            this.client = client;
            io = new TdsStream(client.GetStream());
        }

        public void Run()
        {
            try
            {
                while (true)
                {
                    byte type, status;
                    byte[] msg = io.ReadMessage(out type, out status);
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: if (!Login(msg)) return; break;
                        case 0x01: Request(status, false, () => session.ExecuteBatch(Encoding.Unicode.GetString(msg, Headers(msg), msg.Length - Headers(msg)))); break;
                        case 0x03: Request(status, true, () => Rpc(msg)); break;
                        case 0x0E: Request(status, false, () => TransactionRequest(msg)); break;
                        case 0x06:
                            w.Done(TdsWriter.DONE, TdsWriter.ATTN, 0, 0);
                            io.WriteMessage(0x04, w.Take());
                            break;
                        default: return;
                    }
                }
            }
            catch (EndOfStreamException) { }
            catch (IOException) { }
            catch (Exception e)
            {
                Console.Error.WriteLine("connection: " + e);
            }
            finally
            {
                if (session != null)
                {
                    try { if (session.TranCount > 0) session.Rollback(); } catch (Exception) { }
                    session.Dispose();
                }
                client.Close();
            }
        }

        static int Headers(byte[] msg)
        {
            return msg.Length >= 4 ? BitConverter.ToInt32(msg, 0) : 0;
        }

        void PreLogin()
        {
            // options VERSION, ENCRYPTION (2 = not supported), INSTOPT, MARS (off), then the data
            var b = new List<byte>();
            int offset = 4 * 5 + 1;
            byte[][] data = { new byte[] { 10, 0, 0x10, 0x00, 0, 0 }, new byte[] { 2 }, new byte[] { 0 }, new byte[] { 0 } };
            byte[] ids = { 0, 1, 2, 4 };
            for (int i = 0; i < ids.Length; i++)
            {
                b.Add(ids[i]);
                b.Add((byte)(offset >> 8)); b.Add((byte)offset);
                b.Add((byte)(data[i].Length >> 8)); b.Add((byte)data[i].Length);
                offset += data[i].Length;
            }
            b.Add(0xFF);
            foreach (byte[] d in data) b.AddRange(d);
            io.WriteMessage(0x04, b.ToArray());
        }

        static string LoginString(byte[] m, int at)
        {
            int off = BitConverter.ToUInt16(m, at), len = BitConverter.ToUInt16(m, at + 2);
            return Encoding.Unicode.GetString(m, off, len * 2);
        }

        bool Login(byte[] m)
        {
            int packetSize = BitConverter.ToInt32(m, 8);
            bool sspi = (m[25] & 0x80) != 0;
            string user = LoginString(m, 40), db = LoginString(m, 68);
            int poff = BitConverter.ToUInt16(m, 44), plen = BitConverter.ToUInt16(m, 46);
            var pw = new byte[plen * 2];
            for (int i = 0; i < pw.Length; i++)
            {
                int x = m[poff + i] ^ 0xA5;
                pw[i] = (byte)(((x & 0x0F) << 4) | (x >> 4));
            }
            string password = Encoding.Unicode.GetString(pw);
            if (sspi || !string.Equals(user, Program.User, StringComparison.OrdinalIgnoreCase) || password != Program.Password)
                return LoginFailed(user, null);
            if (db.Length == 0) db = "master";
            string canon = Catalog.Canonical(db);
            if (canon == null) return LoginFailed(user, db);
            session = new Session(user, canon, this);
            loginDb = canon;
            int size = packetSize <= 0 ? 4096 : Math.Max(512, Math.Min(32767, packetSize));
            w.EnvChange(1, canon, "master");
            w.EnvChange(7, SqlType.Collation, new byte[0]);
            w.EnvChange(2, "us_english", "");
            w.LoginAck();
            w.EnvChange(4, size.ToString(), "4096");
            w.Done(TdsWriter.DONE, 0, 0, 0);
            io.WriteMessage(0x04, w.Take());
            io.PacketSize = size;
            return true;
        }

        bool LoginFailed(string user, string db)
        {
            if (db != null) w.Message(true, 4060, 1, 11, "Cannot open database \"" + db + "\" requested by the login. The login failed.", "", 1);
            w.Message(true, 18456, 1, 14, "Login failed for user '" + user + "'.", "", 1);
            w.Done(TdsWriter.DONE, TdsWriter.ERROR, 0, 0);
            io.WriteMessage(0x04, w.Take());
            return false;
        }

        /// <summary>Runs a request and sends its response; errors become an ERROR token and a final DONE with the error bit.</summary>
        void Request(byte status, bool rpc, Action body)
        {
            if (session == null) throw new IOException("request before login");
            if ((status & 0x08) != 0)
            {
                session.Reset(loginDb);
                w.EnvChange(18, new byte[0], new byte[0]);
            }
            inProc = rpc;
            try
            {
                body();
            }
            catch (Exception e)
            {
                SqlError err = e as SqlError;
                if (err == null && e is SqliteException) err = (SqlError)Session.Map((SqliteException)e);
                if (err == null)
                {
                    Console.Error.WriteLine("request: " + e);
                    err = new SqlError(50000, e.Message);
                }
                w.Message(true, err.Number, err.State, err.Class, err.Message, "", session.Line);
                w.Done(rpc ? TdsWriter.DONEPROC : TdsWriter.DONE, TdsWriter.ERROR, 0, 0);
                io.WriteMessage(0x04, w.Take());
                return;
            }
            if (!rpc) w.Done(TdsWriter.DONE, 0, 0, 0);
            io.WriteMessage(0x04, w.Take());
        }

        void Rpc(byte[] msg)
        {
            var r = new BinaryReader(new MemoryStream(msg, Headers(msg), msg.Length - Headers(msg)), Encoding.Unicode);
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                ushort nameLen = r.ReadUInt16();
                string proc;
                if (nameLen == 0xFFFF)
                {
                    ushort id = r.ReadUInt16();
                    // Only procedure id 10 (sp_executesql) is accepted. SQL Server also takes the
                    // other well-known ids, such as sp_prepare, sp_execute and sp_prepexec.
                    if (id != 10) throw new SqlError(2812, "Could not find stored procedure with id " + id + ".");
                    proc = "sp_executesql";
                }
                else proc = Encoding.Unicode.GetString(r.ReadBytes(nameLen * 2));
                r.ReadUInt16();
                var args = new List<ProcArg>();
                while (r.BaseStream.Position < r.BaseStream.Length)
                {
                    int next = msg[Headers(msg) + (int)r.BaseStream.Position];
                    if (next == 0xFF || next == 0x80 || next == 0xFE) break;
                    byte nl = r.ReadByte();
                    string name = nl > 0 ? Encoding.Unicode.GetString(r.ReadBytes(nl * 2)) : null;
                    byte st = r.ReadByte();
                    SqlType type;
                    object value = SqlType.ReadParam(r, out type);
                    args.Add(new ProcArg { Name = name, Value = value, Type = type, Output = (st & 1) != 0, Default = (st & 2) != 0 });
                }
                int status = session.Call(proc, args);
                w.ReturnStatus(status);
                for (int i = 0; i < args.Count; i++)
                    if (args[i].Output)
                        w.ReturnValue((ushort)i, args[i].Name, args[i].OutType ?? args[i].Type, args[i].OutType != null ? args[i].OutValue : args[i].Value);
                bool more = r.BaseStream.Position < r.BaseStream.Length;
                if (more) r.ReadByte();
                w.Done(TdsWriter.DONEPROC, more ? TdsWriter.MORE : (ushort)0, 0, 0);
            }
        }

        void TransactionRequest(byte[] msg)
        {
            int type = BitConverter.ToUInt16(msg, Headers(msg));
            // Request 9 (save transaction) is accepted but ignored, so no savepoint is made,
            // unlike SQL Server. The isolation level and name sent with a begin request are
            // ignored as well.
            if (type == 5) session.Begin();
            else if (type == 7) session.Commit();
            else if (type == 8) session.Rollback();
            else if (type != 9) throw new SqlError(50000, "Transaction request " + type + " is not supported.");
        }

        // ------------------------------------------------------------ IResultSink

        public void ResultSet(List<Column> cols, List<object[]> rows, bool count)
        {
            w.ColMetadata(cols);
            foreach (object[] row in rows) w.Row(cols, row);
            w.Done(inProc ? TdsWriter.DONEINPROC : TdsWriter.DONE, (ushort)(TdsWriter.MORE | (count ? TdsWriter.COUNT : 0)), TdsWriter.CmdSelect, rows.Count);
        }

        public void RowCount(ushort curCmd, long count)
        {
            w.Done(inProc ? TdsWriter.DONEINPROC : TdsWriter.DONE, TdsWriter.MORE | TdsWriter.COUNT, curCmd, count);
        }

        public void Message(bool error, int number, byte cls, string text)
        {
            w.Message(error, number, 1, cls, text, "", session.Line);
        }

        public void Database(string newDb, string oldDb)
        {
            w.EnvChange(1, newDb, oldDb);
        }

        public void Transaction(byte type, long newId, long oldId)
        {
            w.EnvChange(type, newId == 0 ? new byte[0] : BitConverter.GetBytes(newId), oldId == 0 ? new byte[0] : BitConverter.GetBytes(oldId));
        }
    }
}
