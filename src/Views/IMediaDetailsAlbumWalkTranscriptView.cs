/*
 * View contract that is refreshed on demand and told when program settings change.
 */
using FTM.UI.Common.ProgramSettingsInfoChanged;

namespace FTM.Media.Views
{
    public interface IMediaDetailsAlbumWalkTranscriptView
    {
        void UpdateView();
        void PreferencesChanged(SettingsChanged info);
    }
}
