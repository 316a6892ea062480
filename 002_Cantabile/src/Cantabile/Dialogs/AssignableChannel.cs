/*
 * Pairs a channel Id, which assignments are matched against, with the name shown to the user.
 */
namespace Cantabile.Dialogs
{
    public class AssignableChannel
    {
        public string Id;
        public string DisplayName;

        public AssignableChannel(string id, string displayName)
        {
            Id = id;
            DisplayName = displayName;
        }
    }
}
