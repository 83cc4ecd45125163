/*
 * View contract holding a single media item, with a flag that controls whether unlinking is
 * allowed from the view.
 */
using FTM.Data.Sort;
using MyFamily.Shared.Interfaces;
using FTM.Data;
using FTM.UI.Common.ContextMenu;
using FTM.UI.Common.ProgramSettingsInfoChanged;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient;
using FTM.Media.Constants;
using FTM.Data.KeyManager;
using System.Windows.Forms;

namespace FTM.Media.Views
{
    /// <summary>
    /// This interface defines the IMediaUsageView contract.
    /// </summary>
    public interface IMediaUsageView
    {
        IMedia MediaItem { get; set; }
        bool AllowUnlinking { get; set; }
    }
}
