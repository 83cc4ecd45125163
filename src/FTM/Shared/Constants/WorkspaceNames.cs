/*
 * Holder class for workspace name constants. It currently defines none.
 */
namespace FTM.Shared.Constants
{
    public class WorkspaceNames
    {
    }
}
