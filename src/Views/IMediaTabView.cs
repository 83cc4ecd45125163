using FTM.Data.Sort;
using MyFamily.Shared.Interfaces;
using Microsoft.Practices.SmartClient;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using System.Windows.Forms;
using FTM.Shared;

namespace FTM.Media.Views
{
    /// <summary>
    /// This interface defines the IMediaTabView contract. IMediaTabView provide
    /// a view of IMedia items in a tabled listed.
    /// </summary>
    public interface IMediaTabView : IOwnedMediaView
    {
        bool AllowDuplicates { get; set; }
        /// <summary>
        /// This determines whether the owner should be queried for all associated media.
        /// It defaults to true. Deprecated but maintained for legacy code.
        /// </summary>
        bool GetAllMedia { get; set; }
        bool ShowNoMedia { get; set; }
        string NoMediaTitle { get; set; }
        string NoMediaText { get; set; }

        MenuOptions ContextMenuOptions { get; set; }
        ToolstripOptions ToolstripMenuOptions { get; set; }

        void PreferencesChanged(SettingsChanged settings);
        void DisplayMedia(IMediaContainer container, bool clearSelection, bool deep = true, bool distinct = true);
        void UpdateView();
        void UpdateMediaOrder();

        void UpdateThumbnailSize(MediaSize size);
    }
}
