// Stand-in for the local JSON-RPC service: accepts WebSocket clients on ws://localhost:PORT/, sends
// each line typed on standard input to every client as one text frame, and prints each text frame
// it receives. Usage: dotnet run --project stubs/Service [-- PORT]
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Threading.Tasks;

public class Service
{
    public const int DefaultPort = 8765;
    public readonly BlockingCollection<string> received = new();
    private readonly HttpListener _listener = new();
    private readonly List<WebSocket> _clients = new();

    public Service(int port)
    {
        _listener.Prefixes.Add($"http://localhost:{port}/");
        _listener.Start();
        _ = AcceptAsync();
    }

    public int ClientCount
    {
        get { lock (_clients) return _clients.Count; }
    }

    public async Task SendAsync(string text)
    {
        WebSocket[] clients;
        lock (_clients) clients = _clients.ToArray();
        foreach (var client in clients)
            await client.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, default);
    }

    private async Task AcceptAsync()
    {
        while (true)
        {
            var context = await _listener.GetContextAsync();
            if (!context.Request.IsWebSocketRequest)
            {
                context.Response.StatusCode = 400;
                context.Response.Close();
                continue;
            }
            var socket = (await context.AcceptWebSocketAsync(null)).WebSocket;
            lock (_clients) _clients.Add(socket);
            Console.WriteLine("client connected");
            _ = ReceiveAsync(socket);
        }
    }

    private async Task ReceiveAsync(WebSocket socket)
    {
        var buffer = new byte[65536];
        try
        {
            while (true)
            {
                var result = await socket.ReceiveAsync(buffer, default);
                if (result.MessageType == WebSocketMessageType.Close) break;
                string text = Encoding.UTF8.GetString(buffer, 0, result.Count);
                Console.WriteLine("received: " + text);
                received.Add(text);
            }
        }
        catch (WebSocketException) { }
        lock (_clients) _clients.Remove(socket);
        Console.WriteLine("client gone");
    }

    public static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0]) : DefaultPort;
        var service = new Service(port);
        Console.WriteLine($"listening on ws://localhost:{port}/; type a line to send it to the clients");
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length > 0) service.SendAsync(line).Wait();
        }
    }
}
