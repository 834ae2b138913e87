// Stand-in for the knife-parameter web server: serves the files of a local folder over HTTP on 127.0.0.1 (tests and tries start it).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class LocalHttpServer
{
    private TcpListener listener;
    private string root;

    /// <summary>Serves GET requests from <paramref name="folder"/> on a free port; returns the base URL ("http://127.0.0.1:port/").</summary>
    public string Start(string folder)
    {
        root = Path.GetFullPath(folder);
        listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
        return BaseUrl;
    }

    private string BaseUrl
    {
        get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; }
    }

    public void Stop()
    {
        listener.Stop();
    }

    private void Serve()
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
                return; // stopped
            }
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                try
                {
                    Answer(stream);
                }
                catch (IOException)
                {
                }
            }
        }
    }

    private void Answer(NetworkStream stream)
    {
        StreamReader reader = new StreamReader(stream, Encoding.ASCII);
        string[] request = (reader.ReadLine() ?? string.Empty).Split(' ');
        while (!string.IsNullOrEmpty(reader.ReadLine()))
        {
        }

        string file = null;
        if (request.Length > 1)
        {
            string path = Uri.UnescapeDataString(request[1].Split('?')[0]).TrimStart('/');
            file = Path.GetFullPath(Path.Combine(root, path));
        }
        bool found = file != null && file.StartsWith(root, StringComparison.Ordinal) && File.Exists(file);
        byte[] body = found ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes("Not Found");
        string head = (found ? "HTTP/1.1 200 OK" : "HTTP/1.1 404 Not Found") +
            "\r\nContent-Type: " + (found ? "application/octet-stream" : "text/plain") +
            "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
        byte[] headBytes = Encoding.ASCII.GetBytes(head);
        stream.Write(headBytes, 0, headBytes.Length);
        stream.Write(body, 0, body.Length);
    }
}
