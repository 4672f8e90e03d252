// The base of the tests: a fresh data folder and the host driven in-process, as `dotnet run --project host` drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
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
		// The first call only takes the snapshot, before any test has started the game.
		GameStatics.Restore();
		Data = Directory.CreateTempSubdirectory("flutemaster-test-").FullName;
		// The game reads its data folder and server address from these variables.
		Environment.SetEnvironmentVariable("FLUTEMASTER_DATA", Data);
		// The port is picked now but only listened on after StartServer, so without a server the
		// game gets a refused connection.
		Environment.SetEnvironmentVariable("FLUTEMASTER_SERVER", "http://127.0.0.1:" + FreePort());
	}

	// Starts the game's server stand-in on this machine, at the address the game is given.
	protected void StartServer(string dataFolder = null)
	{
		// The port is read back so that the server listens where the game connects.
		int port = new Uri(Environment.GetEnvironmentVariable("FLUTEMASTER_SERVER")).Port;
		server = new StandInServer(port, dataFolder ?? Path.Combine(AppContext.BaseDirectory, "data"));
	}

	// Starts the game in its fresh folder through the first run's privacy policy and English to its unlock dialog.
	protected void ToUnlockDialog()
	{
		Host.Start();
		Do("wait 1", "click I accept", "click Accept", "wait 2", "click English", "wait 2");
	}

	// Starts the game in its fresh folder through the first run (privacy policy, English, trial) to the profile chooser, then runs these commands.
	protected void FirstRun(params string[] then)
	{
		ToUnlockDialog();
		Do("click Continue as trial", "wait 12");
		Do(then);
	}

	// A start after the first run (no privacy policy): English in the language chooser, shown when no last user loads, the trial dialog, then these commands.
	protected void StartAfterFirstRun(params string[] then)
	{
		// 35501 is the current version, which the licence messages print as 3.55.1; a missing or
		// older file changes the start.
		Write("Internal/version.txt", "35501");
		Host.Start();
		Do("wait 1", "click English", "wait 2", "click Continue as trial", "wait 8");
		Do(then);
	}

	// Starts the game again, as a new start after the first run, through the trial dialog, then runs these commands.
	protected void Restart(params string[] then)
	{
		Host.Start();
		Do("wait 1", "click Continue as trial", "wait 8");
		Do(then);
	}

	// The data of a returning player: the first run done in English, and this profile, with these fields, the last one used.
	protected void Returning(string name, string fields)
	{
		Write("Internal/version.txt", "35501");
		Write("Internal/language.txt", "en-GB");
		Write("Internal/last_user.txt", name);
		// The JSON is built by concatenation, so fields must be valid members and the name must
		// need no escaping.
		Write("Users/" + name + "/profile.json", "{\"Name\": \"" + name + "\", \"Language\": \"English\", " + fields + "}");
	}

	// A built-in song as a recorder plays it: its own melody, each note a sine of its pitch for its length.
	protected static string Wav(string song = "hello-b")
	{
		return Path.Combine(AppContext.BaseDirectory, "Resources", "Songs", "Main", song, "melody.wav");
	}

	// Runs host commands, one per line, and returns what they printed.
	protected string Do(params string[] lines)
	{
		// The commands run in order, and their outputs are joined in the same order.
		return string.Concat(lines.Select(Host.Run));
	}

	protected string DataFile(string relativePath)
	{
		string path = Path.Combine(Data, relativePath);
		// A missing file gives null, so tests can assert that it is absent.
		return File.Exists(path) ? File.ReadAllText(path) : null;
	}

	protected void Write(string relativePath, string text)
	{
		string path = Path.Combine(Data, relativePath);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, text);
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
		// A folder that cannot be removed is left behind rather than failing the test.
		try { Directory.Delete(Data, true); } catch (IOException) { }
	}
}

// Each test starts the game as a new process would: the game's static fields as they were before the first test ran.
static class GameStatics
{
	/// <summary>
	/// Each static field of the game, its value, and, for collections, a copy of the items it held.
	/// </summary>
	private static List<(FieldInfo field, object value, List<object> items)> snapshot;

	public static void Restore()
	{
		if (snapshot == null)
		{
			snapshot = new List<(FieldInfo, object, List<object>)>();
			// Open generic types are skipped because their static fields cannot be read.
			foreach (Type type in typeof(AppStartup).Assembly.GetTypes().Where(t => !t.IsGenericTypeDefinition))
			{
				// Constants are skipped since they have no storage; DeclaredOnly reads each field
				// once, on the type that declares it.
				foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(f => !f.IsLiteral))
				{
					object value = field.GetValue(null);
					// Items are copied because the collection objects themselves are changed in
					// place later. Strings are enumerable but are kept as values.
					snapshot.Add((field, value, value is IEnumerable items && !(value is string) ? items.Cast<object>().ToList() : null));
				}
			}
			return;
		}
		foreach (var (field, value, items) in snapshot)
		{
			// Readonly statics cannot be set by reflection, so for them only the contents are
			// restored.
			if (!field.IsInitOnly)
			{
				field.SetValue(null, value);
			}
			if (items != null && value is IDictionary dictionary)
			{
				dictionary.Clear();
				// The entries are KeyValuePairs, whose Key and Value are read by reflection.
				foreach (object entry in items) dictionary.Add(entry.GetType().GetProperty("Key").GetValue(entry), entry.GetType().GetProperty("Value").GetValue(entry));
			}
			else if (items != null && value.GetType().GetMethod("Clear", Type.EmptyTypes) != null && value.GetType().GetMethod("Add") != null && !value.GetType().IsArray)
			{
				// Other collections are emptied and refilled with the captured items in their
				// captured order.
				value.GetType().GetMethod("Clear", Type.EmptyTypes).Invoke(value, null);
				foreach (object item in items) value.GetType().GetMethod("Add").Invoke(value, new[] { item });
			}
		}
	}
}
