using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// The real chrony as a local NTP server on 127.0.0.1:123 for the runs that ask for network time: started once,
/// unless one already answers, and stopped by its pid when the tests end.
static class LocalNtp
{
	static readonly object Gate = new object();
	static bool s_Ready;

	public static void Ensure()
	{
		lock (Gate)
		{
			if (s_Ready || Answers()) { s_Ready = true; return; }
			string dir = Directory.CreateTempSubdirectory("snow-ntp-").FullName;
			string conf = Path.Combine(dir, "chrony.conf"), pid = Path.Combine(dir, "chronyd.pid");
			File.WriteAllText(conf, "local stratum 8\nallow 127.0.0.1\nbindaddress 127.0.0.1\ncmdport 0\npidfile " + pid +
				"\ndriftfile " + Path.Combine(dir, "drift") + "\n");
			using (Process p = Process.Start("chronyd", "-x -f " + conf)) p.WaitForExit();
			AppDomain.CurrentDomain.ProcessExit += (s, e) =>
			{
				if (File.Exists(pid)) Process.GetProcessById(int.Parse(File.ReadAllText(pid).Trim())).Kill();
			};
			for (int i = 0; i < 20 && !Answers(); i++) Thread.Sleep(250);
			s_Ready = true;
		}
	}

	static bool Answers()
	{
		using (var udp = new UdpClient())
		{
			udp.Client.ReceiveTimeout = 500;
			var request = new byte[48];
			request[0] = 0x1B;
			try
			{
				udp.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, 123));
				IPEndPoint from = null;
				return udp.Receive(ref from).Length >= 48;
			}
			catch (SocketException)
			{
				return false;
			}
		}
	}
}
