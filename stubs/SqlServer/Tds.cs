// Stand-in for Microsoft SQL Server for this project's tests and local runs (not a real database server).
// Tds: TDS packets (MS-TDS 2.2.3), the byte-level reader and writer, the data types of parameters
// (TYPE_INFO, MS-TDS 2.2.5.4) and of result columns, and the tokens the server sends (MS-TDS 2.2.7).
using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>
    /// Frames TDS messages into packets and reassembles them, reads RPC parameters into .NET values
    /// (dates and text as strings, money and decimal as double), and writes result-column metadata,
    /// row values and DONE, ERROR and ENVCHANGE tokens. A message is split by PacketSize, and only
    /// its first packet's type and status are kept on reading.
    /// </summary>
    static class PT { public const byte Batch = 1, Rpc = 3, Reply = 4, Attention = 6, TransMgr = 14, Login7 = 16, PreLogin = 18; }

    /// <summary>Reads and writes whole TDS messages, splitting and reassembling packets.</summary>
    sealed class TdsStream
    {
        readonly Stream s; byte packetId; public int PacketSize = 4096;
        public TdsStream(Stream s) { this.s = s; }

        void ReadExact(byte[] b, int off, int n)
        {
            while (n > 0) { int r = s.Read(b, off, n); if (r <= 0) throw new EndOfStreamException(); off += r; n -= r; }
        }

        /// <summary>One message; status is that of its first packet (it carries the reset-connection bits).</summary>
        public byte[] Read(out byte type, out byte status)
        {
            var ms = new MemoryStream(); var h = new byte[8]; type = 0; status = 0; bool first = true;
            while (true)
            {
                ReadExact(h, 0, 8);
                int len = (h[2] << 8) | h[3];
                if (len < 8) throw new InvalidDataException("bad TDS packet length");
                var b = new byte[len - 8]; ReadExact(b, 0, b.Length); ms.Write(b, 0, b.Length);
                if (first) { type = h[0]; status = h[1]; first = false; }
                if ((h[1] & 1) != 0) return ms.ToArray();
            }
        }

        public void Write(byte type, byte[] data)
        {
            int max = PacketSize - 8, off = 0;
            do
            {
                int n = Math.Min(max, data.Length - off); bool last = off + n >= data.Length;
                var p = new byte[n + 8];
                p[0] = type; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
                // The SPID field is fixed at 51 on every packet of every connection, whereas SQL
                // Server writes the session's own SPID here.
                p[4] = 0; p[5] = 51; p[6] = ++packetId; p[7] = 0;
                Buffer.BlockCopy(data, off, p, 8, n); s.Write(p, 0, p.Length);
                off += n;
            } while (off < data.Length);
            s.Flush();
        }
    }

    sealed class Rd
    {
        public readonly byte[] B; public int P;
        public Rd(byte[] b, int p = 0) { B = b; P = p; }
        public bool End => P >= B.Length;
        public byte U8() => B[P++];
        public ushort U16() { var v = BitConverter.ToUInt16(B, P); P += 2; return v; }
        public int I32() { var v = BitConverter.ToInt32(B, P); P += 4; return v; }
        public uint U32() { var v = BitConverter.ToUInt32(B, P); P += 4; return v; }
        public long I64() { var v = BitConverter.ToInt64(B, P); P += 8; return v; }
        public byte[] Bytes(int n) { var r = new byte[n]; Buffer.BlockCopy(B, P, r, 0, n); P += n; return r; }
        public string UStr(int chars) { var r = Encoding.Unicode.GetString(B, P, chars * 2); P += chars * 2; return r; }
        public string BVarChar() => UStr(U8());
        public string USVarChar() => UStr(U16());
    }

    sealed class Wr
    {
        public readonly MemoryStream M = new MemoryStream();
        public Wr U8(int v) { M.WriteByte((byte)v); return this; }
        public Wr U16(int v) { M.WriteByte((byte)v); M.WriteByte((byte)(v >> 8)); return this; }
        public Wr I32(int v) { M.Write(BitConverter.GetBytes(v), 0, 4); return this; }
        public Wr I64(long v) { M.Write(BitConverter.GetBytes(v), 0, 8); return this; }
        public Wr Bytes(byte[] b) { M.Write(b, 0, b.Length); return this; }
        public Wr BVarChar(string s) { s ??= ""; if (s.Length > 255) s = s.Substring(0, 255); U8(s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
        public Wr USVarChar(string s) { s ??= ""; if (s.Length > 32000) s = s.Substring(0, 32000); U16(s.Length); return Bytes(Encoding.Unicode.GetBytes(s)); }
        public byte[] ToArray() => M.ToArray();
    }

    /// <summary>A parameter of an RPC request: name, flags, TDS type and its value as a .NET object (null for NULL).</summary>
    sealed class Param
    {
        public string Name; public bool Output, IsDefault; public byte Type; public int MaxLen; public byte Prec, Scale;
        public byte[] Collation; public object Value; public int Ordinal;
        public byte[] TypeInfo;   // raw TYPE_INFO, echoed back in RETURNVALUE
    }

    /// <summary>SQL Server data types as this stand-in sends them in COLMETADATA.</summary>
    enum ST { Int1, Int2, Int4, Int8, Bit, Decimal, Float4, Float8, DateTime, Guid, NVarChar, VarBinary }

    sealed class Col
    {
        public string Name; public ST Type; public byte Prec = 38, Scale; public bool Max;
        public Col(string name, ST type) { Name = name; Type = type; }
    }

    static class Tds
    {
        // Chinese_PRC_CI_AS: LCID 0x0804, ignore case/width/kana, sort id 0 (code page 936).
        public static readonly byte[] Collation = { 0x04, 0x08, 0xD0, 0x00, 0x00 };
        static readonly DateTime Epoch1900 = new DateTime(1900, 1, 1);

        public static Encoding EncodingFor(byte[] coll)
        {
            if (coll == null || coll.Length < 5) return Encoding.GetEncoding(936);
            if ((coll[3] & 0x04) != 0) return Encoding.UTF8;   // fUTF8
            int lcid = coll[0] | (coll[1] << 8) | ((coll[2] & 0x0F) << 16);
            if (coll[4] != 0) return Encoding.GetEncoding(1252);   // SQL_* sort orders used here are Latin1
            switch (lcid & 0xFFFF)
            {
                case 0x0804: case 0x1004: return Encoding.GetEncoding(936);
                case 0x0404: case 0x0C04: case 0x1404: return Encoding.GetEncoding(950);
                case 0x0411: return Encoding.GetEncoding(932);
                case 0x0412: return Encoding.GetEncoding(949);
                default: return Encoding.GetEncoding(1252);
            }
        }

        // ---------------------------------------------------------------- parameters (RPC)
        static bool IsPlpMax(byte t, int maxLen) => maxLen == 0xFFFF && (t == 0xA5 || t == 0xA7 || t == 0xE7);

        public static Param ReadParam(Rd r)
        {
            var p = new Param { Name = r.BVarChar() };
            byte flags = r.U8(); p.Output = (flags & 1) != 0; p.IsDefault = (flags & 2) != 0;
            int tiStart = r.P;
            byte t = p.Type = r.U8();
            switch (t)
            {
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3A: case 0x3B: case 0x3C: case 0x3D: case 0x3E: case 0x7A: case 0x1F:
                    break;   // fixed length
                case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: case 0x25: case 0x2D: case 0x27: case 0x2F:
                    p.MaxLen = r.U8(); if (t == 0x27 || t == 0x2F) p.Collation = r.Bytes(5); break;
                case 0x6A: case 0x6C: p.MaxLen = r.U8(); p.Prec = r.U8(); p.Scale = r.U8(); break;
                case 0x28: break;
                case 0x29: case 0x2A: case 0x2B: p.Scale = r.U8(); break;
                case 0xA5: case 0xAD: p.MaxLen = r.U16(); break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF: p.MaxLen = r.U16(); p.Collation = r.Bytes(5); break;
                case 0x23: case 0x63: p.MaxLen = r.I32(); p.Collation = r.Bytes(5); break;
                case 0x22: p.MaxLen = r.I32(); break;
                // Any type not listed throws here, whereas SQL Server also accepts other parameter
                // types, such as xml (0xF1) and table-valued (0xF3) parameters.
                default: throw new NotSupportedException("parameter type 0x" + t.ToString("X2") + " is not supported by this stand-in");
            }
            p.TypeInfo = new byte[r.P - tiStart]; Buffer.BlockCopy(r.B, tiStart, p.TypeInfo, 0, p.TypeInfo.Length);
            p.Value = ReadValue(r, p);
            return p;
        }

        static int FixedLen(byte t) => t switch { 0x30 => 1, 0x32 => 1, 0x34 => 2, 0x38 => 4, 0x7F => 8, 0x3A => 4, 0x3B => 4, 0x3C => 8, 0x3D => 8, 0x3E => 8, 0x7A => 4, _ => 0 };

        static object ReadValue(Rd r, Param p)
        {
            byte t = p.Type; byte[] data;
            if (t == 0x1F) return null;
            int fixedLen = FixedLen(t);
            if (fixedLen > 0) data = r.Bytes(fixedLen);
            else if (IsPlpMax(t, p.MaxLen))
            {
                ulong total = (ulong)r.I64();
                if (total == ulong.MaxValue) return null;
                var ms = new MemoryStream();
                while (true) { int n = r.I32(); if (n == 0) break; ms.Write(r.B, r.P, n); r.P += n; }
                data = ms.ToArray();
            }
            else if (t == 0x23 || t == 0x63 || t == 0x22)
            {
                int n = r.I32(); if (n == -1) return null; data = r.Bytes(n);
            }
            else if (t >= 0xA0)
            {
                int n = r.U16(); if (n == 0xFFFF) return null; data = r.Bytes(n);
            }
            else
            {
                int n = r.U8(); if (n == 0 && t != 0x27 && t != 0x25) return null; data = r.Bytes(n);
            }
            return Decode(t, p.Scale, data, p.Collation);
        }

        static object Decode(byte t, byte scale, byte[] d, byte[] coll)
        {
            switch (t)
            {
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x26: case 0x68:
                    {
                        long v = 0; for (int i = d.Length - 1; i >= 0; i--) v = (v << 8) | d[i];
                        if (d.Length == 2) v = (short)v; else if (d.Length == 4) v = (int)v;   // tinyint is unsigned
                        return t == 0x32 || t == 0x68 ? (v != 0 ? 1L : 0L) : v;
                    }
                case 0x3B: return (double)BitConverter.ToSingle(d, 0);
                case 0x3E: return BitConverter.ToDouble(d, 0);
                case 0x6D: return d.Length == 4 ? BitConverter.ToSingle(d, 0) : BitConverter.ToDouble(d, 0);
                case 0x3C: case 0x7A: case 0x6E:
                    long m = d.Length == 4 ? BitConverter.ToInt32(d, 0) : ((long)BitConverter.ToInt32(d, 0) << 32) | BitConverter.ToUInt32(d, 4);
                    return (double)(m / 10000m);
                case 0x6A: case 0x6C:
                    {
                        var mag = new BigInteger(new ReadOnlySpan<byte>(d, 1, d.Length - 1), isUnsigned: true);
                        decimal dv = (decimal)mag / (decimal)BigInteger.Pow(10, scale);
                        return (double)(d[0] == 0 ? -dv : dv);
                    }
                case 0x3D: case 0x6F when d.Length == 8:
                    return DateText(Epoch1900.AddDays(BitConverter.ToInt32(d, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(d, 4) * 10 / 3.0)));
                case 0x3A: case 0x6F:
                    return DateText(Epoch1900.AddDays(BitConverter.ToUInt16(d, 0)).AddMinutes(BitConverter.ToUInt16(d, 2)));
                case 0x28: return DateText(DateTime.MinValue.AddDays(d[0] | d[1] << 8 | d[2] << 16));
                case 0x29: return TimeOf(d, d.Length, scale).ToString(@"hh\:mm\:ss\.fffffff");
                case 0x2A: case 0x2B:
                    {
                        int tl = t == 0x2A ? d.Length - 3 : d.Length - 5;
                        var date = DateTime.MinValue.AddDays(d[tl] | d[tl + 1] << 8 | d[tl + 2] << 16);
                        return DateText(date + TimeOf(d, tl, scale));
                    }
                case 0x24: return new Guid(d).ToString();
                case 0xE7: case 0xEF: case 0x63:
                    return GuidLower(Encoding.Unicode.GetString(d));
                case 0xA7: case 0xAF: case 0x23: case 0x27: case 0x2F:
                    return GuidLower(EncodingFor(coll).GetString(d));
                default: return d;   // binary
            }
        }

        static TimeSpan TimeOf(byte[] d, int len, byte scale)
        {
            long v = 0; for (int i = len - 1; i >= 0; i--) v = (v << 8) | d[i];
            for (int i = scale; i < 7; i++) v *= 10;
            return TimeSpan.FromTicks(v);
        }

        static string GuidLower(string s) => Translator.IsGuidText(s) ? s.ToLowerInvariant() : s;
        public static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);

        // ---------------------------------------------------------------- result columns
        static int DecLen(byte prec) => prec <= 9 ? 5 : prec <= 19 ? 9 : prec <= 28 ? 13 : 17;

        /// <summary>TYPE_INFO of a result column or return value.</summary>
        public static void TypeInfo(Wr w, Col c)
        {
            switch (c.Type)
            {
                case ST.Int1: w.U8(0x26).U8(1); break;
                case ST.Int2: w.U8(0x26).U8(2); break;
                case ST.Int4: w.U8(0x26).U8(4); break;
                case ST.Int8: w.U8(0x26).U8(8); break;
                case ST.Bit: w.U8(0x68).U8(1); break;
                case ST.Decimal: w.U8(0x6A).U8(DecLen(c.Prec)).U8(c.Prec).U8(c.Scale); break;
                case ST.Float4: w.U8(0x6D).U8(4); break;
                case ST.Float8: w.U8(0x6D).U8(8); break;
                case ST.DateTime: w.U8(0x6F).U8(8); break;
                case ST.Guid: w.U8(0x24).U8(16); break;
                // Every nvarchar column gets this one fixed collation and, when not max, a length
                // of 8000 bytes, whereas SQL Server sends each column's own collation and declared
                // length.
                case ST.NVarChar: w.U8(0xE7).U16(c.Max ? 0xFFFF : 8000).Bytes(Collation); break;
                case ST.VarBinary: w.U8(0xA5).U16(c.Max ? 0xFFFF : 8000); break;
            }
        }

        public static void ColMetadata(Wr w, IList<Col> cols)
        {
            w.U8(0x81).U16(cols.Count);
            foreach (var c in cols)
            {
                // Every column is reported as nullable and updatable with user type 0, whereas SQL
                // Server reports each column's actual nullability, updatability and user type.
                w.I32(0).U16(0x0001 | 0x0008);   // user type; flags: nullable, read/write
                TypeInfo(w, c);
                w.BVarChar(c.Name);
            }
        }

        /// <summary>A value, already converted to the column's .NET type (long, bool, decimal, double, DateTime, Guid, string, byte[]) or null.</summary>
        public static void Value(Wr w, Col c, object v)
        {
            switch (c.Type)
            {
                case ST.Int1: case ST.Int2: case ST.Int4: case ST.Int8:
                    {
                        int n = c.Type == ST.Int1 ? 1 : c.Type == ST.Int2 ? 2 : c.Type == ST.Int4 ? 4 : 8;
                        if (v == null) { w.U8(0); break; }
                        long l = (long)v; w.U8(n); for (int i = 0; i < n; i++) w.U8((int)(l >> (8 * i)));
                        break;
                    }
                case ST.Bit: if (v == null) w.U8(0); else w.U8(1).U8((bool)v ? 1 : 0); break;
                case ST.Decimal:
                    {
                        if (v == null) { w.U8(0); break; }
                        int len = DecLen(c.Prec);
                        decimal d = Math.Round((decimal)v, c.Scale, MidpointRounding.AwayFromZero);
                        int[] bits = decimal.GetBits(d); int sc = (bits[3] >> 16) & 0xFF;
                        var mag = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
                        mag *= BigInteger.Pow(10, c.Scale - sc);
                        var mb = mag.ToByteArray(); var buf = new byte[len - 1];
                        Buffer.BlockCopy(mb, 0, buf, 0, Math.Min(mb.Length, buf.Length));
                        w.U8(len).U8(d < 0 ? 0 : 1).Bytes(buf);
                        break;
                    }
                case ST.Float4: if (v == null) w.U8(0); else w.U8(4).Bytes(BitConverter.GetBytes((float)(double)v)); break;
                case ST.Float8: if (v == null) w.U8(0); else w.U8(8).Bytes(BitConverter.GetBytes((double)v)); break;
                case ST.DateTime:
                    {
                        if (v == null) { w.U8(0); break; }
                        var dt = (DateTime)v; int days = (dt.Date - Epoch1900).Days;
                        long ticks = (long)Math.Round(dt.TimeOfDay.Ticks / (TimeSpan.TicksPerSecond / 300.0));
                        if (ticks >= 25920000) { days++; ticks = 0; }
                        w.U8(8).I32(days).I32((int)ticks);
                        break;
                    }
                case ST.Guid: if (v == null) w.U8(0); else w.U8(16).Bytes(((Guid)v).ToByteArray()); break;
                case ST.NVarChar: case ST.VarBinary:
                    {
                        byte[] b = v == null ? null : c.Type == ST.NVarChar ? Encoding.Unicode.GetBytes((string)v) : (byte[])v;
                        if (!c.Max) { if (b == null) w.U16(0xFFFF); else w.U16(b.Length).Bytes(b); break; }
                        if (b == null) { w.I64(-1); break; }
                        w.I64(b.Length);
                        if (b.Length > 0) w.I32(b.Length).Bytes(b);
                        w.I32(0);
                        break;
                    }
            }
        }

        // ---------------------------------------------------------------- tokens
        public const ushort DoneMore = 0x1, DoneError = 0x2, DoneInXact = 0x4, DoneCount = 0x10, DoneAttn = 0x20;

        public static void Done(Wr w, byte token, ushort status, ushort curCmd, long rows)
            => w.U8(token).U16(status).U16(curCmd).I64(rows);

        public static void Error(Wr w, int number, string msg, byte cls = 16, string proc = "", int line = 1)
        {
            var body = new Wr();
            // The state is always 1 and the server name is fixed, whereas SQL Server sends the
            // error's own state and its instance name.
            body.I32(number).U8(1).U8(cls).USVarChar(msg).BVarChar("SQLSTANDIN").BVarChar(proc).I32(line);
            var b = body.ToArray();
            w.U8(0xAA).U16(b.Length).Bytes(b);
        }

        public static void EnvChange(Wr w, byte type, byte[] newVal, byte[] oldVal)
        {
            w.U8(0xE3).U16(1 + 1 + newVal.Length + 1 + oldVal.Length).U8(type)
             .U8(newVal.Length).Bytes(newVal).U8(oldVal.Length).Bytes(oldVal);
        }

        public static void EnvChange(Wr w, byte type, string newVal, string oldVal)
        {
            var n = new Wr().BVarChar(newVal).ToArray(); var o = new Wr().BVarChar(oldVal).ToArray();
            w.U8(0xE3).U16(1 + n.Length + o.Length).U8(type).Bytes(n).Bytes(o);
        }
    }
}
