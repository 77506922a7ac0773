using System;
using System.Collections;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using LitJson;
using UnityEngine;

// The platform job: PlatformUtils called as the game's scripts call it, on the desktop, Android and iOS.
public static class PlatformJob
{
    // What the test looks at: the login panel and a small HTTP server on 127.0.0.1 standing in for the
    // statistics and game hosts, recording each request and answering with the file's text (an error on /fail...).
    public class PlatformScene : IDisposable
    {
        /// <summary>
        /// Null until Serve has started a listener; the retry loop in Serve keeps going while it
        /// stays null.
        /// </summary>
        HttpListener listener;
        /// <summary>
        /// The serving task fills this queue while the test thread reads it, hence a concurrent
        /// queue; each entry is one request's raw URL (path and query), in arrival order.
        /// </summary>
        public readonly ConcurrentQueue<string> requests = new ConcurrentQueue<string>();
        public string address;
        public LoginPanel login;

        public void Serve(string answer)
        {
            // A free port, though another program may take it before the listener starts: then another, up to five times.
            for (int tries = 1; listener == null; tries++)
            {
                // Port 0 makes the OS pick a free port; the probe is stopped at once so the
                // HttpListener can bind the same port.
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                var l = new HttpListener();
                l.Prefixes.Add("http://" + address + "/");
                // On tries 1 to 4 a failed start is swallowed and the loop probes a new port; on
                // try 5 the filter is false and the exception leaves Serve.
                try
                {
                    l.Start();
                    listener = l;
                }
                catch (HttpListenerException) when (tries < 5)
                {
                }
            }
            // Serving runs on a pool task so the test can keep stepping frames while GetContext
            // blocks for the next request.
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext c;
                    // Closing the listener makes the blocked GetContext throw, which ends the task
                    // quietly.
                    try { c = listener.GetContext(); } catch { return; }
                    requests.Enqueue(c.Request.RawUrl);
                    // Only the path prefix is checked, so both "/fail?x=1" and "/failover" get 500
                    // with body "error"; every other path gets 200 and the answer text.
                    bool fail = c.Request.Url.AbsolutePath.StartsWith("/fail");
                    c.Response.StatusCode = fail ? 500 : 200;
                    c.Response.OutputStream.Write(Encoding.UTF8.GetBytes(fail ? "error" : answer));
                    c.Response.Close();
                }
            });
        }

        public void Dispose() => listener.Close();
    }

    // The file's config, device and account; the host names the code and the file use point at the local server.
    public static PlatformScene Setup(JsonData input)
    {
        ((IDictionary)typeof(PlatformUtils).GetField("cache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        // The first server-list entry becomes current, so the input's list must not be empty.
        GameConfig config = Host.Read<GameConfig>(input["config"]);
        config.currentServer = config.serverList[0];
        GameConfig.Instance = config;
        // Both platform device objects are read from the same "device" input, so Android and iOS
        // start with equal values.
        AndroidUtils.instance = Host.Read<AndroidUtils>(input["device"]);
        IOSUtils.instance = Host.Read<IOSUtils>(input["device"]);
        GameClient.account = new GameAccount { name = (string)input["gameAccount"] };
        Player.mainPlayer = new Player();
        var s = new PlatformScene();
        s.Serve((string)input["answer"]);
        // Each listed host name is redirected to the local address, so requests for it reach the
        // HttpListener.
        foreach (JsonData host in input["hosts"])
            WWW.hostOverrides[(string)host] = s.address;
        s.login = new GameObject("LoginPanel").AddComponent<LoginPanel>();
        // The input sits on the panel's own object; PlayOn later sets this reference to null and
        // then restores it.
        s.login.AccountInput = s.login.gameObject.AddComponent<UIInput>();
        s.login.AccountInput.value = (string)input["typedAccount"];
        s.login.ServerToken = (string)input["serverToken"];
        return s;
    }

    // Waits (in frames) the real seconds given, by default until the 30 s cache of PlatformUtils has run out.
    public static void PassCache(float secs = 31f)
    {
        // Real time since startup, so timeScale has no effect; the default 31 s ends one second
        // after a 30 s cache would expire.
        float until = Time.realtimeSinceStartup + secs;
        Engine.RunUntil(() => Time.realtimeSinceStartup >= until, 2000);
    }

    public static void Run(string file)
    {
        JsonData input = Host.Read(file);
        Host.NewScene();
        PlatformScene s = Setup(input);
        using (s)
        {
            foreach (RuntimePlatform p in new[] { RuntimePlatform.WindowsPlayer, RuntimePlatform.Android, RuntimePlatform.IPhonePlayer })
            {
                // Waiting before each pass makes every platform's calls miss the values cached on
                // the pass before.
                PassCache();
                // Cleared so a quit requested at the end of the previous pass does not show up in
                // this one.
                Application.quitRequested = false;
                Application.platform = p;
                Host.Print("===== " + p);
                PlayOn(p, input, s);
            }
        }
    }

    static void PlayOn(RuntimePlatform p, JsonData input, PlatformScene s)
    {
        foreach (JsonData name in input["names"])
            Host.Print("GetServerConfig " + name + ": '" + Cut(PlatformUtils.GetServerConfig((string)name)) + "'");

        // The server list is passed as its JSON text; the current server is then set by id with a
        // third argument of "true".
        PlatformUtils.GetServerConfig("SetServerList", input["serverList"].ToJson());
        PlatformUtils.GetServerConfig("SetCurrentServer", (string)input["currentServer"], "true");
        Host.Print("GetCurrentServerText: " + PlatformUtils.GetServerConfig("GetCurrentServerText") + " (saved " + PlayerPrefs.GetString("GameConfigLastServerId") + ")");

        // Every key of oldAccount is stored, but only "oldrolename" is read back.
        foreach (string key in input["oldAccount"].Keys)
            PlatformUtils.GetServerConfig("SetOldAccountInfo", key, (string)input["oldAccount"][key]);
        Host.Print("GetOldAccountInfo oldrolename: '" + PlatformUtils.GetServerConfig("GetOldAccountInfo", "oldrolename") + "'");
        Host.Print("GetAccountUrlParam: " + PlatformUtils.GetAccountUrlParam());
        // The URL parameter is printed three ways: with the default flag, as a normal login with
        // the typed account, and as a normal login with no input field. The field and the flag are
        // then restored for the later steps.
        GameConfig.Instance.isNormalAccountLogin = true;
        Host.Print("  normal account: " + PlatformUtils.GetAccountUrlParam());
        UIInput typed = s.login.AccountInput;
        s.login.AccountInput = null;
        Host.Print("  normal, no input: " + PlatformUtils.GetAccountUrlParam());
        s.login.AccountInput = typed;
        GameConfig.Instance.isNormalAccountLogin = false;

        // Both values are read before the bundle id changes, so the next GetBundleId shows whether
        // the old value is still cached.
        string id = PlatformUtils.GetDeviceID(), bundle = PlatformUtils.GetBundleId();
        // On Android or iOS, that platform's device object gets a new bundle id; on Windows
        // nothing changes.
        if (p != RuntimePlatform.WindowsPlayer)
            (p == RuntimePlatform.Android ? AndroidUtils.instance : (NativeDevice)IOSUtils.instance).bundleId = "com.calladex.game2";
        Host.Print("GetDeviceID '" + id + "', GetBundleId '" + bundle + "'; again" + (p == RuntimePlatform.WindowsPlayer ? "" : " after the phone's bundle id changed") + ": '" + PlatformUtils.GetBundleId() + "'");
        // After the cache lifetime, the calls should go back to the device and show the changed
        // id.
        PassCache();
        Host.Print("  31 s later: '" + PlatformUtils.GetDeviceID() + "', '" + PlatformUtils.GetBundleId() + "'");

        // The platform name is appended so each pass writes different clipboard text.
        PlatformUtils.SetClipboardText((string)input["clipboard"] + " " + p);
        Host.Print("clipboard: '" + PlatformUtils.GetClipboardText() + "'");

        byte[] data = Encoding.UTF8.GetBytes((string)input["pkData"]);
        // GetPKBytes rewrites the array through ref. It is printed as hex after one call, then run
        // again with the same key and decoded as UTF-8, which shows whether a second call restores
        // the text.
        PlatformUtils.GetPKBytes(ref data, (string)input["pkKey"]);
        string once = BitConverter.ToString(data);
        PlatformUtils.GetPKBytes(ref data, (string)input["pkKey"]);
        Host.Print("GetPKBytes once: " + once + ", twice: '" + Encoding.UTF8.GetString(data) + "'");

        foreach (JsonData url in input["requests"])
            Host.Print("DoRequestServer " + url + ": '" + Request((string)url) + "'");

        // The count is taken first, so Skip(before) lists only the requests that AddTalkingLog
        // causes.
        int before = s.requests.Count;
        PlatformUtils.AddTalkingLog((string)input["talkingLog"]);
        // The statistics request is sent asynchronously; this waits up to 100 frames for the
        // server to record at least one new request.
        Engine.RunUntil(() => s.requests.Count > before, 100);
        Host.Print("statistics server got: " + string.Join(", ", s.requests.Skip(before)));

        foreach (JsonData level in input["levels"])
        {
            Player.mainPlayer.level = (int)level;
            // The captured log is echoed and searched for "SetOldPlayer", showing at which levels
            // entering the server marks an old player.
            string log = Host.Capture(PlatformUtils.OnUserEnterServer);
            Console.Write(log);
            Host.Print("OnUserEnterServer at level " + level + ": old player " + log.Contains("SetOldPlayer"));
        }

        Host.Print("GetNetworkStatus: " + PlatformUtils.GetNetworkStatus());

        // The asset root is created first, so the next print shows whether ShowRepairApplication
        // removed it.
        string root = Directory.CreateDirectory(GameAssetConfig.assetBundleRoot).FullName;
        PlatformUtils.ShowRepairApplication();
        Engine.Run(5);
        Host.Print("ShowRepairApplication: asset folder left " + Directory.Exists(root) + ", quit " + Application.quitRequested);
        // Cleared so the QuitApplication line shows only its own request.
        Application.quitRequested = false;
        PlatformUtils.QuitApplication();
        Host.Print("QuitApplication: quit " + Application.quitRequested);
    }

    // DoRequestServer on the game's coroutine object; its answer.
    public static string Request(string url)
    {
        // Stays null until the callback runs; the coroutine runs on GameProcedure's object, so it
        // advances only while frames are stepped.
        string answer = null;
        GameProcedure.Instance().StartCoroutine(PlatformUtils.DoRequestServer(url, r => answer = r));
        // Waits up to 300 frames; if no answer arrives, null is returned.
        Engine.RunUntil(() => answer != null, 300);
        return answer;
    }

    /// <summary>
    /// A value longer than 60 characters becomes its first 57 plus "..." (60 in all); a
    /// 100-character value prints as 57 + 3.
    /// </summary>
    static string Cut(string v) => v.Length > 60 ? v.Substring(0, 57) + "..." : v;
}
