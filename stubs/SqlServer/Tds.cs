// SQL Server stand-in (a subset of TDS, calls handed to MariaDB): TDS packets, reading request data,
// writing response tokens, and the data types of parameters and table-valued parameter columns.
using System.Buffers.Binary;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn;

/// A TDS message is one or more packets (8-byte header, the last one flagged end-of-message).
sealed class PacketStream(Stream s)
{
    public int PacketSize = 4096;

    /// The next message (type, status of its first packet, payload), or null when the client has gone.
    public (byte Type, byte Status, byte[] Data)? Read()
    {
        var data = new MemoryStream();
        var h = new byte[8];
        byte type = 0, status = 0;
        for (bool first = true; ; first = false)
        {
            try { s.ReadExactly(h); } catch (EndOfStreamException) { return null; }
            var body = new byte[BinaryPrimitives.ReadUInt16BigEndian(h.AsSpan(2)) - 8];
            s.ReadExactly(body);
            data.Write(body);
            if (first) (type, status) = (h[0], h[1]);
            if ((h[1] & 0x01) != 0) return (type, status, data.ToArray());
        }
    }

    public void Write(byte type, byte[] data)
    {
        int off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(PacketSize - 8, data.Length - off);
            var p = new byte[n + 8];
            p[0] = type;
            p[1] = (byte)(off + n >= data.Length ? 0x01 : 0x00);
            BinaryPrimitives.WriteUInt16BigEndian(p.AsSpan(2), (ushort)p.Length);
            p[5] = 0x33; // SPID
            p[6] = id++;
            Array.Copy(data, off, p, 8, n);
            s.Write(p);
            off += n;
        } while (off < data.Length);
        s.Flush();
    }
}

/// Reads little-endian TDS data.
sealed class Rd(byte[] b)
{
    public int P;
    public bool More => P < b.Length;
    public byte Peek => b[P];
    public byte U8() => b[P++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(P)); P += 2; return v; }
    public uint U32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(P)); P += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(b.AsSpan(P)); P += 8; return v; }
    public byte[] Bytes(int n) { var v = b.AsSpan(P, n).ToArray(); P += n; return v; }
    public string Ucs2(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Ucs2(U8());
}

/// Writes a response: a stream of TDS tokens.
sealed class Wr
{
    public static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    readonly MemoryStream m = new();

    public byte[] ToArray() => m.ToArray();
    public Wr U8(int v) { m.WriteByte((byte)v); return this; }
    public Wr U16(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); m.Write(b); return this; }
    public Wr I32(int v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteInt32LittleEndian(b, v); m.Write(b); return this; }
    public Wr I64(long v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(b, v); m.Write(b); return this; }
    public Wr Bytes(byte[] v) { m.Write(v); return this; }
    public Wr BVarChar(string s) { s = s.Length > 255 ? s[..255] : s; return U8(s.Length).Bytes(Encoding.Unicode.GetBytes(s)); }
    public Wr USVarChar(string s) { s = s.Length > 4000 ? s[..4000] : s; return U16(s.Length).Bytes(Encoding.Unicode.GetBytes(s)); }

    /// A token whose body is preceded by its length (USHORT).
    public Wr Sized(byte token, Action<Wr> body)
    {
        var b = new Wr();
        body(b);
        var bytes = b.ToArray();
        return U8(token).U16(bytes.Length).Bytes(bytes);
    }

    public const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
    public Wr Done(byte token, int status, int curCmd, long count) => U8(token).U16(status).U16(curCmd).I64(count);

    public Wr Error(int number, string message, string proc) => Sized(0xAA, b =>
        b.I32(number).U8(1).U8(16).USVarChar(message).BVarChar("IXTENEX").BVarChar(proc).I32(1));

    /// A string value: USHORT length (0xFFFF null), or PLP (total length, chunks, terminator) for (max) types.
    public Wr Str(string? s, bool plp, Encoding enc)
    {
        var v = s == null ? null : enc.GetBytes(s);
        if (!plp) return v == null ? U16(0xFFFF) : U16(v.Length).Bytes(v);
        if (v == null) return I64(-1);
        I64(v.Length);
        if (v.Length > 0) I32(v.Length).Bytes(v);
        return I32(0);
    }
}

/// TYPE_INFO of a parameter or a table-valued parameter column, and reading its values.
sealed class TypeInfo
{
    static readonly Dictionary<byte, int> Fixed = new()
    {
        [0x1F] = 0, [0x30] = 1, [0x32] = 1, [0x34] = 2, [0x38] = 4, [0x3A] = 4, [0x3B] = 4,
        [0x3C] = 8, [0x3D] = 8, [0x3E] = 8, [0x7A] = 4, [0x7F] = 8,
    };
    public static Encoding Ansi => Encoding.GetEncoding(1252);

    public byte Type;
    public int Len; // bytes (fixed and nullable types) or max bytes (0xFFFF: a (max) type)
    public byte Prec, Scale;
    public byte[]? Collation;

    public bool IsChar => Type is 0xA7 or 0xAF or 0xE7 or 0xEF;
    public bool IsInt => Type is 0x30 or 0x34 or 0x38 or 0x7F or 0x26;
    public bool IsFloat => Type is 0x3B or 0x3E or 0x6D;
    public bool IsBit => Type is 0x32 or 0x68;
    public bool Plp => Len == 0xFFFF && Type is 0xA5 or 0xA7 or 0xAD or 0xAF or 0xE7 or 0xEF;
    public Encoding Enc => Type is 0xE7 or 0xEF ? Encoding.Unicode : Ansi;

    public static TypeInfo Read(Rd r)
    {
        var t = new TypeInfo { Type = r.U8() };
        if (Fixed.TryGetValue(t.Type, out int n)) t.Len = n;
        else switch (t.Type)
        {
            case 0x24 or 0x26 or 0x68 or 0x6D or 0x6E or 0x6F: t.Len = r.U8(); break; // guid, int, bit, float, money, datetime
            case 0x6A or 0x6C: t.Len = r.U8(); t.Prec = r.U8(); t.Scale = r.U8(); break; // decimal, numeric
            case 0x28: t.Len = 3; break; // date
            case 0xA5 or 0xAD: t.Len = r.U16(); break; // varbinary, binary
            case 0xA7 or 0xAF or 0xE7 or 0xEF: t.Len = r.U16(); t.Collation = r.Bytes(5); break; // (n)varchar, (n)char
            case 0xF3: break; // table-valued: the rest is read by Tvp.Read
            default: throw new NotSupportedException($"TDS data type 0x{t.Type:X2} is not supported by the SQL Server stand-in");
        }
        return t;
    }

    /// A value of this type; null for NULL.
    public object? ReadValue(Rd r)
    {
        byte[] v;
        if (Fixed.ContainsKey(Type)) v = r.Bytes(Len);
        else if (Plp)
        {
            if (r.U64() == ulong.MaxValue) return null;
            var m = new MemoryStream();
            for (uint n; (n = r.U32()) != 0;) m.Write(r.Bytes((int)n));
            v = m.ToArray();
        }
        else if (Type >= 0xA5)
        {
            int n = r.U16();
            if (n == 0xFFFF) return null;
            v = r.Bytes(n);
        }
        else
        {
            int n = r.U8();
            if (n == 0) return null;
            v = r.Bytes(n);
        }
        return Type switch
        {
            0x1F => null,
            _ when IsInt => v.Length switch { 1 => v[0], 2 => BitConverter.ToInt16(v), 4 => BitConverter.ToInt32(v), _ => BitConverter.ToInt64(v) },
            _ when IsBit => v[0] != 0,
            // a real goes on as the double it reads as (1.1f -> 1.1), not its binary value (1.100000023841858)
            _ when IsFloat => v.Length == 4 ? double.Parse(BitConverter.ToSingle(v).ToString(CultureInfo.InvariantCulture), CultureInfo.InvariantCulture) : BitConverter.ToDouble(v),
            0x3C or 0x6E or 0x7A => (v.Length == 4 ? BitConverter.ToInt32(v) : (long)BitConverter.ToInt32(v) << 32 | BitConverter.ToUInt32(v, 4)) / 10000m,
            0x3A or 0x3D or 0x6F => v.Length == 4
                ? new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(v)).AddMinutes(BitConverter.ToUInt16(v, 2))
                : new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(v)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(v, 4) * 10 / 3.0)),
            0x28 => DateTime.MinValue.AddDays(v[0] | v[1] << 8 | v[2] << 16),
            0x6A or 0x6C => Decimal(v),
            0x24 => new Guid(v),
            _ when IsChar => Enc.GetString(v),
            _ => v,
        };
    }

    decimal Decimal(byte[] v)
    {
        var m = new byte[16];
        Array.Copy(v, 1, m, 0, v.Length - 1);
        return new decimal(BitConverter.ToInt32(m, 0), BitConverter.ToInt32(m, 4), BitConverter.ToInt32(m, 8), v[0] == 0, Scale);
    }
}

/// A table-valued parameter: type name, column types, rows.
sealed class Tvp
{
    public string TypeName = "";
    public List<(TypeInfo Type, bool Default)> Columns = [];
    public List<object?[]> Rows = [];

    public static Tvp Read(Rd r)
    {
        var t = new Tvp();
        r.BVarChar(); r.BVarChar(); // database, schema
        t.TypeName = r.BVarChar();
        int count = r.U16();
        if (count != 0xFFFF) // 0xFFFF: no metadata (a null table)
            for (int i = 0; i < count; i++)
            {
                r.U32(); // user type
                int flags = r.U16();
                var type = TypeInfo.Read(r);
                r.BVarChar(); // column name (empty)
                t.Columns.Add((type, (flags & 0x0200) != 0));
            }
        for (byte token; (token = r.U8()) != 0;) // optional ORDER_UNIQUE (0x10) and COLUMN_ORDERING (0x11)
            r.P += r.U16() * (token == 0x10 ? 3 : 2);
        for (byte token; (token = r.U8()) == 0x01;)
            t.Rows.Add(t.Columns.Select(c => c.Default ? null : c.Type.ReadValue(r)).ToArray());
        return t;
    }
}
