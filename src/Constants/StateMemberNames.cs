using MyFamily.Shared.Interfaces;
using FTM.Shared.Constants;

namespace FTM.Media.Constants
{
    /// <summary>
    /// Media states and states define below.
    /// </summary>
    class StateMemberNames : FTM.Shared.Constants.StateMemberNames
    {
    }
}
