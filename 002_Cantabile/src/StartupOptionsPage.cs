/*
 * Options page that copies startup and shutdown settings between MainWindow2.Instance and its
 * controls. OnDidLoad fills the controls from the stored settings, and ApplyChanges writes the
 * control values back.
 */
using Topten.GuiKit;

sealed partial class StartupOptionsPage : OptionsPage
{
    public StartupOptionsPage() : base(Localizer.Translate("+Options/Hosted/DefaultActions.caml", null))
    {
    }

    RadioButton StartupSong;
    TextField StartupSongFilePath;
    CheckBox PromptBeforeExit;
    CheckBox ReloadSetListOnEmpty;
    CheckBox PromptReloadSetList;

    public override void OnDidLoad()
    {
        var opts = MainWindow2.Instance;
        StartupSongFilePath.Text = opts.GetStartupSongFile();
        // The selected radio index is cast directly to and from StartupSongKind, so the order of
        // the radio buttons in the layout must match the order of that enum's values. The reload
        // checkbox shows the inverse of DontReloadSetList.
        StartupSong.SelectedIndex = (int)opts.StartupSong;
        ReloadSetListOnEmpty.Checked = !opts.DontReloadSetList;
        PromptReloadSetList.Checked = opts.PromptReloadSetList;
        PromptBeforeExit.Checked = opts.PromptBeforeExit;
    }

    public override void ApplyChanges()
    {
        var opts = MainWindow2.Instance;
        opts.StartupSong = (MainWindow2.StartupSongKind)StartupSong.SelectedIndex;
        opts.SetStartupSongFile(StartupSongFilePath.Text);
        opts.DontReloadSetList = !ReloadSetListOnEmpty.Checked;
        opts.PromptReloadSetList = PromptReloadSetList.Checked;
        opts.PromptBeforeExit = PromptBeforeExit.Checked;
    }
}
