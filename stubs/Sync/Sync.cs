// Stands in for the cloud-sync SDK and its server records: never signed in, no records.
using System.Collections.Generic;

namespace Sync.SMK
{
    public interface ICloudSyncService
    {
        bool IsLoggedIn { get; }
    }

    public class CloudSyncService : ICloudSyncService
    {
        public bool IsLoggedIn => false;
    }
}

namespace Sync.ATM3.Model
{
    public class Record
    {
        public IList<string> ImageIds { get; set; } = new List<string>();
    }

    public class RecordView
    {
        public IEnumerable<Record> Records { get; set; }
    }

    public class RecordsResponse
    {
        public RecordView RecordView { get; set; }
    }
}
