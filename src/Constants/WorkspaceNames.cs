using FTM.Shared.Constants;

namespace FTM.Media.Constants
{
    /// <summary>
    /// Media workspaces and workspaces defned below.
    /// </summary>
    class WorkspaceNames : FTM.Shared.Constants.WorkspaceNames
    {
    }
}
