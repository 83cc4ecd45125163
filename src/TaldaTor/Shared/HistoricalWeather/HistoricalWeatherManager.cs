// Historical weather for facts is an online subscription service; this program has no subscription and is not signed in.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace TaldaTor.Shared.HistoricalWeather
{
    /// <summary>
    /// State of the weather lookup for one fact.
    /// </summary>
    public enum HistoricalWeatherStatus
    {
        NotLoaded,
        Loaded,
        NotFound
    }

    public class HistoricalWeatherInfo
    {
        public FactID FactId { get; set; }
        public HistoricalWeatherStatus Status { get; set; }
        public string HistoricalWeather { get; set; }
    }

    public interface IHistoricalWeatherManager
    {
        bool IsEnabled { get; }
        bool IsConnected { get; }
        bool IsLoggedIn { get; }
        bool? IsExpired { get; }
        Task<bool> TryEnable();
        Task<IEnumerable<HistoricalWeatherInfo>> GetHistoricalWeather(IFact[] facts);
        void ShowHistoricalWeatherWindow(IFact fact);
        void ShowHistoricalWeatherNotFound(IFact fact);
    }

    /// <summary>
    /// Reports the feature as off on every member: not enabled, not connected and not signed in,
    /// with expiry unknown (null). Enabling fails, and lookups return nothing.
    /// </summary>
    public class HistoricalWeatherManager : IHistoricalWeatherManager
    {
        private const string NotAvailable = "Historical weather needs a subscription and a signed-in account, which this program does not have.";

        public bool IsEnabled => false;

        public bool IsConnected => false;

        public bool IsLoggedIn => false;

        public bool? IsExpired => null;

        /// <summary>
        /// Completes at once with false, so a caller awaiting it takes its not-enabled path.
        /// </summary>
        public Task<bool> TryEnable() => Task.FromResult(false);

        /// <summary>
        /// Returns an empty sequence for any input, including null, without making any lookup.
        /// </summary>
        public Task<IEnumerable<HistoricalWeatherInfo>> GetHistoricalWeather(IFact[] facts) =>
            Task.FromResult(Enumerable.Empty<HistoricalWeatherInfo>());

        /// <summary>
        /// Shows a modal message box that blocks until it is dismissed. The fact is not used.
        /// </summary>
        public void ShowHistoricalWeatherWindow(IFact fact) => MessageBox.Show(NotAvailable, "Historical Weather");

        /// <summary>
        /// Also modal, and the fact is likewise ignored.
        /// </summary>
        public void ShowHistoricalWeatherNotFound(IFact fact) => MessageBox.Show("No historical weather was found for this fact.", "Historical Weather");
    }
}
