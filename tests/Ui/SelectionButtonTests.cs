using Xunit;

namespace Tests.Ui
{
    // The selection button of a track or rack (TriStateCheckButton), which shows an object's
    // selection state.
    public class SelectionButtonTests
    {
        // A selected object that goes inactive (Unset) with the button kept visible: the button
        // drops its check mark, as it does for Unchecked.
        [Fact]
        public void UnsetAfterCheckedShowsNoMarkWhenTheButtonStaysVisible()
        {
            var button = new TriStateCheckButton();
            button.SetState(filterState.Checked);

            button.SetState(filterState.Unset);

            Assert.True(button.Visible);
            Assert.False(button.StateChecked);
            Assert.False(button.StateIndeterminate);
        }
    }
}
