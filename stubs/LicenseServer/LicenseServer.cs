// Stand-in for the licence server (the maker's web service, not available). It answers every
// request with 403 Forbidden, so no sign-in, licence list, activation or check ever succeeds.
// The program reaches it through the "serverUrl" setting of its licence store, which points at
// this machine (http://127.0.0.1:47110/). Run it with: dotnet run --project stubs/LicenseServer
using System;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace LicenseServer
{
    public sealed class RefusingServer : IDisposable
    {
        readonly HttpListener _listener = new HttpListener();

        public RefusingServer(string prefix)
        {
            _listener.Prefixes.Add(prefix);
            _listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var body = Encoding.UTF8.GetBytes("refused");
                context.Response.StatusCode = (int)HttpStatusCode.Forbidden;
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        static void Main(string[] args)
        {
            using (new RefusingServer(args.Length > 0 ? args[0] : "http://127.0.0.1:47110/"))
            {
                Console.WriteLine("Licence server stand-in: refusing every request. Enter to stop.");
                Console.ReadLine();
            }
        }
    }
}
