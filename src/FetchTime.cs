using UnityEngine;
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Keeps the offset between the device clock and NTP time, refreshed on start and on every resume.
/// </summary>
public class FetchTime : MonoBehaviour
{
    const float THREAD_DEATH_TIMEOUT = 60f;
    public static string TIME_SERVER = "pool.ntp.org";

    static FetchTime instance;
    System.Nullable<System.TimeSpan> ntpError = null;
    System.DateTime networkDateTime;

    public static FetchTime GetInstance()
    {
        return instance;
    }

    void Awake()
    {
        if (instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(this.gameObject);
    }

    void Start()
    {
        GetNetworkTime(TIME_SERVER);
    }

    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            GetNetworkTime(TIME_SERVER);
        }
    }

    public void GetNetworkTime(string ntpServer)
    {
        StartCoroutine(GetNetworkTimeInternal(ntpServer));
    }

    bool running = false;
    IEnumerator GetNetworkTimeInternal(string ntpServer)
    {
        // Only one fetch runs at a time; overlapping requests are dropped, not queued.
        if (running) yield break;
        running = true;

        // give a short time for internet connectivity status to update
        // we had problems in the past with the Application.internetConnectivity not updating in time
        // so instead just delay briefly, was 0.25s, but it was too quick in some cases
        for (int i=0; i<5; ++i)
            yield return null;

        // Start Thread
        FetchTimeThread threadObj = new FetchTimeThread(ntpServer);
        Thread thread = new Thread(threadObj.Run);
        // The deadline is measured in scaled game time, so it moves with Time.timeScale.
        float threadDeath = Time.time + THREAD_DEATH_TIMEOUT;
        thread.Start();

        // Wait for result
        while (true)
        {
            // Time out if thread is taking too long
            if (!threadObj.result.HasValue && threadDeath < Time.time)
            {
                // Clears the offset, so GetNtpTime reports MinValue on an active object until a
                // retry succeeds.
                SetToday(System.DateTime.MinValue);

                // The thread ends on its own within its socket's receive timeout; this runtime
                // cannot abort a thread.
                thread.Join();

                // Must be reset before the retry, or the new coroutine would exit at once on the
                // running check.
                running = false;
                // Recursive Call
                GetNetworkTime(ntpServer);
                yield break;
            }

            // Exit loop on result
            if (threadObj.result.HasValue)
                break;

            // Wait again
            yield return null;
        }

        // Failure paths in the thread store MinValue, which SetToday treats as no offset.
        SetToday(threadObj.result.Value);
        running = false;
    }

    void SetToday(System.DateTime today)
    {
        if (System.DateTime.MinValue != today)
        {
            // Offset is the local clock minus network time, e.g. a device 5 minutes fast stores +5
            // minutes.
            ntpError = System.DateTime.Now.Subtract(today);
         
        }
        else
        {
            ntpError = null;
        }
    }

    // Just to do some reference handling
    public System.DateTime GetNtpTime()
    {
        // Applies the stored offset to the current clock. With no offset, MinValue is returned as
        // the unknown marker.
        return (ntpError.HasValue == false) ? System.DateTime.MinValue : System.DateTime.Now.Subtract((System.TimeSpan)ntpError);
    }

        
        
        
    
}

/// <summary>
/// Runs one NTP query on a worker thread. result stays null while it runs, and the failure paths
/// handled here set it to MinValue.
/// </summary>
public class FetchTimeThread
{
    public FetchTimeThread(string address)
    {
        locker = new object();
        result = null;

        ntpServer = address;
    }

    public System.Nullable<System.DateTime> result
    {
        get
        {
            // Locked because the worker thread writes the value while the main thread polls it.
            lock (locker)
            {
                return _dateTime;
            }
        }
        set
        {
            lock (locker)
            {
                _dateTime = value;
            }
        }
    }

    public void Run()
    {
        IPAddress[] addressList = null;
        try
        {
            var ar = Dns.BeginGetHostEntry(ntpServer, null, null);
            int wait = 0;
            while (!ar.IsCompleted)
            {
                System.Threading.Thread.Sleep(200);
                wait++;

                // No internet, fail, give up after approx 5s
                if (wait > 25)
                {
                    UtilScript.LogError("FetchTimeThread.Run() stop TIMEOUT");
                    result = System.DateTime.MinValue;
                    return;
                }
            }
            addressList = Dns.EndGetHostEntry(ar).AddressList;
        }
        catch (System.Net.Sockets.SocketException e1)
        {
            UtilScript.LogError("FetchTimeThread.Run() stop SOCKET EXCEPTION:" + e1.Message);
            result = System.DateTime.MinValue;
            return;
        }

        if (addressList == null || addressList.Length == 0)
        {
            result = System.DateTime.MinValue;
            UtilScript.LogError("FetchTimeThread.Run() stop NO ADDRESS");
            return;
        }

        // Port 123 is the NTP service port; only the first resolved address is tried.
        var remoteEP = new IPEndPoint(addressList[0], 123);
        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        var ntpData = new byte[48];
        // 0x1B sets leap indicator 0, version 3 and mode 3 (client). The rest of the 48-byte
        // request stays zero.
        ntpData[0] = 0x1B;
        for (var i = 1; i < 48; i++)
        {
            ntpData[i] = 0;
        }

        // Receive waits at most 1.5 s for the reply; a failed connect or send, or a refused or
        // unanswered request, fails like the lookup above.
        try
        {
            socket.Connect(remoteEP);
            socket.Send(ntpData);
            socket.ReceiveTimeout = 1500;
            socket.Receive(ntpData);
        }
        catch (System.Net.Sockets.SocketException e2)
        {
            socket.Close();
            UtilScript.LogError("FetchTimeThread.Run() stop SOCKET EXCEPTION:" + e2.Message);
            result = System.DateTime.MinValue;
            return;
        }

        // Bytes 40–47 hold the transmit timestamp: 32-bit big-endian seconds since the start of
        // 1900, then a 32-bit fraction.
        const byte offset = 40;
        ulong intPart = 0;
        ulong fractPart = 0;
        for (var i = 0; i <= 3; i++)
        {
            intPart = 256 * intPart + ntpData[offset + i];
        }
        for (var i = 4; i <= 7; i++)
        {
            fractPart = 256 * fractPart + ntpData[offset + i];
        }
        // The fraction is scaled to milliseconds, e.g. 0x80000000 gives 500 ms.
        var milliseconds = (intPart * 1000) + ((fractPart * 1000) / 0x100000000L);
        socket.Close();

        var timeSpan = TimeSpan.FromTicks((long)milliseconds * TimeSpan.TicksPerMillisecond);
        var networkDateTime = (new DateTime(1900, 1, 1)).Add(timeSpan);
        // NTP time is UTC. Adding the local offset makes it comparable with DateTime.Now in
        // SetToday.
        var offsetSpan = TimeZone.CurrentTimeZone.GetUtcOffset(networkDateTime);
        result = (networkDateTime + offsetSpan);
        UtilScript.LogError("FetchTimeThread.Run() stop NORMAL");
    }

    System.Nullable<System.DateTime> _dateTime;
    object locker;
    string ntpServer;
}
