using MyFamily.Shared.Interfaces;

namespace FTM.Media.Constants
{
    /// <summary>
    /// Media commands and commands defined below.
    /// </summary>
    class CommandNames : FTM.Shared.Constants.CommandNames
    {
        /// <summary>
        /// Open media which has be expanded to 100% in media viewer.
        /// </summary>
        public const string ViewPicture = "ViewPicture";
    }
}
