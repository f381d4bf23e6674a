// STAND-IN, not the real services. It plays two programs this repository talks to but does not hold,
// on this machine only:
//   api <port> [--version=X] [--credits=N]   the Atlas online API: its answers are made from what was
//                                             asked and are no AI; with no credits (the default) it
//                                             refuses, as an unpaid account would.
//   guardian <port>                          Guardian: prints each line a program sends, and sends each
//                                             line typed here to that program as a command.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace AtlasStandIn
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port;
            if (args.Length < 2 || !int.TryParse(args[1], out port) || (args[0] != "api" && args[0] != "guardian"))
            {
                Console.Error.WriteLine("usage: AtlasStandIn api <port> [--version=X] [--credits=N] | guardian <port>");
                return 2;
            }
            if (args[0] == "guardian") { Guardian(port); return 0; }
            string version = "1.0.0"; int credits = 0;
            foreach (string a in args)
            {
                if (a.StartsWith("--version=")) version = a.Substring(10);
                else if (a.StartsWith("--credits=")) credits = int.Parse(a.Substring(10));
            }
            ApiStandIn api = new ApiStandIn(port, version, credits);
            api.Start();
            Console.WriteLine("Atlas API stand-in (no AI) at http://localhost:" + port + "/api/, version " + version + ", credits " + credits + ". Ctrl+C stops it.");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        static void Guardian(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("Guardian stand-in on port " + port + ". Type a command (e.g. startup.review) and Enter to send it.");
            object gate = new object();
            StreamWriter program = null;
            Thread typed = new Thread(delegate ()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    lock (gate)
                    {
                        if (program == null) Console.WriteLine("(no program connected)");
                        else try { program.WriteLine(line); } catch (IOException) { }
                    }
            });
            typed.IsBackground = true;
            typed.Start();
            while (true)
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    lock (gate) program = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true };
                    Console.WriteLine("program connected");
                    try
                    {
                        StreamReader r = new StreamReader(stream, Encoding.UTF8);
                        string line;
                        while ((line = r.ReadLine()) != null) Console.WriteLine("< " + line);
                    }
                    catch (IOException) { }
                    lock (gate) program = null;
                    Console.WriteLine("program disconnected");
                }
            }
        }
    }

    /// <summary>
    /// The API routes under http://localhost:port/api/: POST ai/ask {licKey, message, context} answers
    /// {success, reply, creditsLeft, error}; GET version?app=ID answers {app, version}.
    /// </summary>
    public sealed class ApiStandIn : IDisposable
    {
        readonly HttpListener _http = new HttpListener();
        readonly string _version;
        int _credits;

        public ApiStandIn(int port, string version, int credits)
        {
            _http.Prefixes.Add("http://localhost:" + port + "/api/");
            _version = version;
            _credits = credits;
        }

        public void Start()
        {
            _http.Start();
            Thread t = new Thread(Serve);
            t.IsBackground = true;
            t.Start();
        }

        public void Dispose() { _http.Close(); }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext ctx;
                try { ctx = _http.GetContext(); }
                catch (Exception) { return; } // closed
                try { Answer(ctx); }
                catch (Exception ex) { Console.Error.WriteLine(ex.Message); }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            JavaScriptSerializer s = new JavaScriptSerializer();
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            Dictionary<string, object> answer;
            if (path.EndsWith("/api/version"))
                answer = new Dictionary<string, object> { { "app", ctx.Request.QueryString["app"] }, { "version", _version } };
            else if (path.EndsWith("/api/ai/ask") && ctx.Request.HttpMethod == "POST")
            {
                string body;
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) body = r.ReadToEnd();
                answer = Ask(s.Deserialize<Dictionary<string, string>>(body));
            }
            else
            {
                ctx.Response.StatusCode = 404;
                answer = new Dictionary<string, object> { { "success", false }, { "error", "No such route: " + path } };
            }
            byte[] bytes = Encoding.UTF8.GetBytes(s.Serialize(answer));
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        Dictionary<string, object> Ask(Dictionary<string, string> q)
        {
            string message, context;
            q.TryGetValue("message", out message);
            q.TryGetValue("context", out context);
            lock (this)
            {
                if (_credits <= 0)
                    return new Dictionary<string, object> { { "success", false }, { "reply", "" }, { "creditsLeft", 0 }, { "error", "No AI credits left on this account." } };
                _credits--;
                return new Dictionary<string, object>
                {
                    { "success", true },
                    { "reply", "[Stand-in API, no AI] You asked: " + message + "\nContext received:\n" + context },
                    { "creditsLeft", _credits },
                    { "error", "" }
                };
            }
        }
    }
}
