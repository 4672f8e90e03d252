using System;
using System.Security.Cryptography;
using System.Text;

// The game's server addresses and its storage keys. The server's base address comes from the setting FLUTEMASTER_SERVER
// (the local server stand-in, stubs/Server, when the setting is missing).
public static class ProtectedData
{
    const string DefaultServer = "http://127.0.0.1:5080";

    static string Server
    {
        get
        {
            string server = Environment.GetEnvironmentVariable("FLUTEMASTER_SERVER");
            return (string.IsNullOrEmpty(server) ? DefaultServer : server).TrimEnd('/');
        }
    }

    public static string GetWebserverChecker()
    {
        return Server + "/license/check";
    }

    public static string GetWebserverAcker()
    {
        return Server + "/license/confirm";
    }

    public static string GetDLCBlobLink()
    {
        return Server + "/dlc/";
    }

    public static string GetDLCBlobParameters()
    {
        return "";
    }

    // the last song level a trial may play
    public static int GetLastTrialSongLevel()
    {
        return 2;
    }

    public static string GetScoresXorKey()
    {
        return "FluteMasterScores";
    }

    public static string GetUserdataXorKey()
    {
        return "FluteMasterUserdata";
    }

    public static byte[] GetCryptKey()
    {
        return SHA256.HashData(Encoding.UTF8.GetBytes("FluteMaster userdata crypt"));
    }

    public static byte[] GetAuthKey()
    {
        return SHA256.HashData(Encoding.UTF8.GetBytes("FluteMaster userdata auth"));
    }
}
