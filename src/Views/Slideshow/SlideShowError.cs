/*
 * Exception that carries the ErrorType of a slideshow failure and shows the matching message box
 * for it.
 */
namespace FTM.Media.Views.Slideshow {
    using System;
    using System.Diagnostics;
    using System.Windows.Forms;

    using FTM.Media.Properties;

    internal class SlideShowError : Exception {
        #region ErrorType Error
        internal ErrorType Error { get; private set; }
        #endregion

        /// <summary>
        /// Uses the enum member's name as the message, for example FileTooBig.
        /// </summary>
        internal SlideShowError(ErrorType type)
            : this(type, Enum.GetName(typeof(ErrorType), type)) {
        }

        internal SlideShowError(ErrorType type, string message)
            : this(type, null, message) {
        }

        /// <summary>
        /// Wraps an inner exception without giving a message of its own.
        /// </summary>
        internal SlideShowError(ErrorType type, Exception exception)
            : this(type, exception, string.Empty) {
        }

        internal SlideShowError(ErrorType type, Exception exception, string message)
            : base(message, exception) {
            this.Error = type;
        }

        /// <summary>
        /// The default is a generic error box with OK. FileTooBig asks a Yes/No question, so the
        /// caller can branch on the returned DialogResult. LowDiskSpace shows OK with a warning
        /// icon.
        /// </summary>
        internal DialogResult ShowMessageForError() {
            var buttons = MessageBoxButtons.OK;
            var icon = MessageBoxIcon.Error;
            var title = Resources.SlideshowErrorTitle;
            var message = Resources.SlideshowError;

            if (this.Error == ErrorType.FileTooBig) {
                title = Resources.SlideshowTooBigTitle;
                message = Resources.SlideshowTooBig;
                buttons = MessageBoxButtons.YesNo;
                icon = MessageBoxIcon.Question;
            } else if (this.Error == ErrorType.LowDiskSpace) {
                title = Resources.SlideshowLowDiskSpaceTitle;
                message = Resources.SlideshowLowDiskSpace;
                buttons = MessageBoxButtons.OK;
                icon = MessageBoxIcon.Warning;
            }

            // The exception's own message is appended below the localized text only while a
            // debugger is attached.
            if (!string.IsNullOrEmpty(this.Message) && Debugger.IsAttached) {
                message = string.Format("{0}\n\n{1}", message, this.Message);
            }

            return MessageBox.Show(message, title, buttons, icon);
        }
    }
}
