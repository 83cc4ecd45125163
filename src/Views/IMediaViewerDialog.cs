/*
 * Dialog contract holding the media being viewed and a flag that enables usage display; UpdateView
 * asks the dialog to redraw.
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
    public interface IMediaViewerDialog
    {
        bool EnableUsage { get; set; }
        IMedia Media { get; set; }

        void UpdateView();
    }
}
