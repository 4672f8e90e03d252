// Stand-in for the game's web server (the licence server and the DLC download server), on 127.0.0.1 only.
// - any POST (the game's and the DLC checker's licence checks, /license/check and /license/confirm, whatever the address):
//   every key is refused, with {"Result":"InvalidKey"}, which the game reads as an invalid key.
// - GET /dlc/<path>: the DLC list (/dlc/dlclist) and the pack bundles (/dlc/Desktop/<bundle id>) served as they are
//   from the data folder (data/dlclist, data/Desktop/...); an empty list when the folder has no dlclist. make-data.sh makes data/:
//   two small packs of two songs each, from the built-in songs.
// Port: the first argument, else the port of the setting FLUTEMASTER_SERVER, else 5080. Data folder: --data DIR, else data/ beside the program.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

public sealed class StandInServer : IDisposable
{
    const string EmptyDlcList = "{\"LastUpdate\":\"2000-01-01T00:00:00\",\"AssetBundles\":[]}";
    const string Refusal = "{\"Result\":\"InvalidKey\"}";

    readonly HttpListener listener = new HttpListener();
    readonly string dataFolder;
    readonly Thread thread;

    public StandInServer(int port, string dataFolder)
    {
        this.dataFolder = Path.GetFullPath(dataFolder);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        thread = new Thread(Serve) { IsBackground = true };
        thread.Start();
    }

    public void Dispose()
    {
        listener.Close();
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Answer(context);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("error: " + e.Message);
            }
            finally
            {
                context.Response.Close();
            }
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        Console.WriteLine(context.Request.HttpMethod + " " + path);

        if (context.Request.HttpMethod == "POST")
        {
            Send(context.Response, 200, "application/json", Encoding.UTF8.GetBytes(Refusal));
            return;
        }
        if (context.Request.HttpMethod == "GET" && path.StartsWith("/dlc/"))
        {
            string relative = Uri.UnescapeDataString(path.Substring("/dlc/".Length));
            string file = Path.GetFullPath(Path.Combine(dataFolder, relative));
            if (file.StartsWith(dataFolder + Path.DirectorySeparatorChar) && File.Exists(file))
            {
                Send(context.Response, 200, "application/octet-stream", File.ReadAllBytes(file));
                return;
            }
            if (relative == "dlclist")
            {
                Send(context.Response, 200, "application/json", Encoding.UTF8.GetBytes(EmptyDlcList));
                return;
            }
        }
        Send(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
    }

    static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
    {
        response.StatusCode = status;
        response.ContentType = contentType;
        response.ContentLength64 = body.Length;
        response.OutputStream.Write(body, 0, body.Length);
    }

    static int Main(string[] args)
    {
        int port = 5080;
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        string setting = Environment.GetEnvironmentVariable("FLUTEMASTER_SERVER");
        if (!string.IsNullOrEmpty(setting))
        {
            port = new Uri(setting).Port;
        }
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data")
            {
                data = args[++i];
            }
            else
            {
                port = int.Parse(args[i]);
            }
        }

        using (new StandInServer(port, data))
        {
            Console.WriteLine("Server stand-in on http://127.0.0.1:" + port + "/ (data: " + data + ")");
            using (var stop = new ManualResetEvent(false))
            {
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
        }
        return 0;
    }
}
