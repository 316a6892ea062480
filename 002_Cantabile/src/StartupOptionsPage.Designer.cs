using System.Collections.Generic;
using Topten.GuiKit;

partial class StartupOptionsPage
{
    public override View CreateLayout()
    {
        return new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(20, -5, 10, 10),
            InitSubViews = new View[] {
                new OffsetLabel(Localizer.Translate("Startup", null)),
                new Label(Localizer.Translate("At Startup:", null)) { MarginBottom = 10 },
                new LinearLayout(Orientation.Horizontal)
                {
                    Height = AutoSize.WrapContent,
                    MarginBottom = 15,
                    InitSubViews = new View[] {
                        new LinearLayout(Orientation.Vertical) { Width = AutoSize.WrapContent, Height = AutoSize.WrapContent , IsRadioGroup = true, InitSubViews = new View[] {
                            StartupSong = new RadioButton(Localizer.Translate("_Do Nothing", null)) { Click = () => { PromptReloadSetList.Enabled = ReloadSetListOnEmpty.Enabled = StartupSong.SelectedIndex<4; if (ReloadSetListOnEmpty.Enabled) ReloadSetListOnEmpty.Checked=true;  } },
                            new RadioButton(Localizer.Translate("_Reload Set List", null)) { Click = () => { PromptReloadSetList.Enabled = ReloadSetListOnEmpty.Enabled = StartupSong.SelectedIndex<4; if (ReloadSetListOnEmpty.Enabled) ReloadSetListOnEmpty.Checked = true; } },
                            new RadioButton(Localizer.Translate("Play First _Song in Set List", null)) { Click = () => { PromptReloadSetList.Enabled = ReloadSetListOnEmpty.Enabled = StartupSong.SelectedIndex<4; if (ReloadSetListOnEmpty.Enabled) ReloadSetListOnEmpty.Checked = true; } },
                            new RadioButton(Localizer.Translate("Play _Last Played Song", null)) { Click = () => { PromptReloadSetList.Enabled = ReloadSetListOnEmpty.Enabled = StartupSong.SelectedIndex<4; if (ReloadSetListOnEmpty.Enabled) ReloadSetListOnEmpty.Checked = true; } },
                            new RadioButton(Localizer.Translate("Play _This File:", null)) { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists), Click = () => { PromptReloadSetList.Enabled = ReloadSetListOnEmpty.Enabled = StartupSong.SelectedIndex<4; if (ReloadSetListOnEmpty.Enabled) ReloadSetListOnEmpty.Checked = true; } },
                            new RadioButton(Localizer.Translate("Continue Playing _Without Stopping", null)) { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists), Click = () => { PromptReloadSetList.Enabled = ReloadSetListOnEmpty.Enabled = StartupSong.SelectedIndex<4; if (ReloadSetListOnEmpty.Enabled) ReloadSetListOnEmpty.Checked = true; } },
                            ReloadSetListOnEmpty = new CheckBox(Localizer.Translate("Load Set List, do not start playback", null)) { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists) },
                            PromptReloadSetList = new CheckBox(Localizer.Translate("Prompt if Set List contains unsaved modifications", null)) { Gone = !AppEnvironment.IsFormatEnabled(FeatureFlag.SetLists), MarginLeft=20 }
                            } },
                        new LinearLayout(Orientation.Vertical) { Width = AutoSize.FillParent, Spacing = 5, InitSubViews = new View[] {
                            StartupSongFilePath = new TextField { Width = AutoSize.FillParent, MarginLeft=-50, TextChanged = () => { StartupSong.SelectedIndex = 0; } },
                            new LinearLayout(Orientation.Horizontal) { Width = AutoSize.WrapContent, Height = AutoSize.WrapContent, Spacing = 5, GravityOverride = Gravity.Right, InitSubViews = new View[] {
                                new Button(Localizer.Translate("Set to _Current Song", null)) { Click = () => { StartupSongFilePath.Text = AppHost.GetInstance().GetCurrentSong().GetFilePath(); StartupSong.SelectedIndex = 0; }, Enabled = AppHost.GetInstance().GetCurrentSong() != null && !string.IsNullOrEmpty(AppHost.GetInstance().GetCurrentSong().GetFilePath()) },
                                new Button(Localizer.Translate("_Browse", null)) { 
                                    Click = () => {
                                        var dlg = new FileDialog() { 
                                            Directory = AppHost.GetInstance().GetSongsFolder(), 
                                            LoadFileTypes = new[] { Localizer.Translate("Song Files", null), "*" + AppEnvironment.GetDefaultExtension() }
                                        };
                                        if (!DialogHelpers.PromptForFile(dlg))
                                            return;
                                        StartupSongFilePath.Text = dlg.FileName;
                                        StartupSong.SelectedIndex = 0;
                                    }
                                }
                                } }
                            } }
                        }
                },
                new OffsetLabel(Localizer.Translate("Shutdown", null)),
                PromptBeforeExit = new CheckBox(Localizer.Translate("Prompt before shutting down", null))
                }
        };
    }
}
