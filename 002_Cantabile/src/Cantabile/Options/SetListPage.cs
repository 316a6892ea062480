/*
 * Lays out the set list options page: a semicolon-separated search folder field with a Browse
 * button, four checkboxes and two save-behaviour combo boxes. The controls are created without
 * being kept in fields or given handlers, and ApplyChanges has no statements, so the page shows
 * its defaults and writes no settings. CreateButtonWithDescription builds a row with a button and
 * descriptive text beside it.
 */
using Cantabile.Core;
using Cantabile.Gui;
using Cantabile.Utils;
using System.Collections.Generic;
using System.Linq;
using Topten.GuiKit;

namespace Cantabile.Options
{
    class SetListPage : OptionsPage
    {
        public SetListPage() : base("Set Lists")
        {
        }

        public override View CreateLayout()
        {
            // Both combo boxes are set to index 2, which in their item arrays is "Prompt".
            return new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(20, -5, 10, 10),
                InitSubViews = new View[]
                {
                    // Set List folders
                    new OutsetTitleLabel("Set Lists"),
                    new Label("&Search for missing song in these folders: (semicolon separated)"),
                    new TextField
                    {
                        MarginTop = 5,
                        Width = -1,
                    },
                    new Button("&Browse")
                    {
                        GravityOverride = Gravity.Left,
                    },

                    new CheckBox("A&utomatically load the first entry when loading set lists"),
                    new CheckBox("Wrap from &last entry to first when moving to next song"),
                    new CheckBox("Wrap from &first entry to load when moving to previous song"),
                    new CheckBox("Use delayed song loading with next and previous song commands"),

                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = -2,
                        MarginTop = 15,
                        InitSubViews = new View[]
                        {
                            new Label("Save &modified songs:")
                            {
                                // Both save labels get the same width of 160, so the two combo
                                // boxes start at the same horizontal position and line up.
                                Width = 160,
                            },
                            new ComboBox<string>
                            {
                                LoadItems = new string[] { "No", "Yes", "Prompt" },
                                SelectedIndex = 2,
                                Width = 150,
                            }
                        }
                    },
                    new LinearLayout(Orientation.Horizontal)
                    {
                        Height = -2,
                        MarginTop = 5,
                        InitSubViews = new View[]
                        {
                            new Label("Sa&ve modified set lists:")
                            {
                                Width = 160,
                            },
                            new ComboBox<string>
                            {
                                LoadItems = new string[] { "No", "Yes", "Prompt" },
                                SelectedIndex = 2,
                                Width = 150,
                            }
                        }
                    },
                }
            };
        }

        /// <summary>
        /// Returns a horizontal row holding a button with the given title and a text view with the
        /// description, vertically centred, with 10 units between them and 5 above and below the
        /// row.
        /// </summary>
        static View CreateButtonWithDescription(string title, string description)
        {
            var top = new LinearLayout(Orientation.Horizontal)
            {
                Height = -2,
                MarginTop = 5,
                MarginBottom = 5,
                Spacing = 10,
                Gravity = Gravity.VCenter,
                InitSubViews = new View[]
                {
                    new Button(title),
                    new TextView(description),
                }
            };

            return top;
        }

        /// <summary>
        /// Has no statements, so applying the options dialog changes nothing for this page.
        /// </summary>
        public override void ApplyChanges()
        {

        }
    }
}
