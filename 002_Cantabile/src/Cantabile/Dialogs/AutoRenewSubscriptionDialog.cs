/*
 * Shows a small wait dialog, with a Cancel button, while a subscription auto-activation runs. The
 * request starts from a one-shot timer after the dialog is created. It passes the given activation
 * and the build date. When the callback reports, the dialog closes with the success flag as its
 * modal result.
 */
using Topten.GuiKit;
using Cantabile.Licensing;

namespace Cantabile.Dialogs
{
    class AutoRenewSubscriptionDialog : Dialog
    {
        public AutoRenewSubscriptionDialog(LicenseActivation fromActivation)
        {
            Title = Edition.ApplicationName;

            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 8,
                InitSubViews = new View[]
                {
                    new TextView(T("Checking for updated subscription...")),
                    new Button(T("Cancel")) { IsCancel = true, GravityOverride = Gravity.Center },
                }
            };
            Timer.OneShot(1, () =>
            {
                LicenseManager.Instance.AutoActivateSubscription(fromActivation, BuildInfo.Date, 
                    (success) =>
                    {
                        // The callback can arrive after Cancel has already closed the dialog, so
                        // EndModal is only called while the dialog is still modal.
                        if (IsModal)
                        {
                            EndModal(success);
                        }
                    });
            });
        }
    }

}
