using System;
using System.Threading.Tasks;
using Xunit;

namespace Tests.Ui
{
    [Collection("CommandAuth")]
    public class LicensingTests
    {
        // The licence server stand-in refuses: activating a licence fails with the server's status,
        // and no licence becomes current, so the edition's features stay off.
        [Fact]
        public async Task RefusedActivationLeavesNoLicence()
        {
            using (new LicenseServer.RefusingServer("http://127.0.0.1:47111/"))
            {
                LicenseManager.Instance.ServerUrl = "http://127.0.0.1:47111/";
                var record = new LicenseRecord { Id = 7, Name = "Band" };

                var x = await Assert.ThrowsAsync<InvalidOperationException>(() => LicenseManager.Instance.NotifyLicenseAsync(record));

                Assert.Contains("403", x.Message);
                Assert.Null(record.Activation);
                Assert.Null(AppEnvironment.GetCurrentDocument());
                Assert.False(AppEnvironment.IsFormatEnabled(FeatureFlag.Basic));
            }
        }

        // Without a licence the commands of the features the edition lacks are off from the start.
        [Fact]
        public void WithoutALicenceTheRackCommandsAreTurnedOff()
        {
            Cantabile.CantabileCommandAuth.Init();

            Assert.False(Topten.GuiKit.CommandAuth.IsCommandAuthorized("insert.newRack"));
            Assert.True(Topten.GuiKit.CommandAuth.IsCommandAuthorized("file.newSong"));
        }
    }
}
