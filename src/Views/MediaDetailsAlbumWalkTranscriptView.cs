/*
 * Shows and edits the dictated transcript of the selected album-walk spot and fills it by speech
 * dictation through System.Speech. The presenter, injected by CreateNew, holds the media, the spot
 * metadata and the tap file pool. The view copies the metadata's CitationText into the text box
 * and writes edits back through AlbumWalkUndoHelper when the box loses focus or after each
 * recognition. The speech engine is created only on the first Generate click, and the Generate and
 * Stop buttons swap visibility to show whether a recognition is running.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Speech.Recognition;
using System.Windows.Forms;
using FTM.Data.AlbumWalk;
using FTM.Shared;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library;
using MyFamily.Shared;
using FTM.UI.Common;
using System.Data.SqlTypes;

namespace FTM.Media.Views
{
	[ToolboxItem(false), SmartPart]
	public partial class MediaDetailsAlbumWalkTranscriptView : UserControl, IMediaDetailsAlbumWalkTranscriptView
	{
		private MediaDetailsAlbumWalkTranscriptViewPresenter _viewPresenter;
		/// <summary>
		/// Lazy, so the audio device and the recognizer are touched only when dictation is first
		/// requested.
		/// </summary>
		private readonly Lazy<SpeechRecognitionEngine> _recognizer;

		public bool UseThemeColors { get; set; } = true;
		/// <summary>
		/// Raised with the text box as sender each time its text changes.
		/// </summary>
		public event EventHandler TextChanged;

		public MediaDetailsAlbumWalkTranscriptView()
		{
			InitializeComponent();
			_recognizer = new Lazy<SpeechRecognitionEngine>(InitSpeechRecognizer);

			// Wire up the handler for the text box Text changed event
			_textBoxTranscript.TextChanged += _textBoxTranscript_TextChanged;
		}

		private void _textBoxTranscript_TextChanged(object sender, EventArgs e)
		{
			// Forward the TextChanged event
			TextChanged?.Invoke(sender, e);
		}

		[CreateNew]
		public MediaDetailsAlbumWalkTranscriptViewPresenter Presenter
		{
			set {
				_viewPresenter = value;
				// The view is attached before UpdateControlState, and the controls start enabled
				// only if a spot's metadata exists.
				_viewPresenter.View = this;
				// The guide and transcript fields should only be editable if the selected medide has
				// an album walk spot metadata object.
				UpdateControlState(_viewPresenter.Metadata != null);
			}
		}

		#region IMediaDetailsAlbumWalkTranscriptView Members

		/// <summary>
		/// With stored text "abc" and box "abd" the result is true; with no stored text, an empty
		/// box gives false and "x" gives true; a missing presenter or metadata counts as no stored
		/// text.
		/// </summary>
		public bool HasChanges => (_textBoxTranscript.Text != _viewPresenter?.Metadata?.CitationText && _viewPresenter?.Metadata?.CitationText != null)
							   || (_viewPresenter?.Metadata?.CitationText == null && !string.IsNullOrEmpty(_textBoxTranscript.Text));

		public IMedia MediaItem
		{
			get { return _viewPresenter.Media; }
			set { _viewPresenter.Media = value; }
		}

		public string SelectedSpotId
		{
			get { return _viewPresenter.Metadata?.Id; }
			// Setting looks the spot up through the presenter, which then refreshes this view.
			set { _viewPresenter.SetSelectedSpotId(value); }
		}

		public void UpdateView()
		{
			// Without spot metadata the controls are disabled and the box is cleared.
			if (_viewPresenter?.Metadata == null)
			{
				UpdateControlState(false);
				_textBoxTranscript.Text = string.Empty;
				return;
			}

			UpdateControlState(true);
			_textBoxTranscript.Text = _viewPresenter.Metadata.CitationText;
		}

		public void PreferencesChanged(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged info)
		{
			// toggle display for prefer light background setting
			if (info.HasFlag(FTM.UI.Common.ProgramSettingsInfoChanged.SettingsChanged.BackgroundColorTheme))
			{
				SetDisplayColors();
			}
		}
		#endregion

		protected override void OnLoad(EventArgs e)
		{
			// Colours are applied at load and again whenever the background theme setting changes.
			SetDisplayColors();
			base.OnLoad(e);
		}

		private void UpdateControlState(bool enabled)
		{
			_buttonGenerate.Enabled = enabled;
			_textBoxTranscript.Enabled = enabled;
		}

		private void SetDisplayColors()
		{
			Color color = UseThemeColors ? FTM.Shared.Settings.Default.ControlLightColor : Color.White;
			BackColor = color;
			_albumWalkSpotTranscriptPanel.BackColor = color;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Checked first so disposal never creates an engine only to dispose it.
				if (_recognizer.IsValueCreated)
				{
					_recognizer.Value.Dispose();
				}

				if (_viewPresenter != null)
				{
					_viewPresenter.Dispose();
					_viewPresenter = null;
				}

				if (components != null)
				{
					components.Dispose();
					components = null;
				}
			}
			
			base.Dispose(disposing);
		}

		private SpeechRecognitionEngine InitSpeechRecognizer()
		{
			// The culture is fixed to en-US, and input comes from the default audio device.
			var recognizer = new SpeechRecognitionEngine(new CultureInfo("en-US"));
			recognizer.LoadGrammar(new DictationGrammar()); // set up for general dictation

			recognizer.SpeechRecognized += OnSpeechRecognized;
			// A recognition that ends in silence or rejected speech raises no recognized event.
			recognizer.RecognizeCompleted += (s, e) => { _buttonStop.Visible = false; _buttonGenerate.Visible = true; };

			recognizer.SetInputToDefaultAudioDevice();

			return recognizer;
		}

		private void _buttonGenerate_Click(object sender, EventArgs e)
		{
			try
			{
				// only recognize the results of one recognition event
				_recognizer.Value.RecognizeAsync(RecognizeMode.Single);
				_buttonGenerate.Visible = false;
				_buttonStop.Visible = true;
			}
			catch (InvalidOperationException)
			{
				// The recognizer's thread may be busy adding transcribed text to the text field.
				// Ignore this exception and do nothing.
			}
		}

		private void OnSpeechRecognized(object sender, SpeechRecognizedEventArgs e)
		{
			// An empty result adds no text but still restores the buttons.
			if (!string.IsNullOrEmpty(e.Result.Text))
			{
				var currentText = _textBoxTranscript.Text;
				var index = currentText.Length;
				var newText = e.Result.Text;

				// For "Hello" followed by "world" the box becomes "Hello world", and the selection
				// starts at 5 and covers the 6 characters of " world"; after "Hello " no space is
				// added.
				if (currentText.Any() && !char.IsWhiteSpace(currentText.Last()))
				{
					// add a space to force a break between text from separate recognitions
					newText = " " + newText;
				}

				_textBoxTranscript.Text += newText;
				_textBoxTranscript.Select(index, newText.Length);

				// This is here to update the data the first time text recognition is done.
				UpdateTranscript();
			}

			_buttonStop.Visible = false;
			_buttonGenerate.Visible = true;
		}

		private void _buttonStop_Click(object sender, EventArgs e)
		{
			// Stop never creates the engine just to halt it.
			if (_recognizer.IsValueCreated)
			{
				_recognizer.Value.RecognizeAsyncStop();
			}

			_buttonStop.Visible = false;
			_buttonGenerate.Visible = true;
		}

		private void _textBoxTranscript_Leave(object sender, EventArgs e)
		{
			UpdateTranscript();
		}

		private void UpdateTranscript()
		{
			// Writes only when media is set and the text differs from the stored transcript.
			if (_viewPresenter?.Media == null || !HasChanges)
			{
				return;
			}

			AlbumWalkUndoHelper.ApplyAndRegisterTranscriptChange(
				_viewPresenter.AlbumWalkTapFilePool,
				_viewPresenter.Media,
				_viewPresenter.Metadata?.Id,
				_textBoxTranscript.Text);
		}
	}
}
