/*
 * Edits tags on one or several plugins at once. The user ticks tags in a check list of known tags
 * or types new ones into a text field. The constructor takes tag states from the plugin cache into
 * _tags, which the list edits, and copies them into _originalTags as an untouched baseline. On OK,
 * each state that changed becomes an addition or a removal, typed tags are added, and every
 * plugin's tags are rewritten before the settings file is saved. DidRemoveTag lets a caller query
 * the removals made by the last OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Topten.GuiKit;

namespace Cantabile
{
    class PluginTagsDialog : Dialog
    {
        public PluginTagsDialog(IEnumerable<PluginInfo2> plugins)
        {
            tagsToAdd = new List<string>();
            tagsToRemove = new List<string>();

            // Title
            if (plugins.Count() == 1)
            {
                // The title names the plugin when there is exactly one, and otherwise shows the
                // count, such as "Edit Tags for 3 plugins".
                Title = String.Format(Translation.T("Edit Tags for {0}"), plugins.First().Name);
            }
            else
            {
                Title = String.Format(Translation.T("Edit Tags for {0} plugins"), plugins.Count());
            }

            // Get tag database
            _plugins = plugins.ToList();
            _tags = CantabileApp.Instance.GetPluginCache().GetTagStates(_plugins);
            // ToDictionary builds a separate dictionary, so the list's SetItemCheck writes into
            // _tags never alter the baseline that OnOK compares against.
            _originalTags = _tags.ToDictionary(x => x.Key, x => x.Value);

            // Setup UI
            Content = new LinearLayout(Orientation.Vertical)
            {
                Padding = new EdgeInsets(8),
                Spacing = 5,
                InitSubViews = new View[]
                {
                    new Label(Translation.T("Add tags: (separate multiple tags with ',')")),
                    _createTagsField = new TextField() { Width = AutoSize.FillParent },

                    new Label(Translation.T("Or, choose Tags:")),

                    new ListBox<string>
                    {
                        Width = AutoSize.FillParent,
                        Height = AutoSize.FillParent,
                        MinWidth = 300,
                        MinHeight = 200,
                        GetItemCheck = tag => _tags[tag] ?? false,
                        SetItemCheck = (tag, val) => _tags[tag] = val,
                        LoadItems = _tags.Keys.OrderBy(x => x, StringComparer.InvariantCultureIgnoreCase),
                    },
                    new OKCancelButtons()
                }
            };

        }

        /// <summary>
        /// Treats two nulls as equal, null against a value as unequal, and otherwise compares the
        /// values. For example, (null, true) gives false and (null, null) gives true.
        /// </summary>
        bool TernaryEqual(bool? a, bool? b)
        {
            if (a.HasValue != b.HasValue)
                return false;
            if (!a.HasValue)
                return true;
            return a.Value == b.Value;
        }

        /// <summary>
        /// The match is case-insensitive against the removals collected by the most recent OnOK.
        /// Before any OK the list is empty, so the result is false.
        /// </summary>
        public bool DidRemoveTag(string name)
        {
            return tagsToRemove.Contains(name, StringComparer.InvariantCultureIgnoreCase);
        }

        protected override void OnOK()
        {
            var database = CantabileApp.Instance.GetPluginCache();

            // The lists are recreated so that they hold only the changes from this OK press.
            tagsToAdd = new List<string>();
            tagsToRemove = new List<string>();

            // Add tags specified in text field
            tagsToAdd.AddRange(DelimitedListUtil.Split(_createTagsField.Text));

            // Get changed tags
            foreach (var tag in _originalTags.Keys)
            {
                // A tag whose state differs from the baseline is added if it is now true and
                // removed if it is now false. For example, a tag that started null and is now true
                // is added to every selected plugin.
                if (!TernaryEqual(_originalTags[tag], _tags[tag]))
                {
                    if (_tags[tag].Value)
                        tagsToAdd.Add(tag);
                    else
                        tagsToRemove.Add(tag);
                }
            }

            // Apply tag changes
            foreach (var plugin in _plugins)
            {
                // For each plugin, removals are applied to its current tags first and additions
                // second, and the result replaces its tag list.
                var updatedTags = DelimitedListUtil.Union(DelimitedListUtil.Except(database.GetPluginTags(plugin), tagsToRemove), tagsToAdd);
                database.SetPluginTags(plugin, updatedTags);
            }

            // Save it
            database.WriteSettingsFile();

            // Done
            base.OnOK();
        }

        List<PluginInfo2> _plugins;
        Dictionary<string, bool?> _originalTags;
        Dictionary<string, bool?> _tags;
        TextField _createTagsField;
        List<string> tagsToAdd;
        List<string> tagsToRemove;
    }
}
