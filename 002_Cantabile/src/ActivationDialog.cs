/*
 * Shows a dialog with a validating message and a Cancel button, then uses a one-shot timer to run
 * the license check asynchronously. The dialog ends with the check's boolean result, or with false
 * after an error is shown.
 */
using System;
using Topten.GuiKit;

sealed class ActivationDialog : Dialog
{
    public ActivationDialog(LicenseInfo activation)
    {
        Title = AppEnvironment.documentsFolderName;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews =
            {
                new TextView(RS.ActivationValidatingLicenseMessage),
                new Button(RS.Cancel)
                {
                    IsCancel=true,GravityOverride=Gravity.Left,
                },
            }
        };

        Timer.OneShot(1, async () =>
        {
            try
            {
                bool ok = await LicenseManager.Instance.IsExpiredAsync(activation, BuildInfo3.Timestamp);
                // The result is applied only if the dialog is still modal when the awaited check
                // completes.
                if (IsModal)
                    EndModal(ok);
            }
            catch (Exception x)
            {
                MessageBox.Error(x);
                EndModal(false);
            }
        });
    }
}
