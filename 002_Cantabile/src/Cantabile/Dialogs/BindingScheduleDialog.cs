/*
 * Edits a binding's pre-delay, post-delay, scheduler and blocking flag, starting from the
 * binding's current settings. The scheduler list always offers None, Global and InstanceLoad, and
 * adds TriggerHandler only when the binding supports it. The stored scheduler is selected only
 * after that list is complete. The post-delay controls are enabled only while a scheduler other
 * than None is chosen. OnOK writes all four settings back before calling the base handler.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class BindingScheduleDialog : Dialog
    {
        public BindingScheduleDialog(Binding binding)
        {
            _binding = binding;
            Title = Translation.T("Binding Delays and Schedule");

            Content = new LinearLayout(Orientation.Horizontal)
            {
                Spacing = 10,
                Padding = 10,
                InitSubViews = new View[]
                {
                    new LinearLayout(Orientation.Vertical)
                    {
                        Spacing = 10,
                        InitSubViews = new View[]
                        {
                            new Label(Translation.T("Before executing trigger, delay for:")) { MarginBottom = -7 },
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Gravity = Gravity.BaselineTop,
                                Spacing = 10,
                                InitSubViews = new View[]
                                {
                                    _preDelay = new IntegerField()
                                    {
                                        MinValue = 0,
                                        MaxValue = 30000,
                                        Value = _binding.PreDelay
                                    },
                                    new TextView(Translation.T("(milliseconds)"))
                                }
                            },

                            _postDelayLabel1 = new Label(Translation.T("After executing trigger, delay for:")) { MarginBottom = -7 },
                            new LinearLayout(Orientation.Horizontal)
                            {
                                Gravity = Gravity.BaselineTop,
                                Spacing = 10,
                                InitSubViews = new View[]
                                {
                                    _postDelay = new IntegerField()
                                    {
                                        MinValue = 0,
                                        MaxValue = 30000,
                                        Value = _binding.PostDelay
                                    },
                                    _postDelayLabel2 = new TextView(Translation.T("(milliseconds)"))
                                }
                            },

                            new Label(Translation.T("&Schedule this binding's delays with:")) { MarginBottom = -7 },
                            _scheduler = new ComboBox<BindingSchedulerKind>()
                            {
                                Width = 350,
                                FormatItem = val =>
                                {
                                    // Maps each scheduler kind to its caption. None, and any kind
                                    // without its own case, falls to the default caption.
                                    switch (val)
                                    {
                                        case BindingSchedulerKind.Global:
                                            return Translation.T("Other globally scheduled bindings");

                                        case BindingSchedulerKind.InstanceLoad:
                                            return Translation.T("Other bindings in this song or rack");

                                        // This caption is needed even though LoadItems leaves the
                                        // kind out, because the constructor may add it afterwards.
                                        case BindingSchedulerKind.TriggerHandler:
                                            return Translation.T("Other bindings invoked by the same trigger");

                                        default:
                                            return Translation.T("Nothing (simple pre-delay only)");
                                    }
                                },
                                LoadItems = new BindingSchedulerKind[]
                                {
                                    BindingSchedulerKind.None,
                                    BindingSchedulerKind.Global,
                                    BindingSchedulerKind.InstanceLoad
                                },
                                SelectionChanged = () => EnablePostDelay()
                            },

                            _blocking = new CheckBox(Translation.T("Pause song and state &load operations until complete"))
                            {
                                Checked = _binding.BlockingDelay
                            }
                        }
                    },
                    new OKCancelButtons(Orientation.Vertical)
                }
            };

            // Added after the initial items, so when present it is the last choice in the list.
            if (_binding.SupportsTriggerScheduler)
                _scheduler.Items.Add(BindingSchedulerKind.TriggerHandler);

            // Selection happens after TriggerHandler may have been added, so a binding already
            // using that scheduler can be shown selected.
            _scheduler.SelectedItem = _binding.Scheduler;
            // Called directly so the post-delay controls match the initial selection, without
            // relying on the combo's change event.
            EnablePostDelay();
        }

        void EnablePostDelay()
        {
            // Only the post-delay depends on a scheduler. The pre-delay stays editable with None.
            var enablePostDelay = _scheduler.SelectedItem != BindingSchedulerKind.None;
            _postDelay.Enabled = enablePostDelay;
            _postDelayLabel1.Enabled = enablePostDelay;
            _postDelayLabel2.Enabled = enablePostDelay;
        }

        protected override void OnOK()
        {
            _binding.Scheduler = _scheduler.SelectedItem;
            // Both delays are in milliseconds, and their fields limit them to 0 to 30000, which is
            // at most 30 seconds.
            _binding.PreDelay = _preDelay.Value;
            // The post-delay is written even while its field is disabled, so the value is kept
            // when the scheduler is None.
            _binding.PostDelay = _postDelay.Value;
            _binding.BlockingDelay = _blocking.Checked;
            base.OnOK();
        }

        Binding _binding;
        IntegerField _preDelay;
        IntegerField _postDelay;
        ComboBox<BindingSchedulerKind> _scheduler;
        CheckBox _blocking;

        TextView _postDelayLabel1;
        TextView _postDelayLabel2;
    }
}
