/*
 * A modal dialog that shows a crash report to the user, collects an optional email and notes, and
 * uploads the report's zip file to a URL. The constructor reads the "Module" data item from the
 * report's CrashDump and builds the layout, keeping references to the views it later shows, hides
 * or disables. On OK, StoreUserDetails writes the user's text into the zip, UpdateUI switches to
 * the uploading state, and a WebClient uploads the file in the background. The completion handler
 * either restores the form and reports the failure, or closes the dialog with a true result.
 */
using System;
using System.Net;

namespace Topten.GuiKit
{
    public class CrashReporterGui : Dialog
    {
        CrashReport _crashReport;
        string _uploadUrl;
        /// <summary>
        /// Non-null only while an upload is in flight; OnClose and OnUploadFileCompleted both rely
        /// on this to tell whether an upload is running.
        /// </summary>
        WebClient _wc;

        DrawableView _icon;
        Label _emailLabel;
        TextField _email;
        Label _userNotesLabel;
        TextArea _userNotes;
        Button _sendButton;
        ProgressBar _progressBar;

        public CrashReporterGui(CrashReport crashReport, string uploadUrl)
        {
            Title = Application.Name + " Error Reporting";
            _crashReport = crashReport;
            _uploadUrl = uploadUrl;

            string faultingModule = null;
            // CrashReport.CrashDump is read without a null check, so the report must already hold
            // a dump (see CrashReport.AddCrashDump) or this throws a NullReferenceException. A
            // value that is not a string becomes null through the "as" cast.
            if (_crashReport.CrashDump.Data.TryGetValue("Module", out var m))
            {
                faultingModule = m as string;
            }

            // The layout has an icon and message column on top, then the email and notes prompts,
            // then a button row. The "module at fault" label is hidden when faultingModule is null
            // or whitespace, so a missing or non-string "Module" item shows no module line.
            Content = new LinearLayout(Orientation.Vertical)
            {
                Spacing = 10,
                Padding = new EdgeInsets(10),
                InitSubViews = new View[]
                {
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Spacing = 10,
                        InitSubViews = new View[]
                        {
                            (_icon = new DrawableView()
                            {
                                MarginTop = 2,
                                Width=40,
                                Height=40,
                                Gone = true,
                            }),
                            new LinearLayout(Orientation.Vertical)
                            {
                                Spacing = 10,
                                InitSubViews = new View[]
                                {
                                    new Label("Uh oh... " + Application.Name + " encountered a non-recoverable error and has been terminated.")
                                    {
                                        Width = AutoSize.FillParent,
                                    },
                                    new Label("You can help fix this by sending us a diagnostic report for analysis.")
                                    {
                                        Width = AutoSize.FillParent,
                                    },
                                    new Label("The module at fault was: " + faultingModule)
                                    {
                                        Gone = string.IsNullOrWhiteSpace(faultingModule)
                                    },
                                }
                            }
                        }
                    },
                    (_emailLabel = new Label("Your Email: (optional but recommended)")
                    {
                        MarginTop = 5,
                        Width = AutoSize.FillParent,
                    }),
                    (_email = new TextField()
                    {
                        Width = AutoSize.FillParent,
                        Height = 23.5,
                    }),
                    (_userNotesLabel = new Label("Briefly describe what you were doing just before the crash: (optional)")
                    {
                        MarginTop = 5,
                        Width = AutoSize.FillParent,
                    }),
                    (_userNotes = new TextArea()
                    {
                        Width = AutoSize.FillParent,
                        Height = 100,
                    }),
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Width = AutoSize.FillParent,
                        Spacing = 10,
                        Gravity = Gravity.Bottom,
                        InitSubViews = new View[]
                        {
                            new Button("Show Files")
                            {
                                Click=() =>
                                {
                                    // Passes the report's zip path. CrashReport.FileName stays
                                    // null until it is set or the report has been updated at least
                                    // once.
                                    Platform.SelectFileInShell(_crashReport.FileName);
                                }
                            },
                            (_progressBar = new ProgressBar()
                            {
                                Width=AutoSize.FillParent,
                                Visible=false,
                            }),
                            (_sendButton = new Button("&Send")
                            {
                                IsDefault = true
                            }),
                            new Button("Cancel")
                            {
                                IsCancel = true
                            }
                        }
                    }
                },
            };
        }

        /// <summary>
        /// Optionally sets the theme class of the icon along the the side of the crash reporter.
        /// </summary>
        public string IconThemeClass
        {
            get => _icon.ThemeClass; 
            set
            {
                _icon.ThemeClass = value;
                // The icon starts out Gone, so it only takes space once a theme class is given;
                // setting null hides it again.
                _icon.Gone = value == null;
            }
        }

        /// <summary>
        /// Gets the <see cref="CrashReport"/> being edited.
        /// </summary>
        public CrashReport CrashReport => _crashReport;

        /// <summary>
        /// Gets or sets the email address the user has entered.
        /// </summary>
        public string Email
        {
            get => _email.Text;
            set => _email.Text = value;
        }

        /// <summary>
        /// Get or sets any user notes entered.
        /// </summary>
        public string UserNotes
        {
            get => _userNotes.Text;
            set => _userNotes.Text = value;
        }

        /// <summary>
        /// If this property is false the email prompt will be hidden.
        /// </summary>
        /// <remarks>
        /// Defaults to true
        /// </remarks>
        public bool PromptEmail
        {
            // Only the field's state is read; the setter below always hides or shows the field and
            // its label together, so the two stay in step.
            get => !_email.Gone;
            set
            {
                _email.Gone = value == false;
                _emailLabel.Gone = value == false;
            }
        }

        /// <summary>
        /// If this property is false the user notes prompt will be hidden.
        /// </summary>
        /// <remarks>
        /// Defaults to true
        /// </remarks>
        public bool PromptUserNotes
        {
            // As with PromptEmail, the getter reads only the text area, and the setter changes it
            // and its label together.
            get => !_userNotes.Gone;
            set
            {
                _userNotes.Gone = value == false;
                _userNotesLabel.Gone = value == false;
            }
        }

        /// <summary>
        /// While uploading, the Send button is removed so OnOK cannot start a second upload, and
        /// the inputs are disabled so the text already written to user.txt matches what is shown.
        /// The Cancel button is left alone.
        /// </summary>
        void UpdateUI(bool uploading)
        {
            _sendButton.Gone = uploading;
            _email.Enabled = !uploading;
            _userNotes.Enabled = !uploading;
            _progressBar.Visible = uploading;
        }

        /// <summary>
        /// While an upload is running, closing only cancels it and returns without calling the
        /// base, so the dialog stays open. OnUploadFileCompleted then runs with Cancelled set,
        /// clears _wc and restores the form, so a second close goes through.
        /// </summary>
        public override void OnClose()
        {
            if (_wc != null)
            {
                _wc.CancelAsync();
                return;
            }

            base.OnClose();
        }

        /// <summary>
        /// Upload user entered details to the report
        /// </summary>
        protected virtual void StoreUserDetails()
        {
            // Opens its own BeginUpdate/EndUpdate pair so the zip is closed and written before the
            // upload reads the file. With no email and the notes "x", the entry holds "Email: ", a
            // blank line, then "x".
            _crashReport.BeginUpdate();
            _crashReport.AddTextFile("user.txt", "Email: " + Email + "\n\n" + UserNotes);
            _crashReport.EndUpdate();
        }

        /// <summary>
        /// Send the crash report to the server
        /// </summary>
        protected override void OnOK()
        {
            StoreUserDetails();

            // Switch to a uploading state
            UpdateUI(true);

            // Upload the report
            _wc = new WebClient();
            // Both handlers are attached before the upload starts, so no progress or completion
            // event is missed.
            _wc.UploadProgressChanged += OnUploadProgressChanged;
            _wc.UploadFileCompleted += OnUploadFileCompleted;
            _wc.UploadFileAsync(new Uri(_uploadUrl), _crashReport.FileName);
        }

        private void OnUploadProgressChanged(object sender, System.Net.UploadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 while the bar takes 0 to 1; for example, 45
            // becomes 0.45.
            _progressBar.Position = e.ProgressPercentage / 100.0;
        }

        private void OnUploadFileCompleted(object sender, System.Net.UploadFileCompletedEventArgs e)
        {
            // The client is released first so that _wc is null from here on, whichever branch
            // follows; OnClose then closes normally.
            _wc.Dispose();
            _wc = null;

            // As in CrashReport.Upload, the server must reply with the body "OK"; any other reply
            // is a failure.
            if (e.Cancelled || e.Error != null || System.Text.Encoding.UTF8.GetString(e.Result).Trim() != "OK")
            {
                // The order of the tests matters: e.Result throws when the upload was cancelled or
                // failed, so it is only read after both are ruled out.
                UpdateUI(false);

                // Show any error message
                if (!e.Cancelled)
                {
                    // A user cancel restores the form silently; a failure shows the exception
                    // text, and a reply other than "OK" shows a fixed message.
                    MessageBox.Error(e.Error != null ? e.Error.Message : "Unexpected response from server");
                }
            }
            else
            {
                // The bar is filled before the message box, then the dialog ends with a true
                // result.
                _progressBar.Position = 1;
                MessageBox.Information("Crash report sent... thank you!");
                EndModal(true);
            }
        }
    }
}
