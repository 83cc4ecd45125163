/*
 * Reports the current sync state, as a tree ID and a syncing flag, and maps one ID to another.
 */
namespace FTM.Shared.Services
{
    public interface ISyncService
    {
        SyncState GetCurrentState();
        string GetArtifactAmtIdByFtmId(string ftmId);
    }

    public class SyncState
    {
        public long TreeId { get; set; }
        public bool IsSyncing { get; set; }
    }
}
