// The base of the tests: a fresh data folder and the host driven in-process, as `dotnet run --project host` drives it.
using System;
using System.IO;
using System.Linq;
using FluteMaster.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string Data;
	protected readonly GameHost Host = new GameHost();
	private StandInServer server;

	protected GameTest()
	{
		Data = Directory.CreateTempSubdirectory("flutemaster-test-").FullName;
		Environment.SetEnvironmentVariable("FLUTEMASTER_DATA", Data);
		Environment.SetEnvironmentVariable("FLUTEMASTER_SERVER", "http://127.0.0.1:" + FreePort());
	}

	// Starts the game's server stand-in on this machine, at the address the game is given.
	protected void StartServer(string dataFolder = null)
	{
		int port = new Uri(Environment.GetEnvironmentVariable("FLUTEMASTER_SERVER")).Port;
		server = new StandInServer(port, dataFolder ?? Path.Combine(AppContext.BaseDirectory, "data"));
	}

	// Runs host commands, one per line, and returns what they printed.
	protected string Do(params string[] lines)
	{
		return string.Concat(lines.Select(Host.Run));
	}

	protected string DataFile(string relativePath)
	{
		string path = Path.Combine(Data, relativePath);
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	private static int FreePort()
	{
		var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
		listener.Start();
		int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public void Dispose()
	{
		server?.Dispose();
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}
}
