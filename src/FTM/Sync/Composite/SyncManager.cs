// Syncing of the tree with its online copy: this program is not signed in to any online account, so nothing syncs.
using System;
using FTM.Shared;
using FTM.Shared.Services;

namespace FTM.Sync.Composite
{
    public class SyncManager : ISyncService
    {
        public event EventHandler<EventArgs<Tuple<string, long?, string>>> SyncMediaItemDownloaded;

        public bool IsLoggedIn => false;

        public SyncState GetCurrentState() => new SyncState { TreeId = 0, IsSyncing = false };

        public string GetArtifactAmtIdByFtmId(string ftmId) => null;
    }
}
