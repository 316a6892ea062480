using System;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Web
{
    // The web server's route handlers, on a listener of this machine.
    public class RouteHandlerTests
    {
        [Fact]
        public async Task ARouteAnswersOnlyItsMethodAtItsPath()
        {
            var menu = new MenuContainer();
            menu.AddItem("/hello", "GET", exchange => exchange.Write("hi", "text/plain"), false);
            menu.Add(MenuContainer.NotFound);
            menu.Add((Action<HttpExchange, Exception>)MenuContainer.HandleError);

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            var host = new HttpHost($"http://127.0.0.1:{port}/") { Handler = menu.ExecuteAsync };
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new SynchronizationContext());
            host.Start();
            SynchronizationContext.SetSynchronizationContext(context);
            try
            {
                using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
                var get = await client.GetAsync($"http://127.0.0.1:{port}/hello", TestContext.Current.CancellationToken);
                var post = await client.PostAsync($"http://127.0.0.1:{port}/hello", new StringContent(""), TestContext.Current.CancellationToken);
                var other = await client.GetAsync($"http://127.0.0.1:{port}/hello2", TestContext.Current.CancellationToken);

                Assert.Equal(HttpStatusCode.OK, get.StatusCode);
                Assert.Equal("hi", await get.Content.ReadAsStringAsync(TestContext.Current.CancellationToken));
                Assert.Equal(HttpStatusCode.NotFound, post.StatusCode);
                Assert.Equal(HttpStatusCode.NotFound, other.StatusCode);
            }
            finally
            {
                host.Stop();
            }
        }
    }
}
