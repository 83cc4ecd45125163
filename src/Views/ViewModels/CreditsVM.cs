/*
 * Shows the album creator's name for a set time. ShowCredits copies the name into CreatorText,
 * raises IsShowCredits, waits, then lowers it again. Both properties raise a change notification
 * only when their value actually changes.
 */
namespace FTM.Media.Views.ViewModels
{
    using FTM.Shared.AlbumWalk.Interfaces;
    using FTM.Shared.ViewModels;
    using System.Threading;
    using System.Threading.Tasks;

    public class CreditsVM : ViewModelBase
    {
        private string _creatorText;
        private bool _isShowCredits;

        public string CreatorText
        {
            get
            {
                return _creatorText;
            }
            set
            {
                if (_creatorText == value) return;
                _creatorText = value;
                RaisePropertyChanged(nameof(CreatorText));
            }
        }
        public bool IsShowCredits
        {
            get
            {
                return _isShowCredits;
            }
            set
            {
                if (_isShowCredits == value) return;
                _isShowCredits = value;
                RaisePropertyChanged(nameof(IsShowCredits));
            }
        }
        public async Task ShowCredits(IAWCreator creator, int delayInMiliseconds, CancellationToken token)
        {
            CreatorText = creator?.CreatorName;
            // A null creator or a blank name returns here without touching IsShowCredits, so
            // nothing is shown.
            if (string.IsNullOrWhiteSpace(CreatorText)) return;
            IsShowCredits = true;
            try
            {

                await Task.Delay(delayInMiliseconds, token);
            }
            catch (TaskCanceledException)
            {
   

            }
                       // This runs after the delay ends or after a cancellation, so the credits
                       // are always hidden again. CreatorText keeps its last value.
                       IsShowCredits = false;

        }
    }
}
