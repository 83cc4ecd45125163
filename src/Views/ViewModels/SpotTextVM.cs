/*
 * Holds the text shown beside a spot: a bounding box, two lines of text and a visibility flag,
 * each raising a change notification only when set to a new value. SetText builds both lines from
 * a sound item, and SetPosition moves the box's top-left corner. SetShowTextForATime shows or
 * hides the text and, when given a duration, reverts the flag once that time has passed.
 */
namespace FTM.Media.Views.ViewModels
{
    using System;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows;
    using FTM.Shared;
    using FTM.Shared.ViewModels;

    public class SpotTextVM : ViewModelBase
    {
        private double _textLeft;
        private double _textTop;
        private double _textWidth;
        private double _textHeight;

        private string _line1Text;
        private string _line2Text;
        private bool _showText;
       
        public double TextLeft
        {
            get
            {
                return _textLeft;
            }
            set
            {
                // A difference below Double.Epsilon is skipped. Any nonzero gap between two
                // doubles is at least that large, so only an identical value counts as unchanged,
                // and NaN always raises a notification. The other three box setters work the same
                // way.
                if (Math.Abs(_textLeft - value) < Double.Epsilon) return;
                _textLeft = value;
                RaisePropertyChanged(nameof(TextLeft));
            }
        }
        public double TextTop
        {
            get
            {
                return _textTop;
            }
            set
            {
                if (Math.Abs(_textTop - value) < Double.Epsilon) return;
                _textTop = value;
                RaisePropertyChanged(nameof(TextTop));
            }
        }
        public double TextWidth
        {
            get
            {
                return _textWidth;
            }
            set
            {
                if (Math.Abs(_textWidth - value) < Double.Epsilon) return;
                _textWidth = value;
                RaisePropertyChanged(nameof(TextWidth));

            }
        }
        public double TextHeight
        {
            get
            {
                return _textHeight;
            }
            set
            {
                if (Math.Abs(_textHeight - value) < Double.Epsilon) return;
                _textHeight = value;
                RaisePropertyChanged(nameof(TextHeight));

            }
        }

        public string Line1Text
        {
            get
            {
                return _line1Text;
            }
            set
            {
                if (_line1Text == value) return;
                _line1Text = value;
                RaisePropertyChanged(nameof(Line1Text));
            }
        }
        public string Line2Text
        {
            get
            {
                return _line2Text;
            }
            set
            {
                if (_line2Text == value) return;
                _line2Text = value;
                RaisePropertyChanged(nameof(Line2Text));

            }
        }
        public bool ShowText
        {
            get
            {
                return _showText;
            }
            set
            {
                if (_showText == value) return;
                _showText = value;
                RaisePropertyChanged(nameof(ShowText));
            }
        }

        /// <summary>
        /// Null or empty counts as not specified. So does any text equal to None, Unknown or
        /// Unreleated once both sides are lowered, so "UNKNOWN" also matches.
        /// </summary>
        private bool IsRelationNotSpecified(string relationText)
        {
            if (String.IsNullOrEmpty(relationText))
                return true;
            string relationLowerText = relationText.ToLower();
            return relationLowerText.Equals(GlobalStrings.None.ToLower()) ||
                   relationLowerText.Equals(GlobalStrings.Unknown.ToLower()) ||
                   relationLowerText.Equals(GlobalStrings.Unreleated.ToLower());
        }

        public void SetText(SoundItemVM soundItem)
        {
            // Null name parts join as empty strings, so a missing last name gives "Ann " with a
            // trailing space.
            Line1Text = soundItem.Name + " " + soundItem.LastName;
            // A nickname that is not blank wins. Otherwise the relation is used unless
            // IsRelationNotSpecified rejects it, which leaves the line empty; for example, no
            // nickname with relation "None" gives an empty second line.
            Line2Text = string.IsNullOrWhiteSpace(soundItem.NickName)
                ? IsRelationNotSpecified(soundItem.Relation) ? string.Empty : soundItem.Relation
                : soundItem.NickName; 

        }
        /// <summary>
        /// Only the top-left corner moves; width and height keep their values.
        /// </summary>
        public void SetPosition(Point textPosition)
        {

            TextLeft = textPosition.X;
            TextTop = textPosition.Y;
        }
        /// <summary>
        /// Callers cannot await this method; it returns to them at the first await.
        /// </summary>
        public async void SetShowTextForATime(bool isShow, int durationInMillis = -1, CancellationToken token = new CancellationToken())
        {

            ShowText = isShow;
            // The default of -1, or any lower value, sets the flag and returns with no revert.
            if (durationInMillis <= -1) return;
            try
            {

                // A zero duration completes at once, so the flag flips back right away.
                await Task.Delay(durationInMillis, token);
            }
            catch (Exception)
            {

          }
            finally
            {
                // Runs after the delay, after a cancellation, or after any other exception, which
                // is swallowed. So whenever a duration was given, the flag always ends opposite to
                // isShow.
                ShowText = !isShow;
            }

        }


        public SpotTextVM()
        {

        }

    }


}
