/*
 * Edits the command line and working directory used to run an external program, starting from the
 * strings passed in. Each text field sits next to a ▶ button whose popup menu comes from
 * VariableMenu. The command-line menu is created with file browsing and the directory menu with
 * folder browsing. Each menu receives its field through a lambda, so the field is read only when
 * the menu needs it. CommandLine and WorkingDirectory return the field text as it stands when they
 * are read.
 */
using Topten.GuiKit;

namespace Cantabile.Dialogs
{
    class ExecuteProgramDialog : Dialog
    {
        public ExecuteProgramDialog(string program, string directory)
        {
            Title = Translation.T("Execute External Program");
            // MinWidth keeps both fields wide enough for long paths. Each label has a negative
            // bottom margin that pulls it closer to the field row below it.
            Content = new LinearLayout()
            {
                Spacing = 10,
                Padding = 10,
                MinWidth = 480,
                InitSubViews = new View[]
                {
                    new Label{Text=Translation.T("&Command Line:"), MarginBottom=-7},
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = AutoSize.WrapContent,
                        Spacing=5,
                        InitSubViews = new View[]
                        {
                            _commandLine = new TextField
                            {
                                Width=AutoSize.FillParent,
                                Text=program,
                            },
                            new Button
                            {
                                Text = "▶",
                                MinHeight = 22,
                                Height = AutoSize.FillParent,
                                PopupMenu = VariableMenu.CreateWithBrowseFile(true, ()=>_commandLine),
                                PopupMenuAlignment = Gravity.BottomRight,
                            }
                        }
                    },


                    new Label{Text=Translation.T("&Working Directory:"), MarginBottom=-7},
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = AutoSize.WrapContent,
                        Spacing=5,
                        InitSubViews = new View[]
                        {
                            _workingDirectory = new TextField
                            {
                                Width = AutoSize.FillParent,
                                Text = directory,
                            },
                            new Button
                            {
                                Text = "▶",
                                MinHeight = 22,
                                Height = AutoSize.FillParent,
                                PopupMenu = VariableMenu.CreateWithBrowseFolder(()=>_workingDirectory),
                                PopupMenuAlignment = Gravity.BottomRight,
                            }
                        }
                    },

                    new OKCancelButtons(),
                }
            };

        }

        /// <summary>
        /// Assigned inside the content initializer and captured by the menu lambdas; both are
        /// always set once the constructor returns.
        /// </summary>
        TextField _commandLine;
        TextField _workingDirectory;

        /// <summary>
        /// Returns the text exactly as typed or inserted from the menu; nothing is trimmed, parsed
        /// or checked here.
        /// </summary>
        public string CommandLine
        {
            get
            {
                return _commandLine.Text;
            }
        }

        /// <summary>
        /// Like CommandLine, this gives back the raw field text, which may be empty if the user
        /// cleared it.
        /// </summary>
        public string WorkingDirectory
        {
            get
            {
                return _workingDirectory.Text;
            }
        }
    }
}
