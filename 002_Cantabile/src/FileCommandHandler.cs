/*
 * Routes the File menu commands for the open song or rack. Each command id has a text method that
 * gives the menu label, or null when the command does not apply. It may also have a state method
 * that enables or disables it, and it has a handler that runs it. Subclasses supply the current
 * document, a way to replace it and the workspace view. Songs are handed to SafeOperations, while
 * racks are saved, re-pointed at a new file or reverted here, with the workspace layout captured
 * before the rack is swapped and restored afterwards.
 */
using System;
using System.Text.RegularExpressions;
using Topten.GuiKit;

// Command dispatcher for the file commands common to songs and racks
abstract partial class FileCommandHandler : CommandDispatcher
{
    protected abstract RackDocument GetDocument();
    protected abstract void SetDocument(RackDocument document);
    protected abstract SplitRackView GetWorkspace();

    public FileCommandHandler(object rootNode)
        : base(rootNode)
    {
        // Registers this object, typed as FileCommandHandler, as a dispatcher target so its
        // attributed command methods can be reached.
        AddTarget(this, typeof(FileCommandHandler));
    }

    /// <summary>
    /// Asks for the file to save a rack to, starting at its current file; null if cancelled.
    /// </summary>
    string PromptForFileName(string fileName)
    {
        var dlg = new FileDialog()
        {
            FileName = fileName,
        };
        // A false result means the user cancelled, and every caller then abandons the save.
        if (!DialogHelpers.PromptForFileWithOption(dlg))
            return null;
        return dlg.FileName;
    }

    // ------- File Menu ------

    [CommandText("file.options")]
    public string GetOptionsText()
    {
        return Localizer.Translate("File Prop&erties...", null);
    }

    [Command("file.options")]
    public void ShowOptions()
    {
        if (GetDocument() == null)
            return;
        var dlg = new ItemPropertiesWindow(GetDocument(), null);
        dlg.DoModal();
    }

    [CommandState("file.save")]
    public CommandState GetSaveState()
    {
        // An owned rack disables Save, while any other document, including none, leaves it
        // enabled.
        var rack = GetDocument() as AudioMidiRack;
        if (rack != null && rack.HasOwner())
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    [CommandState("file.saveAs")]
    public CommandState GetSaveAsState()
    {
        // Save As is disabled only for an AudioMidiRack while the SaveRackAs feature flag is off;
        // songs are unaffected.
        if (!AppEnvironment.IsFormatEnabled(FeatureFlag.SaveRackAs) && GetDocument() is AudioMidiRack)
            return CommandState.Disabled;

        return CommandState.Enabled;
    }

    [CommandText("file.save")]
    public string GetSaveText()
    {
        var rack = GetDocument() as AudioMidiRack;
        // Null gives no label for an owned rack or an empty workspace; the {0} placeholder in the
        // returned text is not filled here.
        if (rack != null && rack.HasOwner())
            return null;

        if (GetDocument() == null)
            return null;

        if (GetDocument().IsRackDocument())
            return Localizer.Translate("S&ave Settings ({0})", null);
        else
            return Localizer.Translate("&Save ({0})", null);
    }

    [CommandText("file.saveAs")]
    public string GetSaveAsText()
    {
        if (GetDocument() != null)
        {
            if (GetDocument().IsRackDocument())
            {
                return Localizer.Translate("Save Settings &As...", null);
            }
            return Localizer.Translate("Save &As...", null);
        }

        return null;
    }

    [CommandText("file.saveCopyAs")]
    public string GetSaveCopyAsText()
    {
        if (GetDocument() != null)
        {
            if (GetDocument().IsRackDocument())
            {
                return Localizer.Translate("Save Co&py of Settings As...", null);
            }
            return Localizer.Translate("Save Co&py As...", null);
        }

        return null;
    }

    [Command("file.save")]
    public void Save()
    {
        var song = GetDocument() as Song;
        if (song != null)
        {
            // Songs go to SafeOperations.TryDetach and return without reaching the rack path
            // below.
            SafeOperations.TryDetach(song, true);
            return;
        }

        try
        {
            (GetDocument() as AudioMidiRack)?.SaveIfUnparented();
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409941179), null), GetDocument().GetFilePath()), x);
        }
    }

    [Command("file.saveAs")]
    public void SaveAs()
    {
        var song = GetDocument() as Song;
        if (song != null)
        {
            // Passing false here and true in SaveCopyAs is the only difference between the two
            // song paths.
            SafeOperations.ExportAs(song, false, true);
            return;
        }

        var rack = GetDocument() as AudioMidiRack;
        if (rack == null)
            return;

        // A rack that is also a NodeBase only gets an information message and is not saved.
        if (rack is NodeBase)
        {
            MessageBox.Information(StringDecoder.GetString(1409937747));
            return;
        }

        // Only a rack loaded into a parent host can be re-pointed at a new file, so a rack without
        // one stops before any prompt.
        if (rack.GetParentRack() == null)
            return;

        var host = rack.GetParentRack();
        string newFileName = PromptForFileName(rack.GetFilePath());
        if (newFileName == null)
            return;

        // Remember the workspace layout
        var workspace = GetWorkspace();
        var layout = workspace.SaveState(string.Empty, false);
        string oldTabKey = host.GetId();

        try
        {
            // Choosing the same file saves in place, and the return skips the tab rewrite and
            // layout restore below.
            if (rack.GetFilePath() == newFileName)
            {
                rack.SaveFile(rack.GetFilePath(), true);
                return;
            }

            rack.SaveFile(newFileName, true);
            // After the new file is written, the host swaps its rack by clearing the embedded rack
            // and loading from the new path, and the document becomes whatever the host now holds.
            host.ReplaceRack(false, () =>
            {
                host.EmbeddedRack = null;
                host.LoadRack(newFileName);
            });
            SetDocument(host.GetDocument());
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409941179), null), newFileName), x);
        }

        // Update tabs that referred to the old rack
        var tabPattern = new Regex(StringDecoder.GetString(1409976008), RegexOptions.Singleline);
        var prefixPattern = new Regex(StringDecoder.GetString(1409937815), RegexOptions.Singleline);
        string newTabKey = host.GetId();
        // Saved tab keys are rewritten only when reloading gave the host a different id; otherwise
        // they still match.
        if (newTabKey != oldTabKey)
        {
            foreach (RackTabsPanel.SavedTabLayout panel in layout.Panels)
            {
                for (int i = 0; i < panel.Tabs.Count; i++)
                {
                    var match = tabPattern.Match(panel.Tabs[i]);
                    // A tab whose group 2 equals the old key belongs to this rack, and it is
                    // rebuilt from a fixed part, group 1, another fixed part and the new key.
                    if (match.Success && match.Groups[2].Value == oldTabKey)
                    {
                        panel.Tabs[i] = StringDecoder.GetString(1410072448) + match.Groups[1].Value + StringDecoder.GetString(1410061836) + newTabKey;
                    }

                    match = prefixPattern.Match(panel.Tabs[i]);
                    // This second check runs on the tab text the first check may already have
                    // changed; it compares group 1 with the old key and rebuilds the tab as a
                    // fixed prefix, the new key, then group 2.
                    if (match.Success && match.Groups[1].Value == oldTabKey)
                    {
                        panel.Tabs[i] = StringDecoder.GetString(1410072438) + newTabKey + match.Groups[2].Value;
                    }
                }
            }
        }

        // The layout is restored even after a failed save, and the browser's pending panel then
        // shows the host's current document.
        workspace.RestoreState(layout);
        workspace.GetBrowserView().GetPendingPanel().ShowRack(host.GetDocument());
    }

    [Command("file.saveCopyAs")]
    public void SaveCopyAs()
    {
        var song = GetDocument() as Song;
        if (song != null)
        {
            SafeOperations.ExportAs(song, true, true);
            return;
        }

        var rack = GetDocument() as AudioMidiRack;
        if (rack == null)
            return;

        string newFileName = PromptForFileName(rack.GetFilePath());
        if (newFileName == null)
            return;

        try
        {
            // Unlike SaveAs, the document is not replaced, so the open rack keeps its current
            // file.
            rack.SaveFile(newFileName, false);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate(StringDecoder.GetString(1409941179), null), newFileName), x);
        }
    }

    [CommandText("file.saveAsTemplate")]
    public string GetSaveAsTemplateText()
    {
        if (GetDocument() != null)
        {
            if (GetDocument().IsRackDocument())
            {
                return Localizer.Translate("Save Settings As Te&mplate...", null);
            }
            return Localizer.Translate("Save As Te&mplate...", null);
        }

        return null;
    }

    [Command("file.saveAsTemplate")]
    public void SaveAsTemplate()
    {
        // Get new filename
        var dlg = new SaveTemplateWindow(GetDocument().IsRackDocument() ? StringDecoder.GetString(1409970168) : StringDecoder.GetString(1410061836) + AppEnvironment.GetDefaultExtension());
        dlg.Title = GetDocument().IsRackDocument() ? Localizer.Translate("Save Settings As Template", null) : Localizer.Translate("Save As Template", null);
        if (!dlg.DoModal())
            return;

        // Save as template
        try
        {
            // A target path the running session already holds is refused before anything is
            // written.
            if (AppHost.GetInstance().GetSession().Contains(dlg.BuildTargetPath()))
            {
                MessageBox.Error(string.Format(Localizer.Translate("You can't overwrite '{0}' because the template is in use.", null), dlg.BuildTargetPath()));
                return;
            }

            GetDocument().SaveFile(dlg.BuildTargetPath(), false);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate("Failed to save '{0}'", null), dlg.BuildTargetPath()), x);
        }
    }

    // Revert
    [CommandState("file.revert")]
    public CommandState GetRevertState()
    {
        // Revert needs a saved file to return to, so a missing document or an empty path keeps it
        // disabled.
        if (GetDocument() != null && !string.IsNullOrEmpty(GetDocument().GetFilePath()))
        {
            return CommandState.Enabled;
        }
        return CommandState.Disabled;
    }

    [CommandText("file.revert")]
    public string GetRevertText()
    {
        if (string.IsNullOrEmpty(GetDocument()?.GetFilePath()))
        {
            return null;
        }

        if (GetDocument() != null && GetDocument().IsRackDocument())
        {
            return Localizer.Translate("&Revert Settings", null);
        }
        return Localizer.Translate("&Revert Project", null);
    }

    [Command("file.revert")]
    public void Revert()
    {
        if (string.IsNullOrEmpty(GetDocument()?.GetFilePath()))
            return;

        // Confirm
        if (GetDocument().IsModified() && !MessageBox.PromptYesNo(string.Format(Localizer.Translate("Are you sure you want to revert '{0}' to the last saved version?", null), GetDocument().GetFilePath())))
            return;

        // Revert
        try
        {
            // Songs revert through the app host, and racks go through RevertRack with the layout
            // saved and restored around the call.
            if (GetDocument().IsSong())
            {
                AppHost.GetInstance().RevertSong();
            }
            else
            {
                var workspace = GetWorkspace();
                var layout = workspace.SaveState(string.Empty, false);
                RevertRack(GetDocument() as AudioMidiRack);
                workspace.RestoreState(layout);
            }
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate("Failed to revert project '{0}'.", null), GetDocument().GetFilePath()), x);
        }
    }

    /// <summary>
    /// Reloads a rack from disk by having its parent host replace it; a rack without a parent is
    /// left as it is. Like SaveAs, it refreshes the layout and the browser panel afterwards.
    /// </summary>
    void RevertRack(AudioMidiRack rack)
    {
        var host = rack.GetParentRack();
        if (host == null)
            return;

        var workspace = GetWorkspace();
        var layout = workspace.SaveState(string.Empty, false);
        try
        {
            // The scope holds the session's racks, so the rack file is not unloaded between the
            // release and the reload.
            using (AppHost.GetInstance().GetSession().BeginScope())
            {
                host.ReplaceRack(true, () => AppHost.GetInstance().GetSession().ReleaseItem(rack, null));
            }
            SetDocument(rack);
        }
        catch (Exception x)
        {
            MessageBox.Error(string.Format(Localizer.Translate("Failed to revert project '{0}'.", null), rack.GetFilePath()), x);
        }

        // The layout is restored and the browser shows the rack even when the revert threw.
        workspace.RestoreState(layout);
        workspace.GetBrowserView().GetPendingPanel().ShowRack(rack);
    }
}
