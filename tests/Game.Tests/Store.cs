using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

// The book store stand-in for tests: stubs/Store served on this machine, as the README's start command serves it.
public static class Store
{
	static Process server;
	static string url = Environment.GetEnvironmentVariable("BB_STORE_URL");

	// Uses the store that .ci/run started, else starts one.
	public static void Up()
	{
		if (url == null || (server != null && server.HasExited))
			url = Serve(Path.GetFullPath(Path.Combine(Application.dataPath, "..", "stubs", "Store")), out server);
		Environment.SetEnvironmentVariable("BB_STORE_URL", url);
	}

	// A second store on another folder (a changed copy of stubs/Store), until Up() or Down().
	public static void Up(string folder)
	{
		Environment.SetEnvironmentVariable("BB_STORE_URL", Serve(folder, out _));
	}

	static string Serve(string folder, out Process process)
	{
		int port = FreePort();
		var started = Process.Start(new ProcessStartInfo("python3", $"-m http.server --bind 127.0.0.1 {port} --directory \"{folder}\"")
			{ RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false });
		// its request log is read away, so that a full pipe never stops the server
		started.BeginOutputReadLine();
		started.BeginErrorReadLine();
		AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { started.Kill(); } catch { } };
		for (int i = 0; i < 100 && !Listening(port); i++)
			System.Threading.Thread.Sleep(50);
		process = started;
		return "http://127.0.0.1:" + port;
	}

	// Requests then go to a closed port on this machine: the store is down.
	public static void Down()
	{
		Environment.SetEnvironmentVariable("BB_STORE_URL", "http://127.0.0.1:" + FreePort());
	}

	static int FreePort()
	{
		var l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}

	static bool Listening(int port)
	{
		try { using (new TcpClient("127.0.0.1", port)) return true; }
		catch (SocketException) { return false; }
	}
}
