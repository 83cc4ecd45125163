using FTM.Shared;
using FTM.Shared.Constants;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Constants
{
    /// <summary>
    /// Media events and events defined below.
    /// </summary>
    public class EventTopicNames : FTM.Shared.Constants.EventTopicNames
    {
		/// <summary>
		/// Occurs when one of the AW Spot FTMListItems is selected
		/// </summary>
		public const string AWSpotSelectedChanged = "AWSpotSelectedChanged";
    }
}
