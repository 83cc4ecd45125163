/*
 * Holds progress state for one media operation, along with the refresh callback supplied at
 * construction, which UpdateItemSource runs. Message and Progress go through the base class's
 * Get/Set storage, while Task, FileName and PregressLabel are plain auto-properties.
 */
using FTM.Shared.ViewModels;
using System.Threading.Tasks;

namespace FTM.Media
{
    public class MediaProgressViewModel : ViewModelBase
    {
        public MediaProgressViewModel(System.Action updateItemSource)
        {
            _update = updateItemSource;
        }

        public Task Task { get; set; }

        public string FileName { set; get; }

        public string PregressLabel { set; get; }

        private System.Action _update;

        public string Message
        {
            get { return Get<string>(nameof(Message)); }
            set { Set(value, nameof(Message)); }
        }

        public int Progress
        {
            get { return Get<int>(nameof(Progress)); }
            set { Set(value, nameof(Progress)); }
        }

        internal void UpdateItemSource()
        {
            // If the constructor received a null callback, this call does nothing.
            _update?.Invoke();
        }
    }
}
