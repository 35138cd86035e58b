// Stand-in for SQL Server: TDS 7.4 packets and the response tokens the SqlClient of Mono reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A result column: name, type and the byte length announced for character data.</summary>
    sealed class Column
    {
        public string Name;
        public SqlType Type;
        public int MaxBytes;

        public Column(string name, SqlType type)
        {
            Name = name;
            Type = type;
        }

        /// <summary>Sets MaxBytes from the declared length and the longest value.</summary>
        public void Measure(IEnumerable<object> values)
        {
            if (!Type.IsString && !Type.IsBinary) return;
            int max = Type.Length > 0 ? Type.ByteLength : 0;
            foreach (object v in values)
            {
                byte[] b = Type.Bytes(v == null ? null : Type.Coerce(v, false));
                if (b != null && b.Length > max) max = b.Length;
            }
            MaxBytes = max;
        }
    }

    /// <summary>Reads request messages and writes response messages as TDS packets.</summary>
    sealed class TdsStream
    {
        readonly Stream s;
        public int PacketSize = 4096;

        public TdsStream(Stream s)
        {
            this.s = s;
        }

        void ReadExactly(byte[] buf, int count)
        {
            int got = 0;
            while (got < count)
            {
                int n = s.Read(buf, got, count - got);
                if (n <= 0) throw new EndOfStreamException();
                got += n;
            }
        }

        /// <summary>Reads one message; status is the status byte of its first packet.</summary>
        public byte[] ReadMessage(out byte type, out byte status)
        {
            var ms = new MemoryStream();
            var header = new byte[8];
            type = 0;
            status = 0;
            bool first = true;
            while (true)
            {
                ReadExactly(header, 8);
                int len = (header[2] << 8) | header[3];
                var body = new byte[len - 8];
                ReadExactly(body, body.Length);
                ms.Write(body, 0, body.Length);
                if (first) { type = header[0]; status = header[1]; first = false; }
                if ((header[1] & 0x01) != 0) return ms.ToArray();
            }
        }

        public void WriteMessage(byte type, byte[] data)
        {
            int max = PacketSize - 8, offset = 0;
            byte id = 1;
            do
            {
                int n = Math.Min(max, data.Length - offset);
                bool last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = type;
                packet[1] = (byte)(last ? 1 : 0);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                // Bytes 4 to 7 are left zero, so the SPID is always 0 here; SQL Server puts the
                // session's SPID in bytes 4 and 5 of every packet it sends.
                packet[6] = id++;
                Buffer.BlockCopy(data, offset, packet, 8, n);
                s.Write(packet, 0, packet.Length);
                offset += n;
            }
            while (offset < data.Length);
            s.Flush();
        }
    }

    /// <summary>Builds a token stream (the body of a tabular-result message).</summary>
    sealed class TdsWriter
    {
        public const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        public const ushort MORE = 0x01, ERROR = 0x02, COUNT = 0x10, ATTN = 0x20;
        public const ushort CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;

        MemoryStream ms = new MemoryStream();
        BinaryWriter w;
        /// <summary>
        /// Error and info messages always name this fixed server, where SQL Server reports its own
        /// instance name.
        /// </summary>
        public string ServerName = "STANDIN";

        public TdsWriter()
        {
            w = new BinaryWriter(ms, Encoding.Unicode);
        }

        public byte[] Take()
        {
            byte[] b = ms.ToArray();
            ms = new MemoryStream();
            w = new BinaryWriter(ms, Encoding.Unicode);
            return b;
        }

        void BVarChar(BinaryWriter bw, string s)
        {
            s = s ?? "";
            bw.Write((byte)s.Length);
            bw.Write(Encoding.Unicode.GetBytes(s));
        }

        /// <summary>Writes a token whose body is prefixed by its USHORT length.</summary>
        void Sized(byte token, Action<BinaryWriter> body)
        {
            var inner = new MemoryStream();
            var bw = new BinaryWriter(inner, Encoding.Unicode);
            body(bw);
            bw.Flush();
            w.Write(token);
            w.Write((ushort)inner.Length);
            w.Write(inner.ToArray());
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Sized(0xE3, bw => { bw.Write(type); BVarChar(bw, newValue); BVarChar(bw, oldValue); });
        }

        public void EnvChange(byte type, byte[] newValue, byte[] oldValue)
        {
            Sized(0xE3, bw =>
            {
                bw.Write(type);
                bw.Write((byte)newValue.Length); bw.Write(newValue);
                bw.Write((byte)oldValue.Length); bw.Write(oldValue);
            });
        }

        public void LoginAck()
        {
            Sized(0xAD, bw =>
            {
                bw.Write((byte)1);
                bw.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                BVarChar(bw, "Microsoft SQL Server");
                bw.Write(new byte[] { 10, 0, 0x10, 0x00 });
            });
        }

        public void Message(bool error, int number, byte state, byte cls, string text, string proc, int line)
        {
            Sized(error ? (byte)0xAA : (byte)0xAB, bw =>
            {
                bw.Write(number);
                bw.Write(state);
                bw.Write(cls);
                text = text ?? "";
                bw.Write((ushort)text.Length);
                bw.Write(Encoding.Unicode.GetBytes(text));
                BVarChar(bw, ServerName);
                BVarChar(bw, proc);
                bw.Write(line);
            });
        }

        public void Done(byte token, ushort status, ushort curCmd, long count)
        {
            w.Write(token);
            w.Write(status);
            w.Write(curCmd);
            w.Write(count);
        }

        public void ReturnStatus(int value)
        {
            w.Write((byte)0x79);
            w.Write(value);
        }

        public void ReturnValue(ushort ordinal, string name, SqlType type, object value)
        {
            w.Write((byte)0xAC);
            w.Write(ordinal);
            BVarChar(w, name);
            w.Write((byte)0x01);
            w.Write(0);
            w.Write((ushort)0x0001);
            var col = new Column(name, type);
            col.Measure(new[] { value });
            type.WriteTypeInfo(w, col.MaxBytes);
            type.WriteValue(w, value, col.MaxBytes);
        }

        public void ColMetadata(IList<Column> cols)
        {
            w.Write((byte)0x81);
            w.Write((ushort)cols.Count);
            foreach (Column c in cols)
            {
                w.Write(0);
                // Every column is flagged nullable here, whatever it holds; SQL Server sets this
                // bit from each column's declared nullability.
                w.Write((ushort)0x0001);
                c.Type.WriteTypeInfo(w, c.MaxBytes);
                if (c.Type.IsLong || c.MaxBytes > 8000) w.Write((byte)0);
                BVarChar(w, c.Name);
            }
        }

        public void Row(IList<Column> cols, object[] values)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < cols.Count; i++) cols[i].Type.WriteValue(w, values[i], cols[i].MaxBytes);
        }
    }
}
