// A small working replacement for the game's update server, which can't be had here: it listens
// on 127.0.0.1 at the port given on its command line and answers GET /em/emversion.php with the
// newest version given on its command line, logging each request with its v parameter. The game
// reaches it through the http_proxy setting, so requests may name any host in their target.
//   dotnet run --project stubs/UpdateServer -- PORT VERSION
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public static class UpdateServer
{
    public static int Requests;

    public static void Main(string[] args)
    {
        var listener = Start(int.Parse(args[0]), args[1]);
        Console.WriteLine("update server on 127.0.0.1:" + args[0] + " answering " + args[1]);
        Thread.Sleep(Timeout.Infinite);
        listener.Stop();
    }

    // Starts serving in the background; a port of 0 takes a free one (see LocalEndpoint).
    public static TcpListener Start(int port, string version)
    {
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        new Thread(() => Serve(listener, version)) { IsBackground = true }.Start();
        return listener;
    }

    private static void Serve(TcpListener listener, string version)
    {
        while (true)
        {
            TcpClient client;
            try
            {
                client = listener.AcceptTcpClient();
            }
            catch (Exception)
            {
                return;
            }
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine()))
                {
                }
                // The target is a path, or a whole URL when the request comes through as a proxy.
                Uri target = request.Length > 1 ? new Uri(new Uri("http://localhost"), request[1]) : null;
                bool found = request[0] == "GET" && target != null && target.AbsolutePath == "/em/emversion.php";
                string v = "";
                foreach (string pair in (target?.Query ?? "").TrimStart('?').Split('&'))
                    if (pair.StartsWith("v=")) v = Uri.UnescapeDataString(pair.Substring(2));
                Interlocked.Increment(ref Requests);
                Console.WriteLine("request " + (target?.AbsolutePath ?? "?") + " v=" + v);
                string body = found ? version : "not found";
                byte[] data = Encoding.ASCII.GetBytes(body);
                string head = "HTTP/1.1 " + (found ? "200 OK" : "404 Not Found") + "\r\nContent-Type: text/plain\r\nContent-Length: " + data.Length + "\r\nConnection: close\r\n\r\n";
                byte[] headBytes = Encoding.ASCII.GetBytes(head);
                stream.Write(headBytes, 0, headBytes.Length);
                stream.Write(data, 0, data.Length);
            }
        }
    }
}
