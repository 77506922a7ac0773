// Unity engine stand-in: WWW, a real HTTP GET (System.Net.Http); hostOverrides lets the host point a host name at this machine.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine;

public class WWW : IDisposable
{
    // host name -> "127.0.0.1:port"
    public static Dictionary<string, string> hostOverrides = new Dictionary<string, string>();
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
    const string Forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";

    readonly CancellationTokenSource cancel = new CancellationTokenSource();
    readonly Task request;

    public string error { get; private set; }
    public byte[] bytes { get; private set; }

    public WWW(string url)
    {
        string target = Redirect(url);
        request = Task.Run(() => Fetch(target));
    }

    // waits a little for the answer so that a local request finishes within a frame or two
    public bool isDone => request.IsCompleted || request.Wait(100);

    public string text => bytes == null ? "" : Encoding.UTF8.GetString(bytes);

    static string Redirect(string url)
    {
        Uri uri;
        string to;
        if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !hostOverrides.TryGetValue(uri.Host, out to))
            return url;
        var b = new UriBuilder(uri);
        string[] hostPort = to.Split(':');
        b.Host = hostPort[0];
        if (hostPort.Length > 1)
            b.Port = int.Parse(hostPort[1]);
        return b.Uri.ToString();
    }

    async Task Fetch(string target)
    {
        try
        {
            using (var r = await client.GetAsync(target, cancel.Token).ConfigureAwait(false))
            {
                bytes = await r.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                if (!r.IsSuccessStatusCode)
                    error = (int)r.StatusCode + " " + r.ReasonPhrase;
            }
        }
        catch (Exception e)
        {
            error = e.InnerException != null ? e.InnerException.Message : e.Message;
        }
    }

    public void Dispose() => cancel.Cancel();

    // as Unity: space -> '+', reserved and non-ASCII bytes -> %xx (lower case)
    public static string EscapeURL(string s)
    {
        var sb = new StringBuilder();
        foreach (byte b in Encoding.UTF8.GetBytes(s ?? ""))
        {
            if (b == ' ')
                sb.Append('+');
            else if (b < 32 || b > 126 || Forbidden.IndexOf((char)b) >= 0)
                sb.Append('%').Append(b.ToString("x2"));
            else
                sb.Append((char)b);
        }
        return sb.ToString();
    }
}
