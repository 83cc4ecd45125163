/*
 * Contract for a control that displays one media item and its caption, reacts to selection and
 * settings changes, and can take focus.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;
using MyFamily.Shared.Interfaces;

namespace FTM.Media.Views
{
    public interface IMediaViewer
    {
        void Focus();

        void DisplayMediaObject( IMedia media, bool isRefresh = false );

        void DisplayImageCaption(IMedia media);

        void PreferencesChanged(SettingsChanged settingsInfo);

        void MediaSelected(IMedia media);

    }
}
