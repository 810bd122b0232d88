// SQL Server stand-in (a subset of TDS, calls handed to MariaDB): one client connection, with its own
// MariaDB connection: PRELOGIN, LOGIN7, then RPC requests (stored procedure calls) until the client leaves.
using System.Net.Sockets;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn;

/// A parameter of an RPC request.
sealed class Param
{
    public string Name = "";
    public bool ByRef; // an output parameter
    public TypeInfo Type = null!;
    public object? Value;
    public Tvp? Tvp;
}

sealed class Session(TcpClient client, string mariaDb)
{
    const byte Reply = 0x04; // packet type of every response
    readonly PacketStream io = new(client.GetStream());
    MySqlConnection? db;

    public void Run()
    {
        try
        {
            while (io.Read() is { } msg)
            {
                switch (msg.Type)
                {
                    case 0x12: io.Write(Reply, PreLogin()); break;
                    case 0x10: if (!Login(msg.Data)) return; break;
                    case 0x03:
                        // a pooled connection taken again (RESETCONNECTION / ..SKIPTRAN): like sp_reset_connection,
                        // start a fresh MariaDB session (temporary tables and user variables gone)
                        if ((msg.Status & 0x18) != 0 && db != null) db.ResetConnectionAsync().GetAwaiter().GetResult();
                        io.Write(Reply, Rpc(msg.Data));
                        break;
                    case 0x06: io.Write(Reply, new Wr().Done(Wr.DONE, 0x20, 0, 0).ToArray()); break; // attention: acknowledged
                    default:
                        io.Write(Reply, new Wr().Error(50000, $"TDS request type {msg.Type} is not supported by the SQL Server stand-in (stored procedure calls only)", "")
                            .Done(Wr.DONE, 0x02, 0, 0).ToArray());
                        break;
                }
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException or EndOfStreamException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally
        {
            db?.Dispose();
            client.Dispose();
        }
    }

    /// PRELOGIN answer: version 15.0.2000, encryption not supported, no instance, no MARS.
    static byte[] PreLogin()
    {
        var w = new Wr();
        byte[][] options = [[0x0F, 0x00, 0x07, 0xD0, 0x00, 0x00], [0x02], [0x00], [0x00]]; // VERSION, ENCRYPTION, INSTOPT, MARS
        byte[] ids = [0x00, 0x01, 0x02, 0x04];
        int offset = options.Length * 5 + 1;
        for (int i = 0; i < options.Length; i++)
        {
            w.U8(ids[i]).U8(offset >> 8).U8(offset).U8(0).U8(options[i].Length);
            offset += options[i].Length;
        }
        w.U8(0xFF);
        foreach (var o in options) w.Bytes(o);
        return w.ToArray();
    }

    /// LOGIN7: open the MariaDB connection with the client's database, user and password.
    bool Login(byte[] d)
    {
        string Field(int at, bool password = false)
        {
            int offset = BitConverter.ToUInt16(d, at), chars = BitConverter.ToUInt16(d, at + 2);
            var b = d.AsSpan(offset, chars * 2).ToArray();
            if (password) // undo the obfuscation: XOR 0xA5, then swap the nibbles
                for (int i = 0; i < b.Length; i++) { int x = b[i] ^ 0xA5; b[i] = (byte)(x >> 4 | (x & 0x0F) << 4); }
            return Encoding.Unicode.GetString(b);
        }
        int packetSize = BitConverter.ToInt32(d, 8);
        string user = Field(40), password = Field(44, true), database = Field(68);

        var w = new Wr();
        try
        {
            var cs = new MySqlConnectionStringBuilder(mariaDb)
            {
                Database = database, UserID = user, Password = password,
                AllowUserVariables = true, Pooling = false, ConvertZeroDateTime = true, DefaultCommandTimeout = 0,
            };
            db = new MySqlConnection(cs.ConnectionString);
            db.Open();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"login of '{user}' to '{database}' failed: {e.Message}");
            io.Write(Reply, w.Error(18456, $"Login failed for user '{user}'. {e.Message}", "").Done(Wr.DONE, 0x02, 0, 0).ToArray());
            return false;
        }

        if (packetSize is < 512 or > 32767) packetSize = 4096;
        w.Sized(0xE3, b => b.U8(1).BVarChar(database).BVarChar("master")); // ENVCHANGE database
        w.Sized(0xE3, b => b.U8(7).U8(Wr.Collation.Length).Bytes(Wr.Collation).U8(0)); // ENVCHANGE collation
        w.Sized(0xAD, b => b.U8(1).Bytes([0x74, 0x00, 0x00, 0x04]).BVarChar("Microsoft SQL Server").Bytes([15, 0, 0x07, 0xD0])); // LOGINACK, TDS 7.4
        w.Sized(0xE3, b => b.U8(4).BVarChar(packetSize.ToString()).BVarChar("4096")); // ENVCHANGE packet size
        w.Done(Wr.DONE, 0, 0, 0);
        io.Write(Reply, w.ToArray());
        io.PacketSize = packetSize;
        return true;
    }

    /// RPC request: ALL_HEADERS, procedure name, option flags, parameters. Answered by Call.
    byte[] Rpc(byte[] d)
    {
        var w = new Wr();
        string proc = "";
        try
        {
            var r = new Rd(d) { P = BitConverter.ToInt32(d, 0) }; // skip ALL_HEADERS
            int nameLength = r.U16();
            proc = nameLength == 0xFFFF ? $"special procedure {r.U16()}" : r.Ucs2(nameLength);
            r.U16(); // option flags
            var ps = new List<Param>();
            while (r.More && r.Peek is not (0x80 or 0xFF)) // (a batch of several RPCs is not used by the client: only the first runs)
            {
                var p = new Param { Name = r.BVarChar(), ByRef = (r.U8() & 0x01) != 0, Type = TypeInfo.Read(r) };
                if (p.Type.Type == 0xF3) p.Tvp = Tvp.Read(r);
                else p.Value = p.Type.ReadValue(r);
                ps.Add(p);
            }
            if (nameLength == 0xFFFF) throw new NotSupportedException($"The SQL Server stand-in runs stored procedures only, not {proc}.");
            if (db == null) throw new InvalidOperationException("Not logged in.");
            // "[dbo].[name]" or "dbo.name" -> name
            proc = proc.Replace("[", "").Replace("]", "").Split('.')[^1];
            new Call(db, w).Run(proc, ps);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine($"{proc}: {e.Message}");
            w.Error(50000, e.Message, proc).Done(Wr.DONEPROC, 0x02, 0, 0);
        }
        return w.ToArray();
    }
}
