using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Xunit;

namespace Tests.Start
{
    // The start's command line values that set parts going (Program.SetDataRoot,
    // LoadControlServer). The switch names are hidden strings, so the values are set as the
    // parser sets them, through the options' own setters.
    [Collection("AppHost")]
    public class CommandLineStartTests
    {
        static CommandLineOptions Options(string setter, object value)
        {
            var options = new CommandLineOptions();
            typeof(CommandLineOptions).GetMethod(setter, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(options, new[] { value });
            return options;
        }

        [Fact]
        public void TheRootFolderOnTheCommandLineHoldsTheSettings()
        {
            var folder = Path.Combine(Path.GetTempPath(), "root-tests-" + Guid.NewGuid().ToString("N"));
            Cantabile.Program.SetDataRoot(Options("SetRootDirectory", folder));
            try
            {
                using var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
                Assert.Equal(folder, host.GetAppDataFolder());
                Assert.StartsWith(folder, host.GetSettingsPath());
            }
            finally
            {
                DataDirectory.ResetDataRoot();
                Directory.Delete(folder, true);
            }
        }

        // The control server on the port's page becomes the current one, the one the main window's
        // start marks started. Under the string stand-in its mount path is no path (nor its page
        // name an address), so its loading fails: the start ends with that fault.
        [Fact]
        public void AListenPortMakesTheControlServerOnItsPageTheCurrentOne()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var host = new AppHost(new SessionOptions { DeviceHandle = new Documents.SongFileTests.DeviceHandle() });
            try
            {
                Assert.Throws<ArgumentException>(() => Cantabile.Program.LoadControlServer(host, Options("SetListenPort", (int?)port)));
                Assert.Equal(port, DocumentController.GetCurrent().GetPageNumber());
                Assert.False(DocumentController.GetCurrent().BuildStatus().IsReady);
            }
            finally
            {
                DocumentController.SetCurrent(null);
            }
        }
    }
}
