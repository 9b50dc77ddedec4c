// Stand-in for SQL Server for this project: a small TDS 7.4 server over SQLite.
// This file is the network side: packets, PRELOGIN, LOGIN7, SQL batches, RPC sp_executesql,
// attention, and the result tokens that Mono's System.Data.SqlClient reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SqlServerStandIn
{
    public static class TdsServer
    {
        static int lastSpid = 50;

        public static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: mono SqlServer.exe <port> <database file> <schema .sql file>");
                return 2;
            }
            Database.Open(args[1], args[2]);
            TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
            listener.Start();
            Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                TdsSession session = new TdsSession(client, Interlocked.Increment(ref lastSpid));
                new Thread(session.Run) { IsBackground = true }.Start();
            }
        }
    }

    class TdsSession
    {
        // Collation sent at login and with every text column: LCID 0x0804, case- and accent-insensitive.
        public static readonly byte[] Collation = { 0x04, 0x08, 0x30, 0x00, 0x00 };

        readonly TcpClient client;
        readonly NetworkStream stream;
        readonly int spid;
        int packetSize = 4096;
        byte packetId;

        public TdsSession(TcpClient client, int spid)
        {
            this.client = client;
            this.stream = client.GetStream();
            this.spid = spid;
        }

        public void Run()
        {
            try
            {
                using (client)
                {
                    client.NoDelay = true;
                    byte type;
                    byte[] message;
                    while (ReadMessage(out type, out message))
                    {
                        TokenWriter w = new TokenWriter();
                        int newPacketSize = packetSize;
                        // Each request is answered before the next message is read, so an
                        // attention gets only its acknowledging DONE and has nothing left to
                        // cancel.
                        if (type == 0x12) Prelogin(w);
                        else if (type == 0x10) newPacketSize = Login(message, w);
                        else if (type == 0x01) Batch(message, w);
                        else if (type == 0x03) Rpc(message, w);
                        else if (type == 0x06) w.Done(0xFD, 0x0020, 0, 0);
                        else throw new InvalidDataException("unsupported packet type 0x" + type.ToString("X2"));
                        Send(w.ToArray());
                        packetSize = newPacketSize;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("connection " + spid + ": " + e.Message);
            }
        }

        bool ReadMessage(out byte type, out byte[] message)
        {
            MemoryStream body = new MemoryStream();
            byte[] header = new byte[8];
            type = 0;
            message = null;
            while (true)
            {
                if (!ReadFully(header, header.Length)) return false;
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] data = new byte[Math.Max(0, length - 8)];
                if (!ReadFully(data, data.Length)) return false;
                body.Write(data, 0, data.Length);
                if ((header[1] & 0x01) != 0) break;
            }
            message = body.ToArray();
            return true;
        }

        bool ReadFully(byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int n = stream.Read(buffer, done, count - done);
                if (n <= 0) return false;
                done += n;
            }
            return true;
        }

        void Send(byte[] payload)
        {
            int max = packetSize - 8;
            int offset = 0;
            do
            {
                int n = Math.Min(max, payload.Length - offset);
                bool last = offset + n == payload.Length;
                byte[] packet = new byte[n + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[4] = (byte)(spid >> 8);
                packet[5] = (byte)spid;
                packet[6] = ++packetId;
                Buffer.BlockCopy(payload, offset, packet, 8, n);
                stream.Write(packet, 0, packet.Length);
                offset += n;
            } while (offset < payload.Length);
        }

        /// <summary>
        /// The reply is the same for every client; the options the client sent are not read, unlike
        /// SQL Server.
        /// </summary>
        void Prelogin(TokenWriter w)
        {
            // Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS (off).
            byte[][] data = {
                new byte[] { 11, 0, 0x08, 0x34, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[] { 0, 0, 0, (byte)spid },
                new byte[] { 0x00 }
            };
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                w.Byte(i);
                w.Byte(offset >> 8);
                w.Byte(offset);
                w.Byte(0);
                w.Byte(data[i].Length);
                offset += data[i].Length;
            }
            w.Byte(0xFF);
            foreach (byte[] d in data) w.Bytes(d);
        }

        /// <summary>
        /// No user name or password is read or checked, unlike SQL Server, and whatever database is
        /// named, every query goes to the one SQLite file.
        /// </summary>
        int Login(byte[] m, TokenWriter w)
        {
            int size = BitConverter.ToInt32(m, 8);
            size = size == 0 ? 4096 : Math.Max(512, Math.Min(32767, size));
            int dbOffset = BitConverter.ToUInt16(m, 68);
            int dbLength = BitConverter.ToUInt16(m, 70);
            string database = dbLength > 0 ? Encoding.Unicode.GetString(m, dbOffset, dbLength * 2) : "master";

            w.WithLength(0xE3, t => { t.Byte(1); t.BVarChar(database); t.BVarChar("master"); });
            w.WithLength(0xE3, t => { t.Byte(7); t.Byte(5); t.Bytes(Collation); t.Byte(0); });
            w.WithLength(0xE3, t => { t.Byte(4); t.BVarChar(size.ToString()); t.BVarChar("4096"); });
            w.WithLength(0xAD, t =>
            {
                t.Byte(1);
                t.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
                t.BVarChar("Microsoft SQL Server");
                t.Bytes(new byte[] { 11, 0, 0x08, 0x34 });
            });
            w.Done(0xFD, 0, 0, 0);
            return size;
        }

        static int SkipAllHeaders(byte[] m)
        {
            return m.Length >= 4 ? BitConverter.ToInt32(m, 0) : 0;
        }

        void Batch(byte[] m, TokenWriter w)
        {
            int start = SkipAllHeaders(m);
            string sql = Encoding.Unicode.GetString(m, start, m.Length - start);
            WriteResult(w, Database.Execute(sql, new List<KeyValuePair<string, object>>()), false);
        }

        void Rpc(byte[] m, TokenWriter w)
        {
            ByteReader r = new ByteReader(m, SkipAllHeaders(m));
            int nameLength = r.U16();
            bool executeSql = nameLength == 0xFFFF
                ? r.U16() == 10
                : Encoding.Unicode.GetString(r.Take(nameLength * 2)).ToLowerInvariant().EndsWith("sp_executesql");
            r.U16();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (r.Position < m.Length && m[r.Position] != 0xFF && m[r.Position] != 0x80 && m[r.Position] != 0xFE)
            {
                string name = Encoding.Unicode.GetString(r.Take(r.U8() * 2));
                r.U8();
                parameters.Add(new KeyValuePair<string, object>(name, ReadValue(r)));
            }
            // Only sp_executesql runs; any other procedure gets this error, where SQL Server would
            // run it.
            if (!executeSql || parameters.Count == 0 || !(parameters[0].Value is string))
            {
                WriteResult(w, new Result { Error = "only sp_executesql with a statement is supported" }, true);
                return;
            }
            string sql = (string)parameters[0].Value;
            // The declaration string is dropped without being checked against the parameters that
            // follow, unlike SQL Server.
            parameters.RemoveRange(0, Math.Min(2, parameters.Count));
            WriteResult(w, Database.Execute(sql, parameters), true);
        }

        static object ReadValue(ByteReader r)
        {
            byte type = r.U8();
            switch (type)
            {
                case 0x26: case 0x68: case 0x6D: case 0x6F:
                    {
                        r.U8();
                        int length = r.U8();
                        return length == 0 ? null : ReadFixed(r, type, length);
                    }
                case 0x30: return ReadFixed(r, type, 1);
                case 0x32: return ReadFixed(r, type, 1);
                case 0x34: return ReadFixed(r, type, 2);
                case 0x38: return ReadFixed(r, type, 4);
                case 0x7F: return ReadFixed(r, type, 8);
                case 0x3B: return ReadFixed(r, type, 4);
                case 0x3E: return ReadFixed(r, type, 8);
                case 0x3D: return ReadFixed(r, type, 8);
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                    {
                        int max = r.U16();
                        if (type != 0xA5 && type != 0xAD) r.Take(5);
                        byte[] data = max == 0xFFFF ? r.Plp() : r.Var16();
                        return Text(type, data);
                    }
                case 0x63: case 0x23: case 0x22:
                    {
                        r.I32();
                        if (type != 0x22) r.Take(5);
                        int length = r.I32();
                        return Text(type, length < 0 ? null : r.Take(length));
                    }
                case 0x2A: case 0x28:
                    {
                        int scale = type == 0x2A ? r.U8() : 0;
                        int length = r.U8();
                        if (length == 0) return null;
                        long time = 0;
                        for (int i = 0; i < length - 3; i++) time |= (long)r.U8() << (8 * i);
                        int days = r.U8() | (r.U8() << 8) | (r.U8() << 16);
                        for (int i = scale; i < 7; i++) time *= 10;
                        return new DateTime(1, 1, 1).AddDays(days).AddTicks(time);
                    }
                // Types outside this list, such as decimal, money, uniqueidentifier, time and
                // datetimeoffset, end the whole connection through the exception, where SQL Server
                // accepts them.
                default:
                    throw new InvalidDataException("unsupported parameter type 0x" + type.ToString("X2"));
            }
        }

        static object ReadFixed(ByteReader r, byte type, int length)
        {
            if (type == 0x6F || type == 0x3D)
            {
                if (length == 4) return new DateTime(1900, 1, 1).AddDays(r.U16()).AddMinutes(r.U16());
                int days = r.I32();
                long ticks = (uint)r.I32();
                return new DateTime(1900, 1, 1).AddDays(days).AddTicks((long)Math.Round(ticks * 10000000.0 / 300));
            }
            if (type == 0x6D || type == 0x3B || type == 0x3E)
                return length == 4 ? (double)BitConverter.ToSingle(r.Take(4), 0) : BitConverter.ToDouble(r.Take(8), 0);
            if (type == 0x68 || type == 0x32) return r.U8() != 0 ? 1L : 0L;
            if (length == 1) return (long)r.U8();
            if (length == 2) return (long)BitConverter.ToInt16(r.Take(2), 0);
            if (length == 4) return (long)r.I32();
            return BitConverter.ToInt64(r.Take(8), 0);
        }

        static object Text(byte type, byte[] data)
        {
            if (data == null) return null;
            if (type == 0xE7 || type == 0xEF || type == 0x63) return Encoding.Unicode.GetString(data);
            if (type == 0xA7 || type == 0xAF || type == 0x23) return Encoding.GetEncoding(936).GetString(data);
            return data;
        }

        static void WriteResult(TokenWriter w, Result result, bool rpc)
        {
            if (result.Error != null)
            {
                w.Error(result.Error);
                w.Done(rpc ? 0xFE : 0xFD, 0x0002, 0, 0);
                return;
            }
            int command = 0;
            long count = result.Affected;
            if (result.Names != null)
            {
                command = 0xC1;
                count = result.Rows.Count;
                w.ColMetadata(result.Names, result.Types);
                foreach (object[] row in result.Rows) w.Row(row, result.Types);
            }
            if (!rpc)
            {
                w.Done(0xFD, 0x0010, command, count);
                return;
            }
            w.Done(0xFF, 0x0011, command, count);
            w.Byte(0x79);
            w.Int(0);
            w.Done(0xFE, 0, 0, 0);
        }
    }

    class ByteReader
    {
        readonly byte[] data;
        public int Position;

        public ByteReader(byte[] data, int position)
        {
            this.data = data;
            Position = position;
        }

        public byte[] Take(int count)
        {
            if (count < 0 || Position + count > data.Length) throw new InvalidDataException("message too short");
            byte[] result = new byte[count];
            Buffer.BlockCopy(data, Position, result, 0, count);
            Position += count;
            return result;
        }

        public byte U8() { return Take(1)[0]; }
        public int U16() { return BitConverter.ToUInt16(Take(2), 0); }
        public int I32() { return BitConverter.ToInt32(Take(4), 0); }

        public byte[] Var16()
        {
            int length = U16();
            return length == 0xFFFF ? null : Take(length);
        }

        public byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Take(8), 0);
            if (total == ulong.MaxValue) return null;
            MemoryStream result = new MemoryStream();
            int chunk;
            while ((chunk = I32()) != 0) result.Write(Take(chunk), 0, chunk);
            return result.ToArray();
        }
    }

    class TokenWriter
    {
        readonly MemoryStream buffer = new MemoryStream();

        public byte[] ToArray() { return buffer.ToArray(); }
        public void Byte(int value) { buffer.WriteByte((byte)value); }
        public void Bytes(byte[] value) { buffer.Write(value, 0, value.Length); }
        public void UShort(int value) { Bytes(BitConverter.GetBytes((ushort)value)); }
        public void Int(int value) { Bytes(BitConverter.GetBytes(value)); }
        public void Long(long value) { Bytes(BitConverter.GetBytes(value)); }

        public void BVarChar(string value)
        {
            if (value.Length > 255) value = value.Substring(0, 255);
            Byte(value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        public void WithLength(int token, Action<TokenWriter> body)
        {
            TokenWriter inner = new TokenWriter();
            body(inner);
            byte[] bytes = inner.ToArray();
            Byte(token);
            UShort(bytes.Length);
            Bytes(bytes);
        }

        public void Done(int token, int status, int command, long count)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(count);
        }

        public void Error(string message)
        {
            if (message.Length > 4000) message = message.Substring(0, 4000);
            WithLength(0xAA, t =>
            {
                t.Int(50000);
                t.Byte(1);
                t.Byte(16);
                t.UShort(message.Length);
                t.Bytes(Encoding.Unicode.GetBytes(message));
                t.BVarChar("RALNELIA");
                t.BVarChar("");
                t.Int(1);
            });
        }

        public void ColMetadata(string[] names, char[] types)
        {
            Byte(0x81);
            UShort(names.Length);
            for (int i = 0; i < names.Length; i++)
            {
                Int(0);
                UShort(0x0001);
                // Integer columns always go out as 4-byte int, so values beyond int were already
                // cut in Database.Convert; dates always go out as 8-byte datetime and everything
                // else as nvarchar(max), whatever the table declares.
                if (types[i] == 'i') { Byte(0x26); Byte(4); }
                else if (types[i] == 'd') { Byte(0x6F); Byte(8); }
                else { Byte(0xE7); UShort(0xFFFF); Bytes(TdsSession.Collation); }
                BVarChar(names[i]);
            }
        }

        public void Row(object[] values, char[] types)
        {
            Byte(0xD1);
            for (int i = 0; i < values.Length; i++)
            {
                object v = values[i];
                if (types[i] == 'i')
                {
                    if (v == null) { Byte(0); continue; }
                    Byte(4);
                    Int((int)v);
                }
                else if (types[i] == 'd')
                {
                    if (v == null) { Byte(0); continue; }
                    DateTime d = (DateTime)v;
                    int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                    long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / 10000000);
                    if (ticks >= 25920000) { days++; ticks = 0; }
                    Byte(8);
                    Int(days);
                    Int((int)(uint)ticks);
                }
                else if (v == null)
                {
                    Long(-1);
                }
                else
                {
                    byte[] bytes = Encoding.Unicode.GetBytes((string)v);
                    Long(bytes.Length);
                    if (bytes.Length > 0) { Int(bytes.Length); Bytes(bytes); }
                    Int(0);
                }
            }
        }
    }
}
