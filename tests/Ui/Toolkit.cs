using System;
using Topten.GuiKit;

namespace Tests.Ui
{
    // Windows are made only once the toolkit's Run has been called, as the program calls it first
    // (once a process). Tests under Wine call EnsureRun before making windows.
    static class Toolkit
    {
        static readonly Lazy<int> s_run = new Lazy<int>(() =>
        {
            Application.Id = AppEnvironment.installFolderName;
            return Application.Run(() => 0);
        });

        public static void EnsureRun() => _ = s_run.Value;
    }
}
