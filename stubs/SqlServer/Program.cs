// SQL Server stand-in: listens for TDS (the subset Mono's System.Data.SqlClient uses for stored procedure
// calls) and hands every call on to MariaDB through MySqlConnector.
//
// Usage:  dotnet SqlServerStandIn.dll [port] [--port N] [--mariadb "Server=localhost"]
//   port       TCP port on 127.0.0.1 (default 1433); a bare number or --port N.
//   --mariadb  where MariaDB is, as the start of a MySqlConnector connection string (default "Server=localhost";
//              a socket: "Server=/run/mysqld/mysqld.sock;Protocol=Unix"). Database, user and password are
//              those the client sends in its LOGIN7 (Initial Catalog, User ID, Password).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433;
        string mariaDb = "Server=localhost";
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--port" && i + 1 < args.Length) port = int.Parse(args[++i]);
            else if (args[i] == "--mariadb" && i + 1 < args.Length) mariaDb = args[++i];
            else if (int.TryParse(args[i], out int p)) port = p;
            else
            {
                Console.Error.WriteLine("usage: SqlServerStandIn [port] [--port N] [--mariadb \"Server=localhost\"]");
                return 2;
            }
        }
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); // varchar values arrive in code page 1252

        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in listening on 127.0.0.1:{port}, MariaDB at {mariaDb}");
        while (true)
        {
            var client = listener.AcceptTcpClient();
            client.NoDelay = true;
            new Thread(() => new Session(client, mariaDb).Run()) { IsBackground = true }.Start();
        }
    }
}
