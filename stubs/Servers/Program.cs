// Stands in for the game's two web servers: the level server (GET /pullLevel.php?id=N answers <folder>/N.json, 404 if missing) and the stats server (GET /publishStats.php?... appends the query to <folder>/stats.txt).
// Usage: dotnet run --project stubs/Servers [PORT] [FOLDER]  (defaults: 8080, env SERVER_DATA or ./serverdata).
// It listens on 127.0.0.1 only and takes both direct and proxy-style requests (absolute URI in the request line), so the game's own URLs reach it through http_proxy.
// (HttpListener matches requests by the host they name, so on 127.0.0.1 it refuses proxy-style ones; hence a plain TcpListener.)
// A client that goes away before its answer ends its own connection only; the server goes on to the next.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Web;

int port = args.Length > 0 ? int.Parse(args[0]) : 8080;
string folder = args.Length > 1 ? args[1] : Environment.GetEnvironmentVariable("SERVER_DATA") ?? "./serverdata";
Directory.CreateDirectory(folder);

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("Serving " + Path.GetFullPath(folder) + " on 127.0.0.1:" + port);

while (true)
{
    using var client = listener.AcceptTcpClient();
    try
    {
        var stream = client.GetStream();
        var reader = new StreamReader(stream, Encoding.ASCII);
        string[] requestLine = (reader.ReadLine() ?? "").Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }
        var url = new Uri(new Uri("http://127.0.0.1/"), requestLine.Length > 1 ? requestLine[1] : "/");
        var query = HttpUtility.ParseQueryString(url.Query);
        int status = 404;
        string body = "not found";
        if (requestLine[0] == "GET" && url.AbsolutePath == "/pullLevel.php")
        {
            string path = Path.Combine(folder, query["id"] + ".json");
            if (int.TryParse(query["id"], out _) && File.Exists(path))
            {
                status = 200;
                body = File.ReadAllText(path);
            }
        }
        else if (requestLine[0] == "GET" && url.AbsolutePath == "/publishStats.php")
        {
            File.AppendAllText(Path.Combine(folder, "stats.txt"), url.Query.TrimStart('?') + Environment.NewLine);
            status = 200;
            body = "ok";
        }
        Console.WriteLine(requestLine[0] + " " + url + " -> " + status);
        byte[] bytes = Encoding.UTF8.GetBytes(body);
        stream.Write(Encoding.ASCII.GetBytes("HTTP/1.1 " + status + (status == 200 ? " OK" : " Not Found") + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n"));
        stream.Write(bytes);
    }
    catch (IOException e)
    {
        Console.WriteLine("connection dropped: " + e.Message);
    }
}
