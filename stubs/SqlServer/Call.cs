// SQL Server stand-in (a subset of TDS, calls handed to MariaDB): runs one stored procedure call as a
// MariaDB CALL and writes its result sets, output parameters and rows affected as TDS tokens.
using System.Globalization;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

/// An error reported to the client with a SQL Server error number.
sealed class SqlError(int number, string message) : Exception(message)
{
    public int Number => number;
}

sealed class Call(MySqlConnection db, Wr w)
{
    enum Kind { Int, BigInt, Float, Bit, Str }
    const int SELECT = 0xC1, RPC = 0xE0; // DONE CurCmd values; SqlClient counts only non-SELECT rows affected

    public void Run(string proc, List<Param> ps)
    {
        var temps = new List<string>();
        try
        {
            if (db.State != System.Data.ConnectionState.Open) { db.Close(); db.Open(); }
            var declared = Declared(proc) ?? throw new SqlError(2812, $"Could not find stored procedure '{proc}'.");
            Param? Sent(string name) => ps.FirstOrDefault(p => p.Tvp == null && Same(p.Name, name));
            foreach (var p in ps.Where(p => p.Tvp == null && !declared.Any(d => Same(p.Name, d.Name))))
                throw new SqlError(8144, $"Procedure or function {proc} has too many arguments specified ({p.Name}).");

            foreach (var p in ps.Where(p => p.Tvp != null))
            {
                temps.Add(p.Name.TrimStart('@'));
                FillTemp(p.Name.TrimStart('@'), p.Tvp!);
            }

            // IN parameters are bound as command parameters; OUT and INOUT ones go through user variables
            using var cmd = db.CreateCommand();
            var args = new List<string>();
            var outs = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase); // name -> user variable
            for (int i = 0; i < declared.Count; i++)
            {
                var (name, mode) = declared[i];
                // A declared parameter that the client did not send is bound as NULL. SQL Server
                // instead fails with error 201 when that parameter has no default.
                object value = Sent(name)?.Value ?? DBNull.Value;
                if (mode == "IN")
                {
                    args.Add($"@a{i}");
                    cmd.Parameters.AddWithValue($"@a{i}", value);
                }
                else
                {
                    outs[name] = $"@_out{i}";
                    Execute($"SET @_out{i} = @v", value);
                    args.Add($"@_out{i}");
                }
            }
            cmd.CommandText = $"CALL {Quote(proc)}({string.Join(", ", args)})";
            long affected;
            using (var reader = cmd.ExecuteReader())
            {
                do if (reader.FieldCount > 0) ResultSet(reader); while (reader.NextResult());
                affected = Math.Max(reader.RecordsAffected, 0);
            }

            var outValues = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
            if (outs.Count > 0 && ps.Any(p => p.ByRef))
                using (var select = Command($"SELECT {string.Join(", ", outs.Values)}"))
                using (var reader = select.ExecuteReader())
                {
                    reader.Read();
                    int i = 0;
                    foreach (var name in outs.Keys) outValues[name] = Plain(reader.GetValue(i++));
                }

            w.U8(0x79).I32(0); // RETURNSTATUS
            for (int i = 0; i < ps.Count; i++)
                if (ps[i].ByRef)
                    ReturnValue(i, ps[i], outValues.TryGetValue(ps[i].Name.TrimStart('@'), out var v) ? v : ps[i].Value);
            w.Done(Wr.DONEPROC, 0x10, RPC, affected);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"{proc}: {e.Message}");
            // Any failure that is not a SqlError goes out as error 50000 with the MariaDB message.
            // SQL Server would instead give its own error number for the same cause.
            w.Error(e is SqlError s ? s.Number : 50000, e.Message, proc).Done(Wr.DONEPROC, 0x02, RPC, 0);
        }
        finally
        {
            foreach (var t in temps)
                try { Execute($"DROP TEMPORARY TABLE IF EXISTS {Quote(t)}"); } catch (Exception) { }
        }
    }

    static bool Same(string sent, string declared) => string.Equals(sent.TrimStart('@'), declared, StringComparison.OrdinalIgnoreCase);
    static string Quote(string name) => "`" + name.Replace("`", "``") + "`";
    static object? Plain(object v) => v switch { DBNull => null, byte[] b => Encoding.UTF8.GetString(b), _ => v };

    MySqlCommand Command(string sql, object? value = null)
    {
        var c = db.CreateCommand();
        c.CommandText = sql;
        if (value != null) c.Parameters.AddWithValue("@v", value);
        return c;
    }

    void Execute(string sql, object? value = null) { using var c = Command(sql, value); c.ExecuteNonQuery(); }

    /// The procedure's parameters (name, IN/OUT/INOUT) in order, or null if there is no such procedure.
    List<(string Name, string Mode)>? Declared(string proc)
    {
        using var c = Command(@"SELECT p.PARAMETER_NAME, p.PARAMETER_MODE FROM information_schema.ROUTINES r
            LEFT JOIN information_schema.PARAMETERS p ON p.SPECIFIC_SCHEMA = r.ROUTINE_SCHEMA AND p.SPECIFIC_NAME = r.ROUTINE_NAME
              AND p.ROUTINE_TYPE = 'PROCEDURE' AND p.PARAMETER_NAME IS NOT NULL
            WHERE r.ROUTINE_SCHEMA = DATABASE() AND r.ROUTINE_TYPE = 'PROCEDURE' AND r.ROUTINE_NAME = @v
            ORDER BY p.ORDINAL_POSITION", proc);
        using var r = c.ExecuteReader();
        List<(string, string)>? list = null;
        while (r.Read())
        {
            list ??= [];
            if (!r.IsDBNull(0)) list.Add((r.GetString(0), r.GetString(1)));
        }
        return list;
    }

    /// A table-valued parameter becomes a temporary table shaped like the table named by its type, holding its rows.
    void FillTemp(string table, Tvp tvp)
    {
        Execute($"DROP TEMPORARY TABLE IF EXISTS {Quote(table)}");
        var columns = new List<(string Name, string Type)>();
        using (var c = Command(@"SELECT COLUMN_NAME, COLUMN_TYPE FROM information_schema.COLUMNS
            WHERE TABLE_SCHEMA = DATABASE() AND TABLE_NAME = @v ORDER BY ORDINAL_POSITION", tvp.TypeName))
        using (var r = c.ExecuteReader())
            while (r.Read()) columns.Add((Quote(r.GetString(0)), r.GetString(1)));
        if (columns.Count == 0)
            throw new SqlError(2715, $"Column, parameter, or variable @{table}. : Cannot find data type {tvp.TypeName}.");
        if (tvp.Columns.Count > columns.Count)
            throw new SqlError(8158, $"Table-valued parameter @{table} has {tvp.Columns.Count} columns where type {tvp.TypeName} has {columns.Count}.");
        Execute($"CREATE TEMPORARY TABLE {Quote(table)} ({string.Join(", ", columns.Select(c => $"{c.Name} {c.Type}"))})");

        var names = string.Join(", ", columns.Take(tvp.Columns.Count).Select(c => c.Name));
        foreach (var chunk in tvp.Rows.Chunk(200)) // columns by ordinal
        {
            using var c = db.CreateCommand();
            var values = chunk.Select((row, i) => "(" + string.Join(", ", row.Select((v, j) =>
            {
                c.Parameters.AddWithValue($"@r{i}_{j}", v ?? DBNull.Value);
                return $"@r{i}_{j}";
            })) + ")");
            c.CommandText = $"INSERT INTO {Quote(table)} ({names}) VALUES {string.Join(", ", values)}";
            c.ExecuteNonQuery();
        }
    }

    /// One result set: COLMETADATA, ROWs, DONEINPROC with the row count. Read whole first, so a failure sends nothing of it.
    void ResultSet(MySqlDataReader reader)
    {
        var schema = reader.GetColumnSchema();
        int n = schema.Count;
        var kinds = new Kind[n];
        var plp = new bool[n];
        for (int i = 0; i < n; i++)
        {
            var type = Nullable.GetUnderlyingType(schema[i].DataType!) ?? schema[i].DataType;
            // Decimal columns go out as float, and date and time columns go out as text through
            // Text. SQL Server sends these as decimal, date or datetime types, so a client here
            // reads a double or a string where it would otherwise get a decimal or a DateTime.
            kinds[i] = type == typeof(bool) || schema[i].DataTypeName == "BIT" && schema[i].ColumnSize == 1 ? Kind.Bit
                : type == typeof(int) || type == typeof(short) || type == typeof(sbyte) || type == typeof(byte) || type == typeof(ushort) ? Kind.Int
                : type == typeof(long) || type == typeof(uint) || type == typeof(ulong) ? Kind.BigInt
                : type == typeof(double) || type == typeof(float) || type == typeof(decimal) ? Kind.Float
                : Kind.Str;
        }
        var rows = new List<object?[]>();
        while (reader.Read())
        {
            var row = new object?[n];
            for (int i = 0; i < n; i++)
            {
                var v = reader.IsDBNull(i) ? null : reader.GetValue(i);
                row[i] = v == null ? null : kinds[i] switch
                {
                    Kind.Bit => Convert.ToBoolean(v),
                    Kind.Int => Convert.ToInt32(v),
                    Kind.BigInt => Convert.ToInt64(v),
                    Kind.Float => Convert.ToDouble(v),
                    _ => Text(v, schema[i].DataTypeName),
                };
                // Whether a column is nvarchar(max) depends on the values read: one string over
                // 4000 characters makes the whole column PLP. SQL Server takes a column's type
                // from the query, not from the rows it returns.
                if (row[i] is string { Length: > 4000 }) plp[i] = true;
            }
            rows.Add(row);
        }

        w.U8(0x81).U16(n); // COLMETADATA
        for (int i = 0; i < n; i++)
        {
            w.I32(0).U16(0x0001); // user type, flags: nullable
            _ = kinds[i] switch
            {
                Kind.Int => w.U8(0x26).U8(4),
                Kind.BigInt => w.U8(0x26).U8(8),
                Kind.Float => w.U8(0x6D).U8(8),
                Kind.Bit => w.U8(0x68).U8(1),
                _ => w.U8(0xE7).U16(plp[i] ? 0xFFFF : 8000).Bytes(Wr.Collation),
            };
            w.BVarChar(schema[i].ColumnName);
        }
        foreach (var row in rows)
        {
            w.U8(0xD1); // ROW
            for (int i = 0; i < n; i++)
                _ = (kinds[i], row[i]) switch
                {
                    (Kind.Str, var v) => w.Str((string?)v, plp[i], Encoding.Unicode),
                    (_, null) => w.U8(0),
                    (_, int v) => w.U8(4).I32(v),
                    (_, long v) => w.U8(8).I64(v),
                    (_, double v) => w.U8(8).I64(BitConverter.DoubleToInt64Bits(v)),
                    (_, bool v) => w.U8(1).U8(v ? 1 : 0),
                    _ => throw new InvalidOperationException(),
                };
        }
        w.Done(Wr.DONEINPROC, 0x11, SELECT, rows.Count); // more, count
    }

    static string Text(object v, string? typeName) => v switch
    {
        DateTime d => d.ToString(typeName == "DATE" ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
        byte[] b => Encoding.UTF8.GetString(b),
        _ => Convert.ToString(v, CultureInfo.InvariantCulture) ?? "",
    };

    /// RETURNVALUE of an output parameter, in the type the client declared it with.
    void ReturnValue(int ordinal, Param p, object? v)
    {
        var t = p.Type;
        w.U8(0xAC).U16(ordinal).BVarChar(p.Name).U8(0x01).I32(0).U16(0x0001);
        if (t.IsInt)
        {
            int size = t.Type switch { 0x30 => 1, 0x34 => 2, 0x38 => 4, 0x7F => 8, _ => t.Len };
            w.U8(0x26).U8(size);
            if (v == null) { w.U8(0); return; }
            var bytes = BitConverter.GetBytes(Convert.ToInt64(v, CultureInfo.InvariantCulture));
            w.U8(size).Bytes(bytes[..size]);
        }
        else if (t.IsFloat)
        {
            int size = t.Type switch { 0x3B => 4, 0x3E => 8, _ => t.Len };
            w.U8(0x6D).U8(size);
            if (v == null) w.U8(0);
            else if (size == 4) w.U8(4).Bytes(BitConverter.GetBytes(Convert.ToSingle(v, CultureInfo.InvariantCulture)));
            else w.U8(8).Bytes(BitConverter.GetBytes(Convert.ToDouble(v, CultureInfo.InvariantCulture)));
        }
        else if (t.IsBit)
        {
            w.U8(0x68).U8(1);
            if (v == null) w.U8(0); else w.U8(1).U8(Convert.ToBoolean(v) ? 1 : 0);
        }
        else
        {
            string? s = v == null ? null : Text(v, null);
            if (t.IsChar)
            {
                w.U8(t.Type).U16(t.Len).Bytes(t.Collation!);
                if (s != null && !t.Plp && t.Enc.GetByteCount(s) > t.Len) s = s[..(t.Type is 0xE7 or 0xEF ? t.Len / 2 : t.Len)];
                w.Str(s, t.Plp, t.Enc);
            }
            else // any other declared type comes back as nvarchar(4000)
            {
                w.U8(0xE7).U16(8000).Bytes(Wr.Collation);
                w.Str(s is { Length: > 4000 } ? s[..4000] : s, false, Encoding.Unicode);
            }
        }
    }
}
