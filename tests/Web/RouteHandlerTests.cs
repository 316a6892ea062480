using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Web
{
    // The web server's route handlers, on a listener of this machine.
    [Collection("AppHost")]
    public class RouteHandlerTests
    {
        [Fact]
        public async Task ARouteAnswersOnlyItsMethodAtItsPath()
        {
            var menu = new MenuContainer();
            menu.AddItem("/hello", "GET", exchange => exchange.Write("hi", "text/plain"), false);
            // NotFound is added after the route, so anything the route does not match gets a 404.
            menu.Add(MenuContainer.NotFound);
            // The cast gives the method group a delegate type, which selects the error-handler
            // overload of Add.
            menu.Add((Action<HttpExchange, Exception>)MenuContainer.HandleError);

            var host = StartHost(menu, out int port);
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var get = await client.GetAsync($"http://127.0.0.1:{port}/hello", TestContext.Current.CancellationToken);
                var post = await client.PostAsync($"http://127.0.0.1:{port}/hello", new StringContent(""), TestContext.Current.CancellationToken);
                var other = await client.GetAsync($"http://127.0.0.1:{port}/hello2", TestContext.Current.CancellationToken);

                Assert.Equal(HttpStatusCode.OK, get.StatusCode);
                Assert.Equal("hi", await get.Content.ReadAsStringAsync(TestContext.Current.CancellationToken));
                // A POST to a GET-only path gets 404, not 405.
                Assert.Equal(HttpStatusCode.NotFound, post.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, other.StatusCode);
            }
            finally
            {
                // The host is stopped even when an assertion fails, so its port is released.
                host.Stop();
            }
        }

        [Fact]
        public async Task AWebSocketTextMessageLongerThanTheBufferReachesTheSessionWhole()
        {
            var factory = new TextSessionFactory();
            // The message is 20 two-byte UTF-8 characters plus " end", 44 bytes in all. That takes
            // at least three 16-byte reads before the session sees it.
            factory.SetBufferSize(16);
            var menu = new MenuContainer();
            menu.Add(factory);
            var host = StartHost(menu, out int port);
            try
            {
                using var client = new ClientWebSocket();
                await client.ConnectAsync(new Uri($"ws://127.0.0.1:{port}/"), TestContext.Current.CancellationToken);
                var text = new string('\u00e9', 20) + " end";
                await client.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, TestContext.Current.CancellationToken);

                Assert.Equal(text, await factory.Received.Task.WaitAsync(TimeSpan.FromSeconds(10), TestContext.Current.CancellationToken));
                await client.CloseAsync(WebSocketCloseStatus.NormalClosure, "", TestContext.Current.CancellationToken);
            }
            finally
            {
                host.Stop();
            }
        }

        sealed class TextSessionFactory : ObjectFactoryBase
        {
            /// <summary>
            /// RunContinuationsAsynchronously keeps the test's await from resuming inline on the
            /// server thread that calls TrySetResult.
            /// </summary>
            public readonly TaskCompletionSource<string> Received = new(TaskCreationOptions.RunContinuationsAsynchronously);

            protected override WebSocketSession CreateConnection() => new TextSession { Factory = this };

            sealed class TextSession : WebSocketSession
            {
                public TextSessionFactory Factory;

                protected override Task OnTextReceivedAsync(string a)
                {
                    // Only the first message is kept; later ones are ignored.
                    Factory.Received.TrySetResult(a);
                    return Task.CompletedTask;
                }
            }
        }

        static HttpHost StartHost(MenuContainer menu, out int port)
        {
            // Binding port 0 lets the system pick a free port. The probe is stopped so the host
            // can bind that port itself.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var host = new HttpHost($"http://127.0.0.1:{port}/") { Handler = menu.ExecuteAsync };
            var context = SynchronizationContext.Current;
            // Start runs with a plain SynchronizationContext in place, so it captures nothing from
            // the test runner's context. The caller's context is restored afterwards.
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            host.Start();
            SynchronizationContext.SetSynchronizationContext(context);
            return host;
        }

        [Fact]
        public async Task AFolderAskedWithoutItsSlashIsRedirectedWithItsQuery()
        {
            var folder = Path.Combine(Path.GetTempPath(), "web-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(folder, "docs"));
            var menu = new MenuContainer();
            menu.Add(new StaticFileHandler(folder));
            var host = StartHost(menu, out int port);
            try
            {
                // With auto-redirect off, the test sees the 301 itself rather than the page it
                // points to.
                using var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(10) };
                var response = await client.GetAsync($"http://127.0.0.1:{port}/docs?page=2", TestContext.Current.CancellationToken);

                Assert.Equal(HttpStatusCode.MovedPermanently, response.StatusCode);
                // The slash is added before the query, and the query is kept.
                Assert.Equal("/docs/?page=2", response.Headers.Location.OriginalString);
            }
            finally
            {
                host.Stop();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void ARouteWithAnUnderscoreMatchesItsPath()
        {
            // The template's underscore is matched literally: "/set_list" is the matched part and
            // "/3" is what is left.
            var match = RouteTemplate.MatchRoute("/set_list", "/set_list/3");

            Assert.Equal("/set_list", match.Source);
            Assert.Equal("/3", match.Destination);
        }

        [Fact]
        public void AFileUnderTheSharedPrefixIsServedFromASearchFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "web-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "notes.txt"), "la la");
            // The logger discards every message.
            AppLogger.SetDefault(new AppLogger { Writer = (logger, level, message) => { } });
            var app = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            // The current host is process-wide, which is why this class is in the "AppHost"
            // collection: xUnit does not run tests of one collection in parallel. It is cleared in
            // finally.
            AppHost.SetCurrent(app);
            var menu = new MenuContainer();
            menu.Add(new PdfInfoHandler(new[] { folder }));
            menu.Add(MenuContainer.NotFound);
            menu.Add((Action<HttpExchange, Exception>)MenuContainer.HandleError);
            var host = StartHost(menu, out int port);
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                // Waited for on this thread: the host made above is this thread's current host until disposed.
                var response = client.GetAsync($"http://127.0.0.1:{port}/:/notes.txt", TestContext.Current.CancellationToken).GetAwaiter().GetResult();

                // "/:/" is the shared prefix, so notes.txt is found in the folder given to
                // PdfInfoHandler.
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("la la", response.Content.ReadAsStringAsync(TestContext.Current.CancellationToken).GetAwaiter().GetResult());
            }
            finally
            {
                host.Stop();
                // The app is disposed and cleared before its folder is deleted, so no later test
                // sees it as current.
                app.Dispose();
                AppHost.SetCurrent(null);
                Directory.Delete(folder, true);
            }
        }
    }
}
