/*
 * Shows a cancellable progress overlay as a modal session while a long operation reports frames
 * through this interface. AddItem stamps the start time. Each ContainsItem poll opens the overlay
 * once plugins are reported and more than a second has passed, then returns false after the user
 * cancels. RemoveItem tears the overlay and its session down and clears the active window.
 */
using System;
using Topten.GuiKit;

public sealed class ModalDialogController : IItemCollection
{
    public ModalDialogController(AppHost host)
    {
        this.host = host;
    }

    readonly AppHost host;
    ProgressDialog2 missionKeysOverlay;
    DateTime TimeLastTouched;
    ModalSession misssionKeysModalSession;

    public void AddItem(FrameArgs args)
    {
        TimeLastTouched = DateTime.UtcNow;
    }

    public void RemoveItem(FrameArgs args)
    {
        if (missionKeysOverlay != null)
        {
            missionKeysOverlay.Reset();
            misssionKeysModalSession.Dispose();
            misssionKeysModalSession = null;
            missionKeysOverlay.Dispose();
            missionKeysOverlay = null;
            MainWindow2.SetActiveWindow(null);
        }
    }

    public bool ContainsItem(FrameArgs args)
    {
        // Example: after AddItem at 0 s, a poll at 0.5 s shows nothing and returns true; a poll at
        // 1.2 s that reports plugins opens the overlay.
        if (missionKeysOverlay == null && args.GetPluginCount() > 0)
        {
            if (DateTime.UtcNow.Subtract(TimeLastTouched) > TimeSpan.FromSeconds(1))
            {
                missionKeysOverlay = new ProgressDialog2();
                misssionKeysModalSession = new ModalSession(missionKeysOverlay);
                MainWindow2.SetActiveWindow(missionKeysOverlay);
            }
        }

        if (missionKeysOverlay != null)
        {
            missionKeysOverlay.ShowProgress(args);
            return !misssionKeysModalSession.IsCancelled;
        }

        return true;
    }
}
