/*
 * Fetches the current time from an NTP server on a background thread and stores it under a
 * numbered ticket. DiscoverNetworkTime returns the ticket at once. Callers poll GetNetworkTime
 * with that ticket, which reports false until the thread has stored a result. Because failures are
 * swallowed, a failed query leaves the ticket reporting false forever.
 */
using UnityEngine;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System;
using Scripts.Utilities;
using System.Collections.Generic;

public class RemoteDate
{

    static Dictionary<int,DateTime> remoteDateTimes = new Dictionary<int, DateTime>();
    static readonly object remoteDateTimesLock = new object();
    static int index = 0;
    public static string NtpHost = "pool.ntp.org";
    public static int NtpPort = 123;
    public static int DiscoverNetworkTime()
    {
        index++;
        byte[] ntpData = new byte[48];
        // Marks the 48-byte packet as an NTP client request.
        ntpData[0] = 0x1B;

        int localIndex = index;
        Thread _thread = new Thread(new ThreadStart(() =>
        {
            try
            {
                IPAddress[] addresses = Dns.GetHostEntry(NtpHost).AddressList;
                IPEndPoint ipEndPoint = new IPEndPoint(addresses[0], NtpPort);

                using Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

                socket.ReceiveTimeout = socket.SendTimeout = 5000;
                socket.Connect(ipEndPoint);

                socket.Send(ntpData);
                socket.Receive(ntpData);
                socket.Close();

                // Bytes 40 to 47 carry the server's transmit timestamp: whole seconds since 1900,
                // then a 32-bit fraction.
                ulong intPart = (ulong)ntpData[40] << 24 | (ulong)ntpData[41] << 16 | (ulong)ntpData[42] << 8 | (ulong)ntpData[43];
                ulong fractPart = (ulong)ntpData[44] << 24 | (ulong)ntpData[45] << 16 | (ulong)ntpData[46] << 8 | (ulong)ntpData[47];
                // The fraction is in units of 1/2^32 of a second, so 0x80000000 adds 500
                // milliseconds.
                ulong milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
                var result = (new DateTime(1900, 01, 01)).AddMilliseconds((long)milliseconds);
                // The lock guards the dictionary that GetNetworkTime reads from the caller's
                // thread.
                lock (remoteDateTimesLock)
                {
                    remoteDateTimes.Add(localIndex, result);
                }
            }
            catch (Exception)
            {
            }
        }));
        _thread.Start();
        return localIndex;
    }

    public bool GetNetworkTime(int index, out DateTime datatime)
    {
        bool result = false;
        lock (remoteDateTimesLock)
        {
            result = remoteDateTimes.TryGetValue(index, out datatime);
        }
        return result;
    }
}
