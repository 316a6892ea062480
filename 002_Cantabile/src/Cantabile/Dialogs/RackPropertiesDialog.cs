/*
 * Applies the chosen modified behaviour to a rack or song when OK is pressed, along with the
 * song-controlled flag for racks, and can reveal the object's file in the shell.
 */
using Topten.GuiKit;
using Cantabile.Racks;

namespace Cantabile.Dialogs
{
    public class RackPropertiesDialog : Dialog
    {
        RackBase _rackOrSong;
        ComboBox<ModifiedBehaviour> _modifiedBehaviour;
        CheckBox _songControlled;

        protected override void OnOK()
        {
            base.OnOK();
            _rackOrSong.ModifiedBehaviour = _modifiedBehaviour.SelectedItem;

            // Only a Rack has SongControlled, so a song receives only the modified-behaviour
            // setting.
            if (_rackOrSong is Rack)
            {
                (_rackOrSong as Rack).SongControlled = _songControlled.Checked;
            }
        }

        void ShowInExplorer()
        {
            Platform.SelectFileInShell(_rackOrSong.FileName);
        }
    }
}
