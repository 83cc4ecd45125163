/*
 * Holds the string topics for media events, plus classes that expose Constants sets under local
 * names without adding members. The text of MediaRemove differs from its name, so matching must
 * use the constant.
 */
namespace FTM.Shared
{
    public static class Topics
    {
        public const string MediaChanged = "MediaChanged";
        public const string MediaLinkAdded = "MediaLinkAdded";
        public const string MediaPrivatized = "MediaPrivatized";
        public const string MediaRemove = "MediaDeleted";
    }

    public class EventTopicNames : Constants.EventTopicNames
    {
    }

    public class StateConstants : Constants.StateMemberNames
    {
    }

    public class WorkItemStateConstants : Constants.StateMemberNames
    {
    }

    public class CommandConstants : Constants.CommandNames
    {
    }
}
