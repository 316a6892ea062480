/*
 * Builds a dialog that renders the current song's audio output to a file offline, then puts the
 * host back the way it was. The constructor lays out the fields and restores the last saved
 * settings. OnOK validates the input, saves the settings and calls StartRender. StartRender
 * switches the host to an offline-render driver and pushes an undo action onto cleanupActions for
 * each change it makes. OnDeviceCreated configures the renderer once the host raises
 * AudioDeviceCreated. Cleanup pops and runs those undo actions, whether the render finishes, is
 * cancelled or fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Topten.JsonKit;
using Cantabile.Core;
using Topten.GuiKit;

public sealed partial class OfflineRenderDialog : Dialog
{
    public OfflineRenderDialog()
    {
        Title = Localizer.Translate(StringDecoder.GetString(1410029671), null);

        // Defaults to the output ports that are enabled now; LoadSettings replaces this set when
        // saved settings exist.
        selectedPorts = new HashSet<AudioOutputPort>(AppHost.GetInstance().GetAudioOutputPorts().Where(a => a.Enabled));

        durationField = new NumericTextField();
        durationField.WriteValue(0);
        // A fixed duration applies only when the active router item is not a MediaPlayerRack;
        // otherwise the length comes from the transport clip in StartRender.
        durationField.Enabled = !(AppHost.GetInstance().GetCurrentSong().GetRouter().GetActiveItem() is MediaPlayerRack);

        // The level control runs from 0 to 1, starts at 1, and stays disabled until the normalize
        // checkbox is ticked (see OnNormalizeClicked).
        normalizeLevel = new ChannelSelector();
        normalizeLevel.SetMaximum(1);
        normalizeLevel.WriteValue(1);
        normalizeLevel.Enabled = false;

        Content = new LinearLayout(Orientation.Vertical)
        {
            Padding = new EdgeInsets(10),
            Spacing = 8,
            InitSubViews = new View[]
            {
                new GridLayout()
                {
                    Columns = GridMetrics.Repeat(2,AutoSize.WrapContent),
                    ColumnSpacing = 5,
                    RowSpacing=5,
                    InitSubViews = new View[] {
                        new Label(Localizer.Translate(StringDecoder.GetString(1410017232), null)),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Spacing = 5,
                            InitSubViews = new View[]
                            {
                                fileNameField=new TextField() { Width=460, Text = StringDecoder.GetString(1410017252), TextChanged = OnPathChanged, },
                                new Button(StringDecoder.GetString(1410011404)) { MinHeight = 22, Height = AutoSize.FillParent, PopupMenu = EditorMenu2.CreateActionMenu(Localizer.Translate(StringDecoder.GetString(1410052484), null),BrowseForFile,GetFileNameEditor), PopupMenuAlignment = Gravity.Right }
                            }
                        },

                        new Label(Localizer.Translate(StringDecoder.GetString(1410016774), null)),
                        new LinearLayout(Orientation.Horizontal)
                        {
                            Spacing = 5,
                            InitSubViews = new View[]
                            {
                                folderField=new TextField() { Width=460, Text = StringDecoder.GetString(1410016792), TextChanged = OnPathChanged, },
                                new Button(StringDecoder.GetString(1410011404)) { MinHeight = 22,Height = AutoSize.FillParent, PopupMenu = EditorMenu2.CreateInsertFolderMenu(GetFolderEditor), PopupMenuAlignment =Gravity.Right }
                            }
                        },

                        new View(),
                        outputPathView=new TextView() { Text = string.Empty, Width=460, MaxLines = 1, },
                    }
                },

                new LinearLayout(Orientation.Horizontal)
                {
                    MarginTop = 10,
                    Spacing = 10,
                    InitSubViews = new View[]
                    {
                        new GridLayout()
                        {
                            Width=AutoSize.WrapContent,
                            Columns = GridMetrics.Repeat(2, AutoSize.WrapContent),
                            ColumnSpacing = 5,
                            RowSpacing=5,
                            InitSubViews = new View[] {
                                new Label(Localizer.Translate(StringDecoder.GetString(1410016812), null)),
                                durationField,

                                new Label(Localizer.Translate(StringDecoder.GetString(1410016835), null)),
                                sampleRateCombo = new ComboBox<int>() {LoadItems = new int[] { 22050, 24000, 32000, 44056, 44100, 48000, 88200, 96000, 176400, 192000, 192400 },  FormatItem = a => string.Format(Localizer.Translate(StringDecoder.GetString(1410017055), null), a), SelectedItem = 44100 },

                                new Label(Localizer.Translate(StringDecoder.GetString(1410016855), null)),
                                sampleFormatCombo = new ComboBox<SampleType>() { FormatItem = a=>GetSampleTypeLabel(a), LoadItems = new SampleType[] { SampleType.Int16LSB,SampleType.Int24LSB,SampleType.Int32LSB,SampleType.Float32LSB,SampleType.Float64LSB }, SelectedItem = SampleType.Int16LSB, },

                                new Label(Localizer.Translate(StringDecoder.GetString(1410016873), null)),
                                leadInField = new DoubleField() { Value = 0.1, MinValue = 0.0, Step = 0.1 },

                                new Label(Localizer.Translate(StringDecoder.GetString(1410016889), null)),
                                leadOutField = new DoubleField() { Value = 0.3, MinValue = 0.0, Step = 0.1 },

                                normalizeCheckBox = new CheckBox(Localizer.Translate(StringDecoder.GetString(1410016904), null)) { Click = OnNormalizeClicked,},
                                normalizeLevel,

                                disableLoopRangesCheckBox= new CheckBox(Localizer.Translate(StringDecoder.GetString(1410016937), null)) {  },
                            }
                        },
                        new LinearLayout(Orientation.Vertical)
                        {
                            Width=AutoSize.FillParent,
                            Spacing = 5,
                            InitSubViews = new View[]
                            {
                                new Label(Localizer.Translate(StringDecoder.GetString(1410016966), null)),
                                portList=new ListBox<AudioOutputPort>() {Width=AutoSize.FillParent,Height=AutoSize.FillParent, GetItemCheck = IsPortChecked, SetItemCheck=SetPortChecked, FormatItem = a => a.GetName(), LoadItems = AppHost.GetInstance().GetAudioOutputPorts(), },
                                channelCountView = new TextView(StringDecoder.GetString(1410016985))
                            }
                        },


                    }
                },

                // Buttons
                new OKCancelButtons(Orientation.Horizontal)
            }
        };

        // Runs after the layout is built, because it writes into the fields and calls
        // portList.UpdateAllItems.
        LoadSettings(MainWindow2.Instance.OfflineRenderSettings);


        // Prepare
        OnPathChanged();
        // Fills the channel-count label for the initial port selection, since SetPortChecked only
        // refreshes it on later clicks.
        UpdateChannelCount();
    }

    // Shows the file the render writes (what OnOK takes): the file name in the folder
    void OnPathChanged()
    {
        outputPathView.Text = Path.Combine(folderField.Text, fileNameField.Text);
    }

    /// <summary>
    /// Counts the channels of every selected port, not the ports themselves. Two stereo ports give
    /// 4. A total of exactly 1 uses the singular format string, and any other total, including 0,
    /// uses the plural one.
    /// </summary>
    void UpdateChannelCount()
    {
        int channelCount = selectedPorts.Sum(a => a.GetChannels().Count);
        if (channelCount == 1)
            channelCountView.Text = string.Format(Localizer.Translate(StringDecoder.GetString(1409997056), null), channelCount);
        else
            channelCountView.Text = string.Format(Localizer.Translate(StringDecoder.GetString(1409997078), null), channelCount);
    }

    private void BrowseForFile()
    {
        // Starts from the current file name so the picker opens on it.
        FileDialog fileDialog = new FileDialog()
        {
            LoadFileTypes = new[] { Localizer.Translate(StringDecoder.GetString(1409997099), null), StringDecoder.GetString(1409997114), },
            FileName = fileNameField.Text,
        };

        // Returns without touching the fields if the user dismisses the picker.
        if (!DialogHelpers.PromptForFileWithOption(fileDialog))
            return;

        // Splits the chosen full path back into the separate name and folder fields that
        // OnPathChanged recombines.
        fileNameField.Text = Path.GetFileName(fileDialog.FileName);
        folderField.Text = Path.GetDirectoryName(fileDialog.FileName);
    }

    /// <summary>
    /// Enables each host output port exactly when it is in the given set and disables the rest. The
    /// result is the whole selection, not something added to it.
    /// </summary>
    void SetEnabledPorts(HashSet<AudioOutputPort> channels)
    {
        foreach (var channel in AppHost.GetInstance().GetAudioOutputPorts())
        {
            channel.Enabled = channels.Contains(channel);
        }
    }

    /// <summary>
    /// Every state change here is paired with a push onto cleanupActions. Because the stack is
    /// LIFO, Cleanup undoes the changes in reverse order. If this method throws partway, only the
    /// steps already pushed are undone (OnOK calls Cleanup).
    /// </summary>
    void StartRender()
    {
        {
            var host = AppHost.GetInstance();

            // Hold back callbacks while rendering
            CallbackDeferral.Suspend();
            // Pushed first, so resuming callbacks is the last thing Cleanup does.
            cleanupActions.Push(CallbackDeferral.Resume);

            // Deactivate the engine while switching device
            if (host.IsEngineRunning())
            {
                host.StopEngine();
                // Restarting the engine sits deep in the stack, so it runs only after the original
                // driver, ports and assignments have been restored.
                cleanupActions.Push(host.StartEngine);
            }

            // Store the currently selected device
            var cfg = host.GetAudioDriver();

            // Start offline render cycle
            host.SetAudioDriver(new DeviceInfo(AudioBackendKind.OfflineRender, null, null, null));
            // Captures the driver that was active before the switch so Cleanup can reinstate it.
            cleanupActions.Push(() => host.SetAudioDriver(cfg));

            // Set up channels...
            var enabledPorts = new HashSet<AudioOutputPort>(host.GetAudioOutputPorts().Where(a => a.Enabled));
            // The prior enabled set was snapshotted just above, so the user's selection can be
            // applied now and undone later.
            SetEnabledPorts(selectedPorts);
            cleanupActions.Push(() => SetEnabledPorts(enabledPorts));


            // Prepare for create/rebuild
            string folder = host.GetAudioDriver().Key();
            // Assignments are keyed by the offline driver's Key(). Clearing them first stops stale
            // entries from an earlier render from doubling up.
            ClearAssignments(folder);
            cleanupActions.Push(() => ClearAssignments(folder));

            // Assign output channels
            int channelCount = 0;
            // Numbers the channels consecutively across all enabled ports. For example, port A
            // with 2 channels and port B with 1 gives A 0 and 1 and B 2, so channelCount becomes
            // 3.
            foreach (var channel in host.GetAudioOutputPorts().Where(a => a.Enabled))
            {
                foreach (var port in channel.GetChannels())
                {
                    port.AddAssignment(folder, channelCount++);
                }
            }
            // Stored in a field because OnDeviceCreated needs it later to set the renderer's
            // channel count.
            this.channelCount = channelCount;


            // Create/rebuild
            host.SetAudioDriverSettings(host.GetAudioDriver(), new AudioSettings()
            {
                BufferSize = 256,
                SampleRate = sampleRateCombo.SelectedItem,
                SharedMode = false,
            });


            // Disable everything else that's enabled, re-enabling it afterwards
            var suspendedItems = host.GetAllPorts().Where(a => a.Enabled && !(a is AudioOutputPort)).ToList();
            // Every enabled port that is not an audio output is switched off during the render;
            // the same list object is re-enabled in Cleanup.
            suspendedItems.ForEach(a => a.Enabled = false);
            cleanupActions.Push(() => suspendedItems.ForEach(a => a.Enabled = true));
            

            // Copies the current list returned by the getter, empties that list, and queues a call
            // that hands the copy back through the matching setter. The getter is called twice:
            // once to copy and once to clear.
            void capture(Func<List<string>> a, Action<List<string>> b)
            {
                var actionToInvoke = b;
                var valueToPass = a().ToList();
                a().Clear();
                cleanupActions.Push(() => actionToInvoke(valueToPass));
            }

            capture(() => host.GetMidiInputClockDevices(), a => host.SetMidiInputClockDevices(a));
            capture(() => host.GetMidiOutputClockDevices(), a => host.SetMidiOutputClockDevices(a));
            capture(() => host.GetMidiOutputMtcDevices(), a => host.SetMidiOutputMtcDevices(a));

            // Listen for the offline render device
            if (deviceCreatedHandler == null)
            {
                // The delegate is created once and kept, so RemoveHandler gets the same instance
                // that AddHandler registered.
                deviceCreatedHandler = OnDeviceCreated;
            }
            // Registered before the engine starts so the offline device can be configured as soon
            // as the host creates it.
            host.AudioDeviceCreated.AddHandler(deviceCreatedHandler, 0);
            cleanupActions.Push(() => host.AudioDeviceCreated.RemoveHandler(deviceCreatedHandler));



            // Turn off the scripting console
            bool showScriptConsole = host.GetScriptConsole().Enabled;
            // The console's prior Enabled state is saved above; Cleanup restores it and shows the
            // console again only if it was enabled.
            host.GetScriptConsole().Hide();
            host.GetScriptConsole().Enabled = false;
            cleanupActions.Push(() =>
            {
                host.GetScriptConsole().Enabled = showScriptConsole;
                if (showScriptConsole)
                    host.GetScriptConsole().Show();
            });


            // Deactivate again when done
            cleanupActions.Push(host.StopEngine);

            // Switch to offline render
            host.StartEngine();

            // Activate
            if (!host.IsEngineRunning() || host.GetEngineStartupException()?.Message != null)
                throw new InvalidOperationException(host.GetEngineStartupException()?.Message ?? Localizer.Translate(StringDecoder.GetString(1409997126), null));

            // Get the engine length
            var rf = host.GetTransport().GetCurrentItem() as TransportClip;
            // With a transport clip, the render length is the clip's duration; without one, it is
            // the value typed into the duration field.
            if (rf != null)
            {
                // Setup the engines' offline mode processing
                if (disableLoopRangesCheckBox.Checked)
                {
                    // Clearing and then committing the segments makes the clip play straight
                    // through instead of following its loop ranges.
                    rf.ClearSegments();
                    rf.CommitSegments();
                }

                renderLength = rf.GetDurationSeconds();

                // An infinite duration cannot be rendered to a file, so the render stops here.
                if (double.IsInfinity(renderLength))
                    throw new InvalidOperationException(Localizer.Translate(StringDecoder.GetString(1409997163), null));

            }
            else
            {
                renderLength = durationField.ReadValue();
            }

            // A zero length is rejected for both sources. This also means ProgressDialog never
            // divides by a zero length.
            if (renderLength == 0)
                throw new InvalidOperationException(StringDecoder.GetString(1409997231));


            // Reset for playback
            var job = renderer;
            // job is the renderer stored by OnDeviceCreated, so it must have been created by this
            // point.
            job.Execute(host.GetTransport().Reset);
            cleanupActions.Push(() =>
            {
                // Runs before the StopEngine push below it, and cancels the job only while the
                // engine is still up.
                if (host.IsEngineRunning())
                    job.Cancel();
            });

            // Polls about 30 times a second. The value passed on is the rendered count divided by
            // the sample rate, and ProgressDialog compares it with renderLength in seconds.
            progressTimer = new Timer(
                1.0 / 30,
                () =>
                {
                    // Converts rendered samples to seconds. For example, 441000 samples at 44100
                    // Hz gives 10.0, which is then compared with renderLength.
                    double pos = (double)renderer.GetRenderedSamples() / sampleRateCombo.SelectedItem;
                    progressDialog.UpdateProgress(pos);                        
                },
                true);


            // Open the progress dialog
            progressDialog = new ProgressDialog(this, renderLength);
            // Stays open until Cleanup ends it, either from the render callback or from cancel.
            progressDialog.DoModal();
        }
    }

    /// <summary>
    /// Handles AudioDeviceCreated by keeping the new device as the offline renderer and applying
    /// this dialog's options to it.
    /// </summary>
    void OnDeviceCreated(AudioDevice message)
    {
        renderer = message as OfflineRenderer;

        // Setup the offline render parameters
        renderer.SetChannelCount(channelCount);
        // outputFile was set by OnOK from the combined folder and file name.
        renderer.SetFileName(outputFile);
        renderer.SetSampleType(sampleFormatCombo.SelectedItem);
        // Seconds become whole milliseconds, truncated by the int cast. The default lead-in of 0.1
        // gives 100 and the lead-out of 0.3 gives 300.
        renderer.SetMinChunkMs((int)(leadInField.Value * 1000));
        renderer.SetMaxChunkMs((int)(leadOutField.Value * 1000));
        // When the render completes, this undoes every host change and then closes this dialog
        // with a true result.
        renderer.SetRenderCallback(() =>
        {
            Cleanup();
            EndModal(true);
        });
        // A value of 0 is passed when normalizing is off, matching how CaptureSettings stores the
        // level.
        renderer.SetTimeScale(normalizeCheckBox.Checked ? normalizeLevel.ReadValue() : 0);

        // Set loop end time?
        if (durationField.Enabled)
            renderer.SetStartPosition((long)Math.Round(durationField.ReadValue() * sampleRateCombo.SelectedItem));

    }

    /// <summary>
    /// Removes only the assignments under the given key from every channel of every output port. It
    /// runs before channels are assigned and again during Cleanup.
    /// </summary>
    void ClearAssignments(string folder)
    {
        foreach (var channel in AppHost.GetInstance().GetAudioOutputPorts())
        {
            foreach (var port in channel.GetChannels())
            {
                port.RemoveAssignments(folder);
            }
        }
    }


    /// <summary>
    /// Can be called more than once: the null checks and the empty stack make a second call do
    /// nothing beyond resetting the fields.
    /// </summary>
    void Cleanup()
    {
        // Stop timer
        progressTimer?.Dispose();
        progressTimer = null;

        // Close the progress dialog
        progressDialog?.EndModal(true);
        progressDialog = null;

        // Run any queued actions to undo the switch to offline mode etc...
        while (cleanupActions.TryPop(out Action a))
        {
            // Each undo action is guarded on its own, so one failure is logged and the remaining
            // actions still run.
            try
            {
                a();
            }
            catch (Exception ex)
            {
                AppLogger.LogError(StringDecoder.GetString(1409997263), ex);
            }
        }


        // Done
        renderer = null;
    }

    /// <summary>
    /// Used by the progress dialog's cancel button. Restores the host first, then deletes the
    /// partly written output file.
    /// </summary>
    public void CancelAndDiscard()
    {
        Cleanup();
        SafeIo.TryDeleteFile(outputFile);
    }

    // OK button handler
    protected override void OnOK()
    {
        // Sanity checks
        try
        {
            // Checks the channel total rather than the port count, so selected ports with no
            // channels are also rejected.
            if (selectedPorts.Sum(a => a.GetChannels().Count) == 0)
                throw new InvalidOperationException(Localizer.Translate(StringDecoder.GetString(1409997310), null));

            // A zero duration is only an error when the duration field is in use.
            if (durationField.Enabled && durationField.ReadValue() == 0)
                throw new InvalidOperationException(StringDecoder.GetString(1409996848));

            // The file written is exactly the path shown in outputPathView.
            outputFile = outputPathView.Text;
            if (SafeIo.FileExists(outputFile))
            {
                // Declining the overwrite returns with nothing started and the dialog still open.
                if (!MessageBox.PromptYesNo(string.Format(StringDecoder.GetString(1409996887), outputFile)))
                    return;
            }


            // Settings are saved before rendering, so they persist even if the render fails.
            MainWindow2.Instance.OfflineRenderSettings = CaptureSettings();

            StartRender();
        }
        catch (Exception ex)
        {
            // Undoes whatever StartRender had already changed before it threw.
            Cleanup();
            MessageBox.Error(ex.Message);
        }
    }

    /// <summary>
    /// The persisted form of the dialog's options, written through the JSON attributes. File name
    /// and folder are kept root-relative and expanded on read. Ports are stored by name.
    /// </summary>
    public sealed class OfflineRenderSettings : IJsonWriting
    {
        [JsonAttribute("filename")]
        string fileName;

        [JsonAttribute("folder")]
        string folder;

        [JsonAttribute("sampleRate")]
        public int SampleRate;

        [JsonAttribute("sampleFormat")]
        public SampleType SampleFormat;

        [JsonAttribute("leadIn")]
        public double LeadIn;

        [JsonAttribute("leadOut")]
        public double LeadOut;

        [JsonAttribute("normalizeLevel")]
        public double NormalizeLevel;

        [JsonAttribute("disableLoopRanges")]
        public bool DisableLoopRanges;

        [JsonAttribute("ports")]
        public List<string> Ports = new List<string>();

        /// <summary>
        /// Runs as the object is serialized, so the stored paths are written in normalized form.
        /// </summary>
        void IJsonWriting.OnJsonWriting(IJsonWriter writer)
        {
            // Ensure paths are stored in normalized form
            fileName = DataDirectory.NormalizePath(fileName);
            folder = DataDirectory.NormalizePath(folder);
        }

        public string GetFileName()
        {
            // Turns the stored root token back into a full path for the text field.
            return DataDirectory.ExpandRootToken(fileName);
        }

        public void SetFileName(string name)
        {
            // Stores the path relative to the data root, so saved settings are not tied to one
            // absolute location.
            fileName = DataDirectory.ToRootRelativePath(name);
        }

        public string GetFolder()
        {
            return DataDirectory.ExpandRootToken(folder);
        }

        public void SetFolder(string value)
        {
            folder = DataDirectory.ToRootRelativePath(value);
        }
    }


    /// <summary>
    /// Modal progress window. It gets its total length from StartRender and its position from the
    /// timer.
    /// </summary>
    private sealed class ProgressDialog : Dialog
    {
        public ProgressDialog(OfflineRenderDialog owner, double engineLength)
        {
            this.owner = owner;
            length = engineLength;
            Owner = owner;
            Title = Localizer.Translate(StringDecoder.GetString(1410017190), null);
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(10),
                Spacing = 10,
                InitSubViews = new View[]
                {
                    // The progress bar
                    progressBar=new ProgressBar() { Width=240, },
                    progressText = new TextView(StringDecoder.GetString(1410068699)){ Width=AutoSize.FillParent },
                    cancelButton = new Button(Localizer.Translate(StringDecoder.GetString(1410052473), null))
                    {
                        // IsCancel wires the dialog's cancel key to this button as well as
                        // clicking it.
                        GravityOverride = Gravity.Right,
                        IsCancel = true,
                        Click = OnCancelClicked
                    }
                }
            };
        }


        public void UpdateProgress(double pos)
        {
            // Shows progress as a fraction of the total. For example, 30 s of a 120 s render gives
            // 0.25 on the bar and 25 in the text.
            progressBar.Position = pos / length;
            progressText.Text = string.Format(StringDecoder.GetString(1410017211), DurationText.ToDurationString(pos), DurationText.ToDurationString(length), progressBar.Position * 100.0);
        }

        void OnCancelClicked()
        {
            // Cancelling goes through the owner so the host is restored and the partial file is
            // removed.
            owner.CancelAndDiscard();
        }



        OfflineRenderDialog owner;
        ProgressBar progressBar;
        Button cancelButton;
        double length;
        TextView progressText;
    }


    /// <summary>
    /// Returns a display label for each of the five offered formats, and null for any other
    /// SampleType.
    /// </summary>
    static string GetSampleTypeLabel(SampleType type)
    {
        switch (type)
        {
            case SampleType.Int16LSB:
                return Localizer.Translate(StringDecoder.GetString(1410017069), null);
            case SampleType.Int24LSB:
                return Localizer.Translate(StringDecoder.GetString(1410017088), null);
            case SampleType.Int32LSB:
                return Localizer.Translate(StringDecoder.GetString(1410017115), null);
            case SampleType.Float32LSB:
                return Localizer.Translate(StringDecoder.GetString(1410017134), null);
            case SampleType.Float64LSB:
                return Localizer.Translate(StringDecoder.GetString(1410017162), null);
            default:
                return null;
        }
    }

    void OnNormalizeClicked()
    {
        // The level can only be edited while normalizing is ticked.
        normalizeLevel.Enabled = normalizeCheckBox.Checked;
    }

    bool IsPortChecked(AudioOutputPort channel)
    {
        return selectedPorts.Contains(channel);
    }

    /// <summary>
    /// Keeps the selection set in step with the list's check boxes and refreshes the channel total
    /// after each change.
    /// </summary>
    void SetPortChecked(AudioOutputPort channel, bool check)
    {
        if (check)
            selectedPorts.Add(channel);
        else
            selectedPorts.Remove(channel);

        UpdateChannelCount();
    }


    OfflineRenderSettings CaptureSettings()
    {
        var settings = new OfflineRenderSettings();
        settings.SetFileName(fileNameField.Text);
        settings.SetFolder(folderField.Text);
        settings.SampleRate = sampleRateCombo.SelectedItem;
        settings.SampleFormat = sampleFormatCombo.SelectedItem;
        settings.LeadIn = leadInField.Value;
        settings.LeadOut = leadOutField.Value;
        // A stored level of 0 means normalizing was off.
        settings.NormalizeLevel = normalizeCheckBox.Checked ? normalizeLevel.ReadValue() : 0;
        settings.DisableLoopRanges = disableLoopRangesCheckBox.Checked;
        settings.Ports = selectedPorts.Select(a => a.GetName()).ToList();

        return settings;
    }

    /// <summary>
    /// With no saved settings, the constructor's defaults stay in place.
    /// </summary>
    void LoadSettings(OfflineRenderSettings settings)
    {
        if (settings == null)
            return;

        fileNameField.Text = settings.GetFileName();
        folderField.Text = settings.GetFolder();
        sampleRateCombo.SelectedItem = settings.SampleRate;
        sampleFormatCombo.SelectedItem = settings.SampleFormat;
        leadInField.Value = settings.LeadIn;
        leadOutField.Value = settings.LeadOut;
        // A stored 0 means off. The level control then shows 1 instead of 0, and the checkbox is
        // left unticked.
        normalizeLevel.WriteValue(settings.NormalizeLevel == 0 ? 1 : settings.NormalizeLevel);
        normalizeCheckBox.Checked = settings.NormalizeLevel != 0;
        disableLoopRangesCheckBox.Checked = settings.DisableLoopRanges;
        // Ports are matched by name, so saved names with no matching port are dropped and
        // duplicate names select every matching port.
        selectedPorts = new HashSet<AudioOutputPort>(AppHost.GetInstance().GetAudioOutputPorts().Where(a => settings.Ports.Contains(a.GetName())));
        // Makes the list redraw its check marks from the new set.
        portList.UpdateAllItems();
    }

    /// <summary>
    /// Gives the action menu the file-name field to act on.
    /// </summary>
    TextEditor GetFileNameEditor()
    {
        return fileNameField;
    }

    TextField GetFolderEditor()
    {
        return folderField;
    }

    TextField fileNameField;
    TextField folderField;
    NumericTextField durationField;
    /// <summary>
    /// Undo actions for StartRender, run in reverse push order by Cleanup.
    /// </summary>
    Stack<Action> cleanupActions = new Stack<Action>();
    /// <summary>
    /// Set by OnDeviceCreated and cleared by Cleanup.
    /// </summary>
    OfflineRenderer renderer;
    Action<AudioDevice> deviceCreatedHandler;
    /// <summary>
    /// Number of output channels assigned by StartRender, passed to the renderer.
    /// </summary>
    int channelCount;
    ComboBox<int> sampleRateCombo;
    ComboBox<SampleType> sampleFormatCombo;
    DoubleField leadInField;
    DoubleField leadOutField;
    ProgressDialog progressDialog;
    string outputFile;
    double renderLength;
    Timer progressTimer;
    CheckBox normalizeCheckBox;
    ChannelSelector normalizeLevel;
    CheckBox disableLoopRangesCheckBox;
    TextView outputPathView;
    ListBox<AudioOutputPort> portList;
    /// <summary>
    /// The ports checked in the list; shared by the checkbox callbacks, the channel count, and
    /// StartRender.
    /// </summary>
    HashSet<AudioOutputPort> selectedPorts;
    TextView channelCountView;
}
