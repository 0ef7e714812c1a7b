/*
 * Exercises two parallel copies of the web helper, the runtime one and the api one, against
 * servers that run inside the test process. LoopbackServer answers HTTP through HttpListener with
 * a handler chosen by each test. RawServer writes one fixed raw answer per connection, over plain
 * TCP or TLS, and records each request's first line. Reply copies either copy's response into a
 * single shape, so each test can loop over the four senders: sync and async for each copy. The
 * tests switch the static transport flags, and each test instance restores the values it found
 * when it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;
using com.sap.nw.nwbc.model.node;
using com.sap.nw.nwbc.model.runtime;
using com.sap.nw.nwbc.util;
using com.sap.nw.nwbc.util.cache;
using com.sap.nw.nwbc.util.cookiestore;
using Xunit;
using Api = com.sap.nw.nwbc.model.api.runtime;

namespace Model.Tests
{
    /// <summary>An HTTP server on 127.0.0.1 at a free port, answering with the given handler.</summary>
    internal sealed class LoopbackServer : IDisposable
    {
        /// <summary>
        /// Started in the constructor and stopped in Dispose; the accept loop runs only while it is
        /// listening.
        /// </summary>
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// The port is picked before the prefix is added, and Start runs before the loop begins, so
        /// the server accepts requests as soon as the constructor returns.
        /// </summary>
        public LoopbackServer(Action<HttpListenerContext> handler)
        {
            Port = FreePort();
            _listener.Prefixes.Add(Url);
            _listener.Start();
            // The accept loop runs on the thread pool, and each request gets its own task, so a
            // handler that waits (such as the 3 s "/slow" route) does not hold up other requests.
            Task.Run(async () =>
            {
                while (_listener.IsListening)
                {
                    HttpListenerContext context;
                    // GetContextAsync throws once Stop or Close has run; catching that exception
                    // is how the loop ends after Dispose.
                    try { context = await _listener.GetContextAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(() =>
                    {
                        // Close runs in finally, so the client sees the response end even if the
                        // handler throws. Close errors are swallowed because the client may
                        // already have dropped the connection.
                        try { handler(context); } finally { try { context.Response.Close(); } catch (Exception) { } }
                    });
                }
            });
        }

        public int Port { get; }
        /// <summary>
        /// HttpListener prefixes must end in "/", and tests append bare paths such as "get" to this
        /// value.
        /// </summary>
        public string Url => "http://127.0.0.1:" + Port + "/";

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused port. The listener is stopped before the
        /// number is returned, so the caller can bind it again; the unreachable-port test relies on
        /// nothing listening there afterwards.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// The status is set before any body byte is written, because headers go out with the first
        /// write. Setting ContentLength64 sends an exact length instead of chunking, so "hello"
        /// arrives with Length 5.
        /// </summary>
        public static void Write(HttpListenerContext context, string text, int status = 200)
        {
            context.Response.StatusCode = status;
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// No body is written. The response is closed in the server's finally block, which sends
        /// the status and Location header.
        /// </summary>
        public static void Redirect(HttpListenerContext context, int status, string location)
        {
            context.Response.StatusCode = status;
            context.Response.AddHeader("Location", location);
        }

        public void Dispose()
        {
            _listener.Stop();
            _listener.Close();
        }
    }

    /// <summary>A raw server on 127.0.0.1, one answer a connection, over TLS when given a certificate.</summary>
    internal sealed class RawServer : IDisposable
    {
        /// <summary>
        /// Port 0 lets the OS choose, and Port reads the chosen number after Start.
        /// </summary>
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// Holds the first line of every request, in arrival order. It is locked because
        /// connections are handled on parallel tasks.
        /// </summary>
        public readonly List<string> RequestLines = new List<string>();

        /// <summary>
        /// The same answer is sent for every connection, whatever the request was, so the answer
        /// should carry "Connection: close".
        /// </summary>
        public RawServer(string answer, X509Certificate2 certificate = null)
        {
            _listener.Start();
            Task.Run(async () =>
            {
                while (true)
                {
                    TcpClient client;
                    // Throws once Dispose stops the listener, which ends the loop.
                    try { client = await _listener.AcceptTcpClientAsync(); }
                    catch (Exception) { return; }
                    _ = Task.Run(async () =>
                    {
                        // Disposing the client closes the connection after the single answer.
                        using (client)
                        {
                            Stream stream = client.GetStream();
                            if (certificate != null)
                            {
                                // The handshake runs as the server with the given certificate. A
                                // client accepts it only if its validation callback allows
                                // self-signed certificates, which the HTTPS test arranges.
                                var tls = new SslStream(stream);
                                await tls.AuthenticateAsServerAsync(certificate);
                                stream = tls;
                            }
                            var reader = new StreamReader(stream);
                            lock (RequestLines)
                                RequestLines.Add(reader.ReadLine());
                            // Skips header lines up to the blank line that ends them. Any request
                            // body is not read.
                            while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                            byte[] reply = Encoding.ASCII.GetBytes(answer);
                            stream.Write(reply, 0, reply.Length);
                            stream.Flush();
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Valid only after Start, which the constructor calls.
        /// </summary>
        public int Port => ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>A self-signed certificate for 127.0.0.1, made for these tests only.</summary>
        public static X509Certificate2 TestCertificate => new X509Certificate2(Convert.FromBase64String(
            "MIIJSQIBAzCCCQ8GCSqGSIb3DQEHAaCCCQAEggj8MIII+DCCA68GCSqGSIb3DQEHBqCCA6AwggOcAgEAMIIDlQYJKoZIhvcNAQcBMBwGCiqGSIb3DQEMAQYwDgQIBRfL9VEee8wCAggAgIIDaLYsEvX0MvH3T8ev5vqGl3f64RhI6TSQO32fXZMRaD8np/mOt0wYWDVZEFyQ7J5lBaQ1r05nDd2aTsz7XIJbokk2CxVLP1wj8i2z4ZlUA2WD3kgmd1rApfVmJT5czWoel+T2SqRfySc2R5DdV33XT66OCLZRxUqiLj1Pcq7vSv7My3bYg9xwYHnSAVkudbDphpArMai6r2Q8+bTUr+FBWwlziOpA941PW14j9SGG4NEM+sBWVVh5jUjlB/erTOZN4PAk9Y34BoPxaIOWzAobtSaq7XTSG0fN4D2qr9Wuh6Ob2J3OaPmI38bjyZDu+mh3imrrn9pjpUViyDZXs265T9uV4r6GVj6+akkysNsrc1HGTerznf5H5m6c2uZ5rmzUkt8FOCSMZuRD63slLTPQdEDEesZze+4yHtbeW7Ttco5meL2RNV7DXRSr4Ke4UdFjjylxmi6rpLFBslugIYO7IlmamAwZ+DAQMtrOAhq4j6BB1U9KAIr+3XRAdzc/+9tlzLjwQ6l/1LdjRTNkphZzpmG9o1iiD6TfhFMsSOC7oiyj6OPHcgL4GBax2CHWmGZqEjkrI3HZpiIme4Lc6BPddlPuLqXwMMvIRQweZAX88ql9x62rq94llB3nyKtvT6/Y4Qwe+kkbe/QlCCscogCXSURe3choL9RvG2OSAF0NC7okHbkxJyz2mKyUQprHwa5i82RThuTfRzBNzd/zGXy5sixVvqtPerxGnywLHTO02376ZkjEAQdoMfxHVj9fibG33sXFwdLmRnEHinhsBEzs+KXiZKyqSgQochytv/vkpgwyeIfzZomdj//vnwGj9BYLHH1l05+0z4ZjCWlPqZtGSGGOu42iPvt5RHtu4FWAxAkpk+319OtmZoK33Px+BpamSgS80vcr9CenYgT7E++vUUaAYGPU3JNAi9FDrevqJW4LmUoohKb4gXOWOzhb/9V+G/Kb0tGThxyeKTk6MASzSuSPNezzDJikoeIyV/fZJ2sYqaYQCUImlOuuWPeXvL3HOMrvTlwztTDYWgGbB0wf/+b3EK3f5Vg5pg6/gccjwAec1R/gQ+BpIPi5VnbxWOI+fYMiWdK2SUQJuX+nrjxOTxPZ9dIuGqgd7zln91T2xX82Sb/uH3JETmB2DC4hYesS6QCzwKoWizN5MIIFQQYJKoZIhvcNAQcBoIIFMgSCBS4wggUqMIIFJgYLKoZIhvcNAQwKAQKgggTuMIIE6jAcBgoqhkiG9w0BDAEDMA4ECOe0pBVKdsKaAgIIAASCBMikwf31YL3YryEKc+Oo8/vDVBka+KigWcKAhTkxEINV1WIaVDOSZP0GdhV1arlHOBgDaeMqFzVlQlMFkSavYhF4LkVVfuTc9Af4hqmzvdDoXajE8cmgMq9VLaCDlk8v/pYdXjPJVkAQxnrfJZkdwwWES4vdBDGWaaDoS6r85hxp8V+Sf6iooOZR36HU2FYCMjGpRXtgPJBQ1a5OiKltsVKCp6ZS7Y1njlU706EXLmPQY2Gt7U0gj+etmI3dAtECsx4RmEV6iz5BUqiwruS/SGAtOZ4xtHS55F/owQot61y+WePPCq80PQVKv8yIp7E30p4Em3oXJaLLeMojvqwEtgk/dvF1i570r0YwsrdNiPZdI/d7xRvUdEm3la77Omn0ssREOTUFKQ5sDRsNqPtY+hXywHxMWSL7HuacjAA/u79B9muq16sRGqI+XMavppleP9P1uvEk+A9jE0BZ1G+hHoVVWP3zIMbm3Cm9ZxvO9ROcI2vlh72tGaDhHGWX+LY57EgTotasG8859rJwXVdCOvAylQu2e1de+RKEd3Ez3hrlE/3k6a7j/jdcY2yAhqL0ERokJeNH7FIXukK6LNwqcaxQPS7QtJztxYkUPCz1Vz7celkxQ90xOODkfuFI8uqN0DoWxTj9wZVEC4CymFQ2UioLAlL/1C9eRJjTZENt5K4YkGo1AV7mLSZojnIcKX6xy2EnBDkfTwtzmD+kacGlT9ZqVRwsnPWPN9qKq2h7NrU1yN7gVuhStfhlN0GSDw27sjpbwd/AD6Db+12BGHD6AREelkVXu54bN3Lu/xch68gLkwwWTfnivh2KVbJg+tX8wSqZdlSvx1hFU+466p8shYiCvJ/fXUC5vbEvVNMyRQTgmsNx6vRvOBiRhdZQdU3ko1mqlJzb4t0PKFxiParWxaNn8L4lX4bu3vx4AzC1Dk7wlCPvja/QW6OPWr6sHpSDDhYoWbGgs9iH68m0mciMeaVufu3gfXFzx//n9PU7VBpy6z8bJ7equzMij0CklUTv1DQEya457PLbN1XtF8dyAHAlgRAX+vyYPu8AHolsk3L0bYdJg1dlBddUT6g/DH4K9k2ExlgZCJKWNKYRW+VDHci/xlcT8pA1cxTAzPzrTlapP9JwhyV6Oo/XueImOHoZDroKgqpTiph7aEPtvdkb2vL7c0hYpZh9sIleDIj6P0B6Zv0CiwnIwZH/08mb3vykxePlOo3o3XmRsL/b6datyHmKb5QwHlnwL3g0xoO2jWwYZe4aQgmC7E4Ekwm9hDan2ipRQrRluGQI3vx8XuZu29XepiuS9NOfECA0NvwOQiwZcNZ37XdpGsU3K8/BTKE4RLaMWruQIeTwFQMxLyur2JLjQpWLj2cDlfv1XJoDuTInzAaJlDSw7rPclYoxoB7JxZnoDvZaIqA0NGWFK+/i3jVPsv0BsAO/x4GUXGD+AJOUKpxUykvPyB/u1oem4q2opzH9HqZ7xYTNYp7jxO0v0zuVVYMF+XKPsNt7B6j/tMMIBmgs9oS5AlBv0m5Z/9kYLJYSEUbLlwDbhPqv9JBrtdzmK+FCFL2kDjXZimGbLMZvdTcvQtVD1Qx//OFx+xyxzkaWIIj8Ma4VnszFUMSYVexre/zLVYlKh/0xJTAjBgkqhkiG9w0BCRUxFgQUEQLUCl9N9Pgf3lHNQKlMTJTPlB4wMTAhMAkGBSsOAwIaBQAEFP/bS5U3/r/1yRssyymCV5T/pQNFBAhM/TW+GyB2sAICCAA="), "test");

        /// <summary>
        /// Stopping the listener makes the pending accept throw, which ends the accept loop.
        /// </summary>
        public void Dispose() => _listener.Stop();
    }

    /// <summary>What both WebUtil copies' ResponseData give, read at once.</summary>
    internal class Reply
    {
        public HttpStatusCode Status;
        public bool Ok;
        public string Content;
        public long Length;
        public DateTime? LastModified;
        public List<CookieData> Cookies;
        /// <summary>
        /// Set by the helper when a request is aborted; the tests use it to check WinInet failures
        /// and timeouts.
        /// </summary>
        public string AbortReason;

        /// <summary>
        /// Reads every property while the response is still open, then disposes it, so assertions
        /// run on plain values. The two overloads differ only in the source type.
        /// </summary>
        public static Reply Of(WebUtil.ResponseData r)
        {
            using (r)
                return new Reply { Status = r.StatusCode, Ok = r.IsSuccessful, Content = r.ContentString, Length = r.ContentLength, LastModified = r.LastModified, Cookies = r.Cookies, AbortReason = r.AbortReason };
        }

        public static Reply Of(Api.WebUtil.ResponseData r)
        {
            using (r)
                return new Reply { Status = r.StatusCode, Ok = r.IsSuccessful, Content = r.ContentString, Length = r.ContentLength, LastModified = r.LastModified, Cookies = r.Cookies, AbortReason = r.AbortReason };
        }

        /// <summary>
        /// Optional parameters on the delegate let tests call sender.Value(url). The defaults are
        /// GET, no body and 120000 ms (two minutes).
        /// </summary>
        public delegate Task<Reply> Sender(string url, string method = "GET", string data = null, int timeout = 120000);

        /// <summary>SendHttpRequest and SendHttpRequestAsync of both WebUtil copies.</summary>
        public static IEnumerable<KeyValuePair<string, Sender>> Senders()
        {
            // The sync calls are wrapped in Task.Run so all four senders share one async shape and
            // the blocking call stays off the test thread. Tests check key prefixes such as
            // "runtime".
            yield return new KeyValuePair<string, Sender>("runtime sync", (u, m, d, t) => Task.Run(() => Of(WebUtil.SendHttpRequest(u, null, m, requestData: d, requestTimeout: t))));
            yield return new KeyValuePair<string, Sender>("runtime async", async (u, m, d, t) => Of(await WebUtil.SendHttpRequestAsync(u, null, m, requestData: d, requestTimeout: t)));
            yield return new KeyValuePair<string, Sender>("api sync", (u, m, d, t) => Task.Run(() => Of(Api.WebUtil.SendHttpRequest(u, null, m, requestData: d, requestTimeout: t))));
            yield return new KeyValuePair<string, Sender>("api async", async (u, m, d, t) => Of(await Api.WebUtil.SendHttpRequestAsync(u, null, m, requestData: d, requestTimeout: t)));
        }
    }

    /// <summary>Plays the shell's callback interface: answers the shortcut session and records the calls.</summary>
    internal class ShellFake<T> : RealProxy
    {
        /// <summary>
        /// Records every call on the proxy in order, so tests can look for a method by name and
        /// arguments.
        /// </summary>
        public readonly List<IMethodCallMessage> Calls = new List<IMethodCallMessage>();
        /// <summary>
        /// A unique object returned for the shortcut call; tests compare it by identity with
        /// Assert.Same.
        /// </summary>
        public readonly object Session = new object();
        public string ShortcutContent;

        /// <summary>
        /// RealProxy needs the proxied type; T is used as an interface here, and each call on
        /// Instance arrives in Invoke.
        /// </summary>
        public ShellFake() : base(typeof(T)) { }

        public T Instance => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage msg)
        {
            var call = (IMethodCallMessage)msg;
            Calls.Add(call);
            // Methods are matched by name string, so a renamed interface method would no longer be
            // answered here.
            if (call.MethodName == "GetSapGuiShortCutSession")
            {
                // The file named by the first argument is read during the call, so the test sees
                // its content even if the caller removes the file later.
                ShortcutContent = File.ReadAllText((string)call.Args[0]);
                // Returns Session as the method's return value, with no out arguments.
                return new ReturnMessage(Session, null, 0, call.LogicalCallContext, call);
            }
            // Every other method returns null.
            return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
        }
    }

    /// <summary>
    /// A minimal runtime for the api nodes. LoadConnections returns the same empty list that
    /// Connections exposes.
    /// </summary>
    internal class NoRuntime : Api.Runtime
    {
        public override string Name => "test";
        public override List<Api.Connection> Connections { get; } = new List<Api.Connection>();
        public override List<Api.Connection> LoadConnections() => Connections;
    }

    /// <summary>
    /// xUnit runs tests that share a collection one after another, which keeps the static flags
    /// these tests change from being changed by another test at the same time.
    /// </summary>
    [Collection("global state")]
    public class WebUtilTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so these fields capture the flags as each
        /// test found them.
        /// </summary>
        private readonly bool _useWinInet = WebUtil.UseWinInet;
        private readonly bool _apiUseWinInet = Api.WebUtil.UseWinInet;

        /// <summary>
        /// xUnit calls Dispose after each test, putting both copies' flags back.
        /// </summary>
        public void Dispose()
        {
            WebUtil.UseWinInet = _useWinInet;
            Api.WebUtil.UseWinInet = _apiUseWinInet;
        }

        /// <summary>
        /// The chained assignment sets both copies to the same value.
        /// </summary>
        private static void UseWinInet(bool value) => WebUtil.UseWinInet = Api.WebUtil.UseWinInet = value;

        /// <summary>
        /// One backend serves every HTTP test. Routes are picked by absolute path, and "tag" comes
        /// from the query string.
        /// </summary>
        private static LoopbackServer Backend() => new LoopbackServer(c =>
        {
            string path = c.Request.Url.AbsolutePath;
            string tag = c.Request.QueryString["tag"];
            switch (path)
            {
                case "/get":
                    // A fixed date that the tests compare in UTC, through both the response data
                    // and the last-modified calls.
                    c.Response.AddHeader("Last-Modified", "Tue, 02 Jan 2024 03:04:05 GMT");
                    LoopbackServer.Write(c, "hello");
                    break;
                case "/echo":
                    // Echoes method, query (including its leading "?") and body. A POST to "/echo"
                    // with body "a=1" and no query gives "POST a=1".
                    LoopbackServer.Write(c, c.Request.HttpMethod + " " + c.Request.Url.Query + new StreamReader(c.Request.InputStream).ReadToEnd());
                    break;
                case "/gz":
                    var zipped = new MemoryStream();
                    // The GZipStream is disposed before ToArray so the gzip footer is written; 8
                    // is the byte length of "unzipped".
                    using (var gzip = new GZipStream(zipped, CompressionMode.Compress))
                        gzip.Write(Encoding.UTF8.GetBytes("unzipped"), 0, 8);
                    // The header tells the client to decompress. The expected "unzipped" content
                    // shows that both helper copies do so.
                    c.Response.AddHeader("Content-Encoding", "gzip");
                    c.Response.OutputStream.Write(zipped.ToArray(), 0, zipped.ToArray().Length);
                    break;
                // the hops: a relative Location, a rooted one, an absolute one, each status once
                case "/h/301":
                    // The unique tag keeps cookies that earlier senders left in a shared store
                    // from satisfying later checks. Trace: "/h/301" resolves "302" relative to
                    // "/h/", then "/h/303", then the absolute "/h/307", then "final" resolves to
                    // "/h/final".
                    c.Response.AppendCookie(new Cookie("hop" + tag, "1", "/"));
                    LoopbackServer.Redirect(c, 301, "302?tag=" + tag);
                    break;
                case "/h/302": LoopbackServer.Redirect(c, 302, "/h/303?tag=" + tag); break;
                case "/h/303": LoopbackServer.Redirect(c, 303, "http://127.0.0.1:" + c.Request.Url.Port + "/h/307?tag=" + tag); break;
                case "/h/307": LoopbackServer.Redirect(c, 307, "final?tag=" + tag); break;
                case "/h/final":
                    c.Response.AppendCookie(new Cookie("fin" + tag, "2", "/"));
                    // Echoes the Cookie header the client sent on the last hop, so the test can
                    // see which cookies crossed the redirects.
                    LoopbackServer.Write(c, "cookies: " + c.Request.Headers["Cookie"]);
                    break;
                // A 401 with a body; Ping counts this as reachable.
                case "/auth": LoopbackServer.Write(c, "login", 401); break;
                // Redirects to itself without end. The test requires the helper to stop and report
                // 302 Found.
                case "/loop": LoopbackServer.Redirect(c, 302, "/loop"); break;
                case "/sso":
                    c.Response.ContentType = "text/html";
                    // The same cookie is set on every request to this page; the test only requires
                    // that the helper ends and returns OK.
                    c.Response.AppendCookie(new Cookie("sap-ssolist", "1", "/"));
                    LoopbackServer.Write(c, "<html/>");
                    break;
                // The 3000 ms wait is longer than the 500 ms timeout used in the error test.
                case "/slow": Task.Delay(3000).Wait(); LoopbackServer.Write(c, "late"); break;
                default: LoopbackServer.Write(c, "no", 404); break;
            }
        });

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task SendHttpRequestGetsPostsFollowsRedirectsAndUnzips(bool useWinInet)
        {
            // Each InlineData value runs the whole loop with one transport for both copies.
            UseWinInet(useWinInet);
            // One server serves all four senders; unique tags keep their redirect cookies apart.
            using (var server = Backend())
            {
                foreach (var sender in Reply.Senders())
                {
                    // a culture with another calendar reads the HTTP date all the same
                    var culture = CultureInfo.CurrentCulture;
                    CultureInfo.CurrentCulture = new CultureInfo("th-TH");
                    var get = await sender.Value(server.Url + "get");
                    // Restored right after the call, so the asserts and later requests run in the
                    // original culture.
                    CultureInfo.CurrentCulture = culture;
                    Assert.Equal(HttpStatusCode.OK, get.Status);
                    Assert.True(get.Ok);
                    Assert.Equal("hello", get.Content);
                    Assert.Equal(5, get.Length);
                    // ToUniversalTime is applied because the helper may return the date as local
                    // time.
                    Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), get.LastModified.Value.ToUniversalTime());

                    Assert.Equal("POST a=1", (await sender.Value(server.Url + "echo", "POST", "a=1")).Content);
                    string longQuery = "q=" + new string('x', 2100);
                    // The query is 2102 characters long. The expected echo shows the request
                    // arrived as a POST with the query moved into the body and no URL query,
                    // although the sender asked for GET.
                    Assert.Equal("POST " + longQuery, (await sender.Value(server.Url + "echo?" + longQuery)).Content);
                    Assert.Equal("unzipped", (await sender.Value(server.Url + "gz")).Content);

                    // A fresh tag for each sender makes "hop<tag>" and "fin<tag>" unique to this
                    // pass.
                    string tag = Guid.NewGuid().ToString("N");
                    var hops = await sender.Value(server.Url + "h/301?tag=" + tag);
                    // The sender's key is the message, so a failure names which of the four
                    // senders broke.
                    Assert.True(hops.Ok, sender.Key);
                    Assert.StartsWith("cookies: ", hops.Content);
                    // the older copy's own HttpWebRequest path stores hop cookies only through a connection
                    if (useWinInet || sender.Key.StartsWith("runtime"))
                        Assert.Contains("hop" + tag + "=1", hops.Content);
                    // Only with WinInet does the reply's cookie list have to include the cookie
                    // set by the last hop.
                    if (useWinInet)
                        Assert.Contains(hops.Cookies, c => c.Cookie.Name == "fin" + tag);
                }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task ErrorStatusUnreachablePortAndTimeoutAreNotSuccessful(bool useWinInet)
        {
            UseWinInet(useWinInet);
            foreach (var sender in Reply.Senders())
            {
                // a server each, as Mono's HttpWebRequest keeps a connection busy after its own timeout
                using (var server = Backend())
                {
                    // "/missing" falls to the 404 default route.
                    var missing = await sender.Value(server.Url + "missing");
                    Assert.False(missing.Ok);
                    // the HttpWebRequest path keeps no error response and answers BadRequest
                    Assert.Equal(useWinInet ? HttpStatusCode.NotFound : HttpStatusCode.BadRequest, missing.Status);

                    // FreePort releases its port before returning, so nothing listens there and
                    // the connection is refused.
                    var unreachable = await sender.Value("http://127.0.0.1:" + LoopbackServer.FreePort() + "/");
                    Assert.False(unreachable.Ok);
                    Assert.Equal(HttpStatusCode.BadRequest, unreachable.Status);
                    // AbortReason is set exactly when WinInet is in use.
                    Assert.Equal(useWinInet, unreachable.AbortReason != null);

                    // The 500 ms timeout ends the call long before the 3000 ms route answers.
                    var slow = await sender.Value(server.Url + "slow", timeout: 500);
                    Assert.False(slow.Ok);
                    if (useWinInet)
                        Assert.StartsWith("timeout", slow.AbortReason);
                }
            }
        }

        [Fact]
        public async Task RedirectCycleAndRepeatedSsoListEnd()
        {
            // Only the WinInet transport is covered here.
            UseWinInet(true);
            using (var server = Backend())
            {
                foreach (var sender in Reply.Senders())
                {
                    foreach (string path in new[] { "loop", "sso" })
                    {
                        // Not awaited yet, so it can be raced against a 10 s delay.
                        var reply = sender.Value(server.Url + path);
                        // Assert.Same fails if the delay finishes first, meaning the helper did
                        // not return within 10 s.
                        Assert.Same(reply, await Task.WhenAny(reply, Task.Delay(10000)));
                        // The loop route ends on its last status, 302 Found; the cookie page ends
                        // with 200 OK.
                        Assert.Equal(path == "loop" ? HttpStatusCode.Found : HttpStatusCode.OK, (await reply).Status);
                    }
                }
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public async Task RedirectFromHttpsToHttpIsRefused(bool useWinInet)
        {
            UseWinInet(useWinInet);
            // The old callback is saved and restored in finally, because this setting is
            // process-wide.
            var validation = ServicePointManager.ServerCertificateValidationCallback;
            // Accepts any certificate, so the self-signed test certificate passes the handshake.
            ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => true;
            try
            {
                // The TLS server answers every connection with a 302 to the plain backend's
                // "/get", which is the HTTPS-to-HTTP hop under test.
                using (var plain = Backend())
                using (var tls = new RawServer("HTTP/1.1 302 Found\r\nLocation: " + plain.Url + "get\r\nContent-Length: 0\r\nConnection: close\r\n\r\n", RawServer.TestCertificate))
                {
                    foreach (var sender in Reply.Senders())
                    {
                        Reply reply = null;
                        // Record.ExceptionAsync catches what the sender throws. In that case reply
                        // stays null and error holds the exception.
                        var error = await Record.ExceptionAsync(async () => reply = await sender.Value("https://127.0.0.1:" + tls.Port + "/start"));
                        // WinInet returns a reply that is not successful, while the HttpWebRequest
                        // path throws NwbcException.
                        if (useWinInet)
                            Assert.False(reply.Ok, sender.Key);
                        else
                            Assert.IsType<NwbcException>(error);
                    }
                    // One line per sender: each of the four reached the TLS server exactly once.
                    // The count is complete because each line is added before the reply is
                    // written.
                    Assert.Equal(4, tls.RequestLines.Count);
                }
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = validation;
            }
        }

        /// <summary>A proxy for every URL, so that the system's choice differs from it.</summary>
        private class AnyUrlProxy : IWebProxy
        {
            /// <summary>
            /// Returned for every destination.
            /// </summary>
            public Uri Address;
            public ICredentials Credentials { get; set; }
            public Uri GetProxy(Uri destination) => Address;
            /// <summary>
            /// Nothing is bypassed, including loopback, so the proxy is always used unless the
            /// helper detects its own.
            /// </summary>
            public bool IsBypassed(Uri host) => false;
        }

        [Fact]
        public void PostTakesTheProxyDetectedOverWinHttp()
        {
            // Proxy detection applies only on the HttpWebRequest path, so WinInet is turned off.
            UseWinInet(false);
            var proxy = WebRequest.DefaultWebProxy;
            // Set on both copies and reset to false in finally.
            WebUtil.UseWinHttpForProxyDetection = Api.WebUtil.UseWinHttpForProxyDetection = true;
            try
            {
                using (var server = Backend())
                {
                    // the server plays the proxy too, so the request goes through whichever is taken
                    WebRequest.DefaultWebProxy = new AnyUrlProxy { Address = new Uri(server.Url) };
                    // A request through a proxy carries the absolute URL, which HttpListener still
                    // maps to "/echo". So the answer is the same whichever proxy the helper takes,
                    // and the call fails if it takes none that works.
                    Assert.Equal("POST a=1", Reply.Of(WebUtil.SendHttpRequest(server.Url + "echo", requestData: "a=1")).Content);
                    Assert.Equal("POST a=1", Reply.Of(Api.WebUtil.SendHttpRequest(server.Url + "echo", requestData: "a=1")).Content);
                }
            }
            finally
            {
                WebRequest.DefaultWebProxy = proxy;
                WebUtil.UseWinHttpForProxyDetection = Api.WebUtil.UseWinHttpForProxyDetection = false;
            }
        }

        [Fact]
        public async Task ContextIdCookieIsLeftOutWhenFiltered()
        {
            UseWinInet(false);
            using (var server = Backend())
            {
                var uri = new Uri(server.Url);
                // The second cookie's value contains the filtered name, so the filter must go by
                // cookie name and not by text.
                CookieHandler.Instance.Add(null, uri, new CookieCollection { new Cookie("sap-contextid", "SID:1", "/"), new Cookie("kept", "sap-contextid-like", "/") });
                try
                {
                    // One sync runtime call and one async api call, both with the filter flag set;
                    // the parameter name is used as it stands.
                    foreach (var reply in new[] { Reply.Of(WebUtil.SendHttpRequest(server.Url + "h/final", doFilterSapConetxtId: true)),
                        Reply.Of(await Api.WebUtil.SendHttpRequestAsync(server.Url + "h/final", doFilterSapConetxtId: true)) })
                    {
                        // "/h/final" echoes the Cookie header, so its text shows which cookies
                        // were sent.
                        Assert.Contains("kept=sap-contextid-like", reply.Content);
                        Assert.DoesNotContain("sap-contextid=", reply.Content);
                    }
                }
                finally
                {
                    // Overwrites both cookies with expired ones to remove them from the shared
                    // store, so other tests do not see them.
                    CookieHandler.Instance.Add(null, uri, new CookieCollection { new Cookie("sap-contextid", "", "/") { Expired = true }, new Cookie("kept", "", "/") { Expired = true } });
                }
            }
        }

        [Fact]
        public async Task DestinationChecksLastModifiedPingFileCacheAndTagInfo()
        {
            // A unique temp folder, deleted in finally, holds both the landscape file and the
            // cache.
            string folder = Path.Combine(Path.GetTempPath(), "webutil-" + Guid.NewGuid().ToString("N"));
            // The cache folder is static; it is saved here and restored in finally.
            string cacheFolder = CacheManagerFactory.CacheFolder;
            try
            {
                using (var server = Backend())
                using (var client = new System.Net.Http.HttpClient())
                {
                    foreach (bool useWinInet in new[] { true, false })
                    {
                        UseWinInet(useWinInet);
                        // Item1 of the returned tuple is the existence flag; "/missing" gives 404
                        // and so false.
                        Assert.True((await WebUtil.HttpDestinationExists(server.Url + "get")).Item1);
                        Assert.False((await Api.WebUtil.HttpDestinationExists(server.Url + "missing")).Item1);
                        Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), (await WebUtil.GetWebResourceLastModified(server.Url + "get")).Value.ToUniversalTime());
                        Assert.Equal(new DateTime(2024, 1, 2, 3, 4, 5, DateTimeKind.Utc), (await Api.WebUtil.GetWebResourceLastModified(server.Url + "get")).Value.ToUniversalTime());
                        // The echo shows a GET with program_name and screen_number appended as
                        // query parameters.
                        Assert.Equal("GET ?program_name=ZDEMOPRG&screen_number=0101", await WebUtil.RequestTagInfo("ZDEMOPRG", "0101", server.Url + "echo"));
                        // An existing query is kept and program_name is appended with "&"; a null
                        // screen number leaves out screen_number.
                        Assert.Equal("GET ?a=1&program_name=ZDEMOPRG", await Api.WebUtil.RequestTagInfo("ZDEMOPRG", null, server.Url + "echo?a=1"));
                    }
                    // The 401 route counts as reachable, so Ping reports Ok, while the 404 route
                    // does not.
                    Assert.True((await WebUtil.Ping(client, "a", server.Url + "auth", 1)).Ok);
                    Assert.False((await Api.WebUtil.Ping(client, "a", server.Url + "missing", 1)).Ok);
                }

                Directory.CreateDirectory(folder);
                string file = Path.Combine(folder, "landscape.xml");
                File.WriteAllText(file, "<Landscape/>");
                // The local path becomes a file URI, and the call returns the file's text through
                // the out parameter.
                Assert.True(WebUtil.DoFileWebRequest(new Uri(file).AbsoluteUri, out string fileContent));
                Assert.Equal("<Landscape/>", fileContent);
                Assert.True(Api.WebUtil.DoFileWebRequest(new Uri(file).AbsoluteUri, out fileContent));

                // From here on, cache entries are created under the temp folder.
                CacheManagerFactory.CacheFolder = folder;
                // Nothing is cached yet, so null comes back.
                Assert.Null(WebUtil.GetLandscapeFromCache(file));
                // Writes a marker into each cache manager's entry for the same landscape path, so
                // the result shows which cache was read.
                foreach (var type in new[] { CacheManagerType.CONNECTION_LANDSCAPE, CacheManagerType.LANDSCAPE })
                    File.WriteAllText(CacheManagerFactory.GetCacheManager(type, true, 0).GetCacheEntry(file).CacheFilePath, "cached " + type);
                // The runtime copy trims the surrounding spaces and returns the
                // CONNECTION_LANDSCAPE entry, while the api copy returns the LANDSCAPE one.
                Assert.Equal("cached CONNECTION_LANDSCAPE", WebUtil.GetLandscapeFromCache(" " + file + " "));
                Assert.Equal("cached LANDSCAPE", Api.WebUtil.GetLandscapeFromCache(file));
            }
            finally
            {
                CacheManagerFactory.CacheFolder = cacheFolder;
                // Deleted recursively, so the file and the cache entries go with it.
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void PureHelpersJudgeXmlDomainsUrlsAndPaths()
        {
            // An XML declaration is needed: "<a/>" alone is rejected by the api copy.
            Assert.True(WebUtil.IsValidXml("<?xml version=\"1.0\"?><a/>"));
            Assert.False(Api.WebUtil.IsValidXml("<a/>"));
            Assert.False(WebUtil.IsValidXml("no xml <"));
            // A null response is not valid XML.
            Assert.False(WebUtil.IsValidXml((WebUtil.ResponseData)null));
            // A response wrapping "<a/>" is rejected just like the bare string.
            Assert.False(Api.WebUtil.IsValidXml(new Api.WebUtil.ResponseData(new WinInetHttpResponse("<a/>"))));

            // The first label is dropped and the leading dot kept; a single-label host gives "".
            Assert.Equal(".example.com", WebUtil.GetDomain("app.example.com"));
            Assert.Equal("", Api.WebUtil.GetDomain("localhost"));
            Assert.Equal("h/x", WebUtil.StripUrl("https://h/x"));
            Assert.Equal("h/x", Api.WebUtil.StripUrl("http://h/x"));
            Assert.Equal("ftp://h/x", WebUtil.StripUrl("ftp://h/x"));

            // An https URL counts as a URL destination; file URIs and the empty string do not.
            Assert.True(WebUtil.IsUrlDestination("https://h/landscape.xml"));
            Assert.False(Api.WebUtil.IsUrlDestination("file:///tmp/landscape.xml"));
            Assert.False(WebUtil.IsUrlDestination(""));
            // A file URI with a host counts as a file destination, but one for a local temp path
            // does not.
            Assert.True(WebUtil.IsUriFileDestination("file://server/share/landscape.xml"));
            Assert.False(Api.WebUtil.IsUriFileDestination(new Uri(Path.GetTempPath()).AbsoluteUri));
            Assert.False(WebUtil.IsUriFileDestination("https://h/landscape.xml"));
        }

        [Fact]
        public void GetAcceptLanguageReadsTheUsersSetting()
        {
            // CreateSubKey opens the user's key, or creates it if it is missing.
            using (var key = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("Software\\Microsoft\\Internet Explorer\\International"))
            {
                // The old value is kept so the finally block can put it back, or delete the value
                // if there was none.
                object before = key.GetValue("AcceptLanguage");
                key.SetValue("AcceptLanguage", "de-DE,en;q=0.5");
                try
                {
#pragma warning disable CS0612 // obsolete, still called by the shell
                    // Both copies return the stored string unchanged.
                    Assert.Equal("de-DE,en;q=0.5", WebUtil.GetAcceptLanguage());
#pragma warning restore CS0612
                    Assert.Equal("de-DE,en;q=0.5", Api.WebUtil.GetAcceptLanguage());
                }
                finally
                {
                    if (before == null)
                        key.DeleteValue("AcceptLanguage");
                    else
                        key.SetValue("AcceptLanguage", before);
                }
            }
        }

        [Fact]
        public async Task ResolvePortalSapGuiTargetSavesTheShortcutAndOpensANewTab()
        {
            // The server returns this text for every path, and the fakes must read the same text
            // back from the file they are given.
            const string shortcut = "[System]\nName=Q01\nClient=100\n[Function]\nCommand=ZDEMO1";
            var uiCallbacks = RuntimeServices.UiCallbacks;
            // The data home is saved and then pointed at a fresh temp folder, deleted at the end,
            // so anything written under it stays out of the user's data.
            string dataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            string folder = Path.Combine(Path.GetTempPath(), "shortcut-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder);
            try
            {
                using (var server = new LoopbackServer(c => LoopbackServer.Write(c, shortcut)))
                {
                    foreach (bool useWinInet in new[] { true, false })
                    {
                        UseWinInet(useWinInet);
                        // A new fake on each pass, so Calls and ShortcutContent start empty.
                        var ui = new ShellFake<IUiCallbackService>();
                        RuntimeServices.UiCallbacks = ui.Instance;
                        var node = new MutableNode(new Connection("Q01", null), "Create Order", "node-1", server.Url + "va01", CanvasAppType.SapguiTransaction);
                        // "tab-7" is passed in and must come back as the result's TabId.
                        var result = await RuntimeUtil.ResolvePortalSapGuiTarget(node, node.Connection, true, "tab-7");
                        Assert.True(result.Key);
                        Assert.Equal(LsapiNavMode.NewTab, result.Value.NavigationMode);
                        // The fake's session object becomes the result's Tag.
                        Assert.Same(ui.Session, result.Value.Tag);
                        Assert.Equal("tab-7", result.Value.TabId);
                        Assert.Equal(server.Url + "va01", result.Value.StartUrl);
                        Assert.Equal(shortcut, ui.ShortcutContent);
                        // Uses == on object arguments, which checks that NavigateInUi received
                        // this very result instance.
                        Assert.Contains(ui.Calls, c => c.MethodName == "NavigateInUi" && c.Args[0] == result.Value);

                        var events = new ShellFake<Api.IRuntimeEvents>();
                        var apiNode = new Api.MutableNode(new Api.Connection("Q01", new NoRuntime()), "Create Order", "node-1", server.Url + "va01", Api.CanvasAppType.SapguiTransaction);
                        // The api copy takes the event fake directly instead of a static service.
                        var apiResult = await Api.RuntimeUtil.ResolvePortalSapGuiTarget(apiNode, apiNode.Connection, events.Instance, false);
                        Assert.True(apiResult.Key);
                        Assert.Same(events.Session, apiResult.Value.Tag);
                        Assert.Equal(shortcut, events.ShortcutContent);
                        // With this call's false flag, no OnNavigate call must be recorded.
                        Assert.DoesNotContain(events.Calls, c => c.MethodName == "OnNavigate");
                    }
                }
            }
            finally
            {
                // The static callbacks and the environment variable are restored even when an
                // assert fails.
                RuntimeServices.UiCallbacks = uiCallbacks;
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", dataHome);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
