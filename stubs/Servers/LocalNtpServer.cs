// Stand-in for the NTP time server (pool.ntp.org): answers NTP requests on UDP 127.0.0.1 with the current time (tests and tries start it).
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public class LocalNtpServer
{
    private UdpClient udp;

    /// <summary>The time the server reports (UTC); tests may replace it.</summary>
    public Func<DateTime> Clock = () => DateTime.UtcNow;

    /// <summary>Listens on a free UDP port of 127.0.0.1 and returns that port.</summary>
    public int Start()
    {
        udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
        new Thread(Serve) { IsBackground = true }.Start();
        return Port;
    }

    private int Port
    {
        get { return ((IPEndPoint)udp.Client.LocalEndPoint).Port; }
    }

    public void Stop()
    {
        udp.Close();
    }

    private void Serve()
    {
        while (true)
        {
            IPEndPoint client = new IPEndPoint(IPAddress.Any, 0);
            byte[] request;
            try
            {
                request = udp.Receive(ref client);
            }
            catch (SocketException)
            {
                continue; // e.g. a client that went away
            }
            catch (ObjectDisposedException)
            {
                return; // stopped
            }
            if (request.Length < 48)
            {
                continue;
            }

            byte[] reply = new byte[48];
            reply[0] = 0x1C; // LI 0, version 3, mode 4 (server)
            reply[1] = 1;    // stratum 1
            Array.Copy(request, 40, reply, 24, 8); // originate = the client's transmit timestamp
            WriteTimestamp(reply, 32, Clock());    // receive
            WriteTimestamp(reply, 40, Clock());    // transmit
            try
            {
                udp.Send(reply, reply.Length, client);
            }
            catch (SocketException)
            {
            }
        }
    }

    // Seconds since 1900-01-01 and a fraction of 2^32, both big-endian.
    private static void WriteTimestamp(byte[] data, int offset, DateTime utc)
    {
        long ticks = (utc - new DateTime(1900, 1, 1)).Ticks;
        ulong seconds = (ulong)(ticks / TimeSpan.TicksPerSecond);
        ulong fraction = (ulong)(ticks % TimeSpan.TicksPerSecond) * 0x100000000UL / TimeSpan.TicksPerSecond;
        for (int i = 0; i < 4; i++)
        {
            data[offset + i] = (byte)(seconds >> (24 - 8 * i));
            data[offset + 4 + i] = (byte)(fraction >> (24 - 8 * i));
        }
    }
}
