using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using TaldaTor.Shared.Interfaces;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;
using Microsoft.Practices.SmartClient.Library.Workspaces;
using FTM.Shared;
using FTM.Shared.Controls;
using FTM.Media.Views.Slideshow;
using FTM.Data.Sort;
using System.Threading;
using System.Threading.Tasks;

namespace FTM.Media.Views
{
	/// <summary>
	/// SlideshowDlg allows users to manage the slideshow creation process
	/// </summary>
	[ToolboxItem(false)]
	public partial class SlideShowDialog : UserControl, ISlideShow, ISmartPartInfoProvider
	{
		#region Slideshow steps

		/// <summary>
		/// Options tab
		/// </summary>
		private const int TabPageOptions = 0;

		/// <summary>
		/// Slide order tab
		/// </summary>
		private const int TabPageMedia = 1;

		/// <summary>
		/// Progress bar tab
		/// </summary>
		private const int TabPageProgress = 2;

		/// <summary>
		/// Complete tab
		/// </summary>
		private const int TabPageComplete = 3;

        private const int WorkerStatusReset = 0;

        private const int WorkerStatusEncode = 1;

        private const int WorkerStatusComplete = 2;

        #endregion

        #region Fields

        private SlideShowPresenter slidePresenter;

		private Dictionary<int, string> categoryMap;

		private bool valueChanging;

		private bool isUpdating;

        private Tuple<string, TimeSpan> _lastMedia;

        #endregion Fields

        #region SlidShowDialog Construction

        /// <summary>
        /// Initializes a new instance of the <see cref="SlideShowDialog"/> class.
        /// </summary>
		public SlideShowDialog()
		{
			InitializeComponent();
			MediaEncoder.IntilializeVideEdit();
		}

		#region SlideShowDialog Helper Methods

		/// <summary>
		/// Initializes the slideshow UI.
		/// </summary>
		/// <param name="provider">The media provider</param>
		public bool Initialize(IMediaProvider provider)
		{
			// Initialize the presenter
			if (slidePresenter.Initialize(provider)) {
				// Setup the title
				this.textBoxTitle.Text = slidePresenter.Options.Title;

				// Setup the caption checkbox
				this.comboBoxCaptions.SelectedIndex = 0;

				categoryMap = new Dictionary<int, string>();
				// Add all of the categories first
				foreach (string category in provider.DataService.GetCategories(CategoryType.Default))
					this.categoryMap.Add(this.comboBoxImages.Items.Add(string.Format(Properties.Resources.SlideshowCategoryFilter, category)), category);
				// Add the all images option
				this.categoryMap.Add(this.comboBoxImages.Items.Add(Properties.Resources.SlideshowAllCategories), Properties.Resources.SlideshowAllCategories);

				int selectedCategory = this.comboBoxImages.Items.Count - 1;
				if (provider is TreeMediaProvider)
				{
					for (int i = 0; i < this.categoryMap.Count; i++)
					{
						if (categoryMap[i] == provider.CurrentCategory)
						{
							selectedCategory = i;
							break;
						}
					}
				}

				bool enableOtherMedia = provider.EnableOtherMedia;
				checkBoxIncludeRelationshipMedia.Enabled = enableOtherMedia;
				checkBoxIncludeFactMedia.Enabled = enableOtherMedia;

				// Setup category dropdown with all entries
				this.comboBoxImages.SelectedIndex = selectedCategory;

				// Save these options since the movie sizes will be reset
				MovieSize movieSize = this.slidePresenter.Options.Size;

				// Get the movie dimensions using these new settings
				this.slidePresenter.Options.Size = MovieSize.Small;
				Size smallSize = this.slidePresenter.Options.GetMovieSize();

				this.slidePresenter.Options.Size = MovieSize.Large;
				Size largeSize = this.slidePresenter.Options.GetMovieSize();

				this.slidePresenter.Options.Size = movieSize;

				// Update the size entries
				this.comboBoxSize.Items.AddRange(new object[] 
                {
                    string.Format("{0} ({1} x {2})", Properties.Resources.SlideshowSizeSmall, smallSize.Width, smallSize.Height),
                    string.Format("{0} ({1} x {2})", Properties.Resources.SlideshowSizeLarge, largeSize.Width, largeSize.Height),
                });
				this.comboBoxSize.SelectedIndex = this.slidePresenter.Options.Size == MovieSize.Small ? 0 : 1;

				// Update the quality
				this.comboBoxQuality.Items.AddRange(new object[] 
                {
                    Properties.Resources.SlideshowQualityLow,
                    Properties.Resources.SlideshowQualityHigh
                });
				this.comboBoxQuality.SelectedIndex = this.slidePresenter.Options.Quality == MovieQuality.Low ? 0 : 1;

                // Update the "Add to Media?" text and disable it when the data cannot be written
                this.checkBoxAddMedia.Text = provider.AddMessage();
                this.checkBoxAddMedia.Enabled = !provider.DataService.IsReadOnly;
                
                this.numericUpDownDelay.Value = this.slidePresenter.Options.Delay / 1000;
				this.numericUpDownDelay2.Value = numericUpDownDelay.Value;

                //Load Slide Show tool icon images
                buttonMoveToFirst.Image = GlobalResources.Slide_MoveToFirst;
                buttonMoveBackward.Image = GlobalResources.Slide_MoveBackward;
                buttonMoveForward.Image = GlobalResources.Slide_MoveForward;
                buttonMoveToLast.Image = GlobalResources.Slide_MoveToLast;
                buttonRemove.Image = GlobalResources.Close_X_small;

                // Find and set the help
                helpProvider.HelpNamespace = Utils.GetHelpFilePath();

				// Set up initial font
				this.UpdateFont();

				return true;
			}

			return false;
		}

		#endregion

		#region ISmartPartInfoProvider Members

		public ISmartPartInfo GetSmartPartInfo(Type partType)
		{
			ISmartPartInfo info = null;

            if (partType.IsAssignableFrom(typeof(WindowSmartPartInfo)))
			{
					WindowSmartPartInfo windowInfo = new WindowSmartPartInfo();

					windowInfo.Modal = true;
					windowInfo.MinimizeBox = false;
					windowInfo.MaximizeBox = false;
					windowInfo.ControlBox = true;
					windowInfo.Keys["FormBorderStyle"] = FormBorderStyle.FixedDialog;
					windowInfo.Keys["FormStartPosition"] = FormStartPosition.CenterParent;
					windowInfo.Keys["ShowInTaskBar"] = false;
					windowInfo.Keys["CancelButton"] = this.buttonCancel;

					info = windowInfo;
			}
			else
			{
				info = Activator.CreateInstance(partType) as ISmartPartInfo;
			}

			info.Title = this.slidePresenter.Provider.SlideshowTitle;

			return info;
		}
		#endregion

		protected override bool ProcessCmdKey(ref Message message, Keys keys)
		{
			if (keys == Keys.Delete && !(Control.FromHandle(message.HWnd) is TextBoxBase))
			{
				buttonRemove_Click(null, null);
				return true;
			}
			else if (keys == Keys.F1)
			{
				buttonHelp_Click(null, null);
				return true;
			}
			return base.ProcessCmdKey(ref message, keys);
		}

		/// <summary>
		/// Releases all resources used by this <see cref="SlideShowDialog"/> class.
		/// </summary>
		/// <param name="disposing">Whether managed resources are released.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.slidePresenter != null)
				{
					this.slidePresenter.Dispose();
					this.slidePresenter = null;
				}

				if (this.components != null)
				{
					this.components.Dispose();
					this.components = null;
				}
			}

			base.Dispose(disposing);
		}
        /// <summary>
        /// Updates the options.
        /// </summary>
		private void UpdateOptions(bool update)
		{
			this.slidePresenter.Options.Audio = this.textBoxSoundFile.Text.Trim();
			this.slidePresenter.Options.Captions = (CaptionType)this.comboBoxCaptions.SelectedIndex;

			this.slidePresenter.Options.Delay = (int)(this.numericUpDownDelay.Value * 1000);
			this.slidePresenter.Options.Files = this.mediaListView.MediaCollection.ToList();
			this.slidePresenter.Options.Size = this.comboBoxSize.SelectedIndex == 0 ? MovieSize.Small : MovieSize.Large;
			this.slidePresenter.Options.Quality = this.comboBoxQuality.SelectedIndex == 0 ? MovieQuality.Low : MovieQuality.High;
			this.slidePresenter.Options.Output = this.textBoxTitle.Text.Trim();
			this.slidePresenter.Options.Title = this.textBoxTitle.Text.Trim();

			if (this.slidePresenter.Options.Captions != CaptionType.None && this.slidePresenter.Options.Font == null)
			{
				this.slidePresenter.Options.Font = this.Font;
				this.slidePresenter.Options.FontColor = Color.White;
			}

			if (update)
			{
				// Update the duration of the show
				TimeSpan duration = TimeSpan.FromMilliseconds(this.slidePresenter.Options.Files.Count * this.slidePresenter.Options.Delay);
				this.labelShowLength.Text = string.Format(Properties.Resources.SlideshowVideoDurationFormat,
					this.slidePresenter.Options.Files.Count, (int)duration.TotalMinutes, duration.Seconds);

				this.labelShowLength2.Text = this.labelShowLength.Text;

				bool hasAudio = this.slidePresenter.Options.HasAudio;
				if (hasAudio)
				{
					// Update the duration of the audio
                    // Check to see if the length of the media has changed, only calculate if it has.
                    if (_lastMedia != null && _lastMedia.Item1.Equals(textBoxSoundFile.Text, StringComparison.InvariantCultureIgnoreCase))
                    {
                        duration = _lastMedia.Item2;
                    }
                    else
                    {
                        duration = TimeSpan.FromMilliseconds(MediaEncoder.GetAudioLength(this.slidePresenter.Options, true));
                        _lastMedia = new Tuple<string, TimeSpan>(textBoxSoundFile.Text, duration);
                    }
					this.labelAudioLength.Text = string.Format(Properties.Resources.SlideshowAudioDurationFormat,
						1, (int)duration.TotalMinutes, duration.Seconds);
					this.labelAudioLength2.Text = this.labelAudioLength.Text;
				}
				this.labelAudioInfo.Visible = hasAudio;
				this.labelAudioInfo2.Visible = hasAudio;
				this.labelAudioLength.Visible = hasAudio;
				this.labelAudioLength2.Visible = hasAudio;
			}

			this.buttonNext.Enabled = this.slidePresenter.Options.Files.Count > 0;
		}

		/// <summary>
		/// Updates the font.
		/// </summary>
		private void UpdateFont()
		{
			// Update the label
			string style = this.fontDialog.Font.Style.ToString().ToLower();
			if (this.fontDialog.Font.Style == (FontStyle.Bold | FontStyle.Italic))
				style = (FontStyle.Bold.ToString() + " " + FontStyle.Italic.ToString()).ToLower();

			this.slidePresenter.Options.Font = fontDialog.Font;
			this.slidePresenter.Options.FontColor = fontDialog.Color;

			this.labelFont.Text = string.Format(Properties.Resources.SlideshowFontFormat, 
				fontDialog.Font.Size.ToString("00"), fontDialog.Font.Name, style, fontDialog.Color.Name.ToLower());
		}

		/// <summary>
		/// Toggles the media re-order.
		/// </summary>
		/// <param name="enabled">if set to <c>true</c> [enabled].</param>
		private void ToggleMediaReorder(bool enabled)
		{
			this.buttonMoveToFirst.Enabled = enabled;
			this.buttonMoveForward.Enabled = enabled;
			this.buttonMoveBackward.Enabled = enabled;
			this.buttonMoveToLast.Enabled = enabled;
			this.buttonRemove.Enabled = enabled;
		}

		/// <summary>
		/// Updates the state of the selected.
		/// </summary>
		private void UpdateSelectedState()
		{
			if (this.mediaListView.MediaCollection.Count > 0)
				this.mediaListView.SelectedItems = new List<IMedia>() { this.mediaListView.MediaCollection[0] };

			this.ToggleMediaReorder(this.mediaListView.SelectedItems.Count > 0);
		}

		/// <summary>
		/// Updates the delay.
		/// </summary>
		/// <param name="value">The value.</param>
		private void UpdateDelay(decimal value)
		{
			if (value > this.numericUpDownDelay.Maximum)
				value = this.numericUpDownDelay.Maximum;

			if (value < this.numericUpDownDelay.Minimum)
				value = this.numericUpDownDelay.Minimum;

			this.valueChanging = true;
			this.numericUpDownDelay.Value = this.numericUpDownDelay2.Value = value;
			this.numericUpDownDelay.Text = this.numericUpDownDelay2.Text = value.ToString();
			this.valueChanging = false;

			this.UpdateOptions(true);
		}

        /// <summary>
        /// Updates the list of media.
        /// </summary>
		private void UpdateMedia()
		{
			if (!this.isUpdating)
			{
				this.isUpdating = true;

                int index = this.comboBoxImages.SelectedIndex;
                if (index < 0)
                    index = this.comboBoxImages.Items.Count - 1;

                IEnumerable<IMedia> filteredMedia = slidePresenter.Provider.UpdateMedia(this.slidePresenter.Options, categoryMap[index]);
                MediaList mediaList = new MediaList(filteredMedia, new MediaComparerNoID());

                // See if we have any media that meets the filter
                if (mediaList.Count > 0)
                {
                    using (FtmMediaSortedFromList sortedMedia = new FtmMediaSortedFromList(mediaList))
                    {
                        mediaListView.InitializeView(sortedMedia, null).ContinueWith(_ =>
                        {
                            this.UpdateOptions(true);
                            this.isUpdating = false;
                        },
                        CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                    }
                }
                else
                {
                    // Clear controls
                    this.mediaListView.MediaCollection.Clear();
				
                    this.UpdateOptions(true);
                    this.isUpdating = false;
                }
            }
        }

        /// <summary>
        /// Verifies the options.
        /// </summary>
        /// <returns></returns>
		private bool VerifyOptions()
		{
			this.UpdateMedia();

			// Check to see if the output file already exists
			if (File.Exists(this.slidePresenter.Options.Output))
			{
				using (RenameFileDialog renameDialog = new RenameFileDialog(this.slidePresenter.Options.Output))
				{
					if (renameDialog.ShowDialog() == DialogResult.OK)
					{
						this.slidePresenter.Options.Output = renameDialog.FileName;
						this.textBoxTitle.Text = Path.GetFileNameWithoutExtension(this.slidePresenter.Options.Output);
					}
					else
					{
						return false;
					}
				}
			}

			if (!string.IsNullOrEmpty(this.textBoxSoundFile.Text) && !File.Exists(this.textBoxSoundFile.Text))
			{
				MessageBox.Show(this, string.Format(GlobalStrings.FileNotFoundWarning, this.textBoxSoundFile.Text),
					GlobalStrings.InvalidValue, MessageBoxButtons.OK, MessageBoxIcon.Error);

				this.textBoxSoundFile.ResetText();
				return false;
			}

			return true;
		}

		/// <summary>
		/// Verifies that there is adqueate space.
		/// </summary>
		/// <returns>Whether there is enough free space to create the slideshow</returns>
		private bool VerifySpace()
		{
			// Update the options
			this.UpdateOptions(false);

			return true;
		}

        /// <summary>
        /// Builds the movie.
        /// </summary>
        /// <returns>The next tab to selected</returns>
		private int BuildMovie()
		{
			int tab = TabPageComplete;

			this.Cursor = Cursors.WaitCursor;

			// Prepare the slides in the background
            this.backgroundWorker.RunWorkerAsync();

			// Wait for the worker thread to finish
            while (this.backgroundWorker.IsBusy)
			{
				Application.DoEvents();
			}

			// Call the encoder asynchronously
			MediaEncoder.Encode(this.slidePresenter.Options);

			// Keep busy waiting until the encoder completes
			while (MediaEncoder.IsBusy)
			{
				Application.DoEvents();
			}

			this.Cursor = Cursors.Default;

			// See if the movie was created
			if (this.slidePresenter.MovieCreated)
			{
				// Play the movie
				this.playerControl.Play(this.slidePresenter.Options);

				// Process the bad images, if necessary
				this.slidePresenter.ProcessBadImages();
			}
			else if(this.slidePresenter.TryAgain)
			{
				// Return to the slide order page
				tab = TabPageMedia;
			}
			else
			{
				// The user cancelled
				this.slidePresenter.SlideshowComplete(true);
			}

			return tab;
		}

		#region SlideShowDialog Events

		#region Base Controls

		/// <summary>
		/// Handles the SelectedIndexChanged event of the tabControl control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void tabControl_SelectedIndexChanged(object sender, EventArgs args)
		{
			switch (this.tabControl.SelectedIndex)
			{
				case TabPageOptions:
					this.buttonPrev.Visible = false;
					this.buttonNext.Enabled = true;
					this.buttonFinish.Visible = false;
					break;
				case TabPageProgress:
					this.buttonNext.Enabled = false;
					this.buttonPrev.Enabled = false;
					this.buttonHelp.Enabled = false;
					this.buttonFinish.Visible = false;
					break;
				case TabPageComplete:
					this.buttonPrev.Enabled = false;
					this.buttonHelp.Enabled = true;
					this.buttonFinish.Visible = true;
					this.buttonNext.Visible = false;
					break;
				default:
					this.buttonNext.Visible = true;
					this.buttonPrev.Visible = true;
					this.buttonHelp.Visible = true;
					this.UpdateSelectedState();
					this.buttonNext.Enabled = this.slidePresenter.Options.Files.Count > 0;
					break;
			}
		}

		/// <summary>
		/// Handler for the leave event of the title text box
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="args">Event arguments</param>
		private void textBoxTitle_Leave(object sender, EventArgs args)
		{
			if (this.slidePresenter != null)
			{
				if (!this.slidePresenter.ValidateFilename(this.textBoxTitle.Text.Trim(), false))
				{
					this.textBoxTitle.Text = this.slidePresenter.Options.Title;
				}

				this.buttonNext.Enabled = this.textBoxTitle.Text.Length > 0 && this.slidePresenter.Options.Files.Count > 0;
			}
		}

		/// <summary>
		/// Handles the KeyUp event of the textBoxTitle control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private void textBoxTitle_KeyUp(object sender, KeyEventArgs args)
		{
			if (args.KeyData == (Keys.Control | Keys.A))
			{
				this.textBoxTitle.SelectAll();
			}
		}

		/// <summary>
		/// Handler for the leave event of the soundtrack text box
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="args">Event arguments</param>
		private void textBoxSoundFile_Leave(object sender, EventArgs args)
		{
			string audioFile = this.textBoxSoundFile.Text.Trim();
			if (!string.IsNullOrEmpty(audioFile) && !this.slidePresenter.ValidateAuidoFile(audioFile))
			{
				this.textBoxSoundFile.ResetText();
			}
		}
        #endregion Base Controls

        #region Other Selection Control Events

        /// <summary>
        /// Handles the SelectedIndexChanged event of the comboBoxImages control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="args">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void comboBoxImages_SelectedIndexChanged(object sender, EventArgs args)
		{
			this.UpdateMedia();
		}

		/// <summary>
		/// Handles the CheckedChanged event of the checkBoxIncludeRelationshipMedia control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void checkBoxIncludeRelationshipMedia_CheckedChanged(object sender, EventArgs args)
		{
			slidePresenter.Options.IncludeRelationMedia = checkBoxIncludeRelationshipMedia.Checked;
			this.UpdateMedia();
		}

		/// <summary>
		/// Handles the CheckedChanged event of the checkBoxIncludeFactMedia control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void checkBoxIncludeFactMedia_CheckedChanged(object sender, EventArgs args)
		{
			slidePresenter.Options.IncludeFactMedia = checkBoxIncludeFactMedia.Checked;
			this.UpdateMedia();
		}

		/// <summary>
		/// Handles the SelectedIndexChanged event of the comboBoxCaptions control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void comboBoxCaptions_SelectedIndexChanged(object sender, EventArgs args)
		{
			this.labelFont.Enabled = this.buttonFont.Enabled = this.comboBoxCaptions.SelectedIndex > 0;
		}

		#endregion Other Selection Control Events

		#region Button Events

		/// <summary>
		/// Handles the Click event of the buttonFont control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonFont_Click(object sender, EventArgs args)
		{
			if (this.fontDialog.ShowDialog() == DialogResult.OK)
			{
				this.UpdateFont();
			}
		}

		/// <summary>
		/// Handler for the browse button 
		/// </summary>
		/// <param name="sender">Event sender</param>
		/// <param name="args">Event arguments</param>
		private void buttonBrowse_Click(object sender, EventArgs args)
		{
			this.openFileDialog.Title = Properties.Resources.SlideshowAudioTitle;
			this.openFileDialog.Filter = string.Format("{0} (*{1}; *{2})|*{1}; *{2}", Properties.Resources.SlideshowAudioFilter, ".mp3", ".wma");
			this.openFileDialog.FilterIndex = 0;

			// Present the open file dialog
			if (this.openFileDialog.ShowDialog(FTMApplicationContext.Instance.MainForm) == DialogResult.OK)
			{
				// Try to set the soundtrack
				if (this.slidePresenter.ValidateAuidoFile(this.openFileDialog.FileName))
				{
					// Set the soundtrack
					this.textBoxSoundFile.Text = this.openFileDialog.FileName;
					this.UpdateOptions(true);
				}
			}
		}

		/// <summary>
		/// Handles the Click event of the buttonHelp control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonHelp_Click(object sender, EventArgs args)
		{
			// Show the help dialog
			HelpUtility.ShowHelp(helpProvider.HelpNamespace, helpProvider.GetHelpNavigator(this), helpProvider.GetHelpKeyword(this));
		}

		/// <summary>
		/// Handles the Click event of the buttonPrev control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonPrev_Click(object sender, EventArgs args)
		{
			// Show the previous tab
			int tab = this.tabControl.SelectedIndex - 1;

			// If switching from the media selection tab, reset the so, if they come back, the list
			// will be freshly creatd
			bool reset = false;
			if (this.tabControl.SelectedIndex == TabPageMedia)
			{
				this.mediaListView.MediaCollection.Clear();
				reset = true;
			}

			if (tab >= 0)
			{
				this.tabControl.SelectTab(tab);
			}
			
			if (reset)
			{
				this.UpdateMedia();
			}
		}

		/// <summary>
		/// Handles the Click event of the buttonNext control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonNext_Click(object sender, EventArgs args)
		{
			// Always show a warning before continuing
			if (this.tabControl.SelectedIndex == TabPageOptions)
			{
				// Execute special checks on the first tab before proceeding
				if (!this.VerifyOptions())
				{
					return;
				}
			}
			else if (this.tabControl.SelectedIndex == TabPageMedia)
			{
				// Execute special checks on the second tab before proceeding
				if (!this.VerifySpace())
				{
					return;
				}
			}

			int tab = this.tabControl.SelectedIndex + 1;
			if (tab <= this.tabControl.TabCount)
			{
				this.tabControl.SelectTab(tab);
			}

			// Create the movie
			if (this.tabControl.SelectedIndex == TabPageProgress)
			{
				tab = this.BuildMovie();
				this.tabControl.SelectTab(tab);
			}
		}

		/// <summary>
		/// Handles the Click event of the buttonFinish control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonFinish_Click(object sender, EventArgs args)
		{
			bool preserve = false;

			// Play the slideshow if requested
			if (checkBoxLaunchPlayer.Checked == true)
			{
				slidePresenter.PlaySlideshow();
			}

			// Copy the movie out to a different file
			if (!this.checkBoxAddMedia.Checked)
			{
				this.saveFileDialog.Title = Properties.Resources.AddMediaSaveMovieTitle;
				this.saveFileDialog.DefaultExt = Properties.Resources.AddMediaSaveMovieExtension;
				this.saveFileDialog.FileName = Path.GetFileName(this.slidePresenter.Options.Output);

				if (this.saveFileDialog.ShowDialog() == DialogResult.OK)
				{
					this.slidePresenter.CopyMovie(saveFileDialog.FileName);
				}
				else
				{
					// So the encoded movie doesn't get deleted if the user chose the keep the movie
					preserve = true;
				}
			}

			this.slidePresenter.SlideshowComplete(preserve);

			this.MovieCreated = !preserve;
		}

		/// <summary>
		/// Handles the Click event of the buttonCancel control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonCancel_Click(object sender, EventArgs args)
		{
			if (this.backgroundWorker.IsBusy)
			{
				this.backgroundWorker.CancelAsync();
			}

			this.slidePresenter.SlideshowComplete(true);
		}

		#endregion Button Events

		#region List Events

		/// <summary>
		/// Handles the SelectedItemsChanged event of the mediaListView control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="args">The <see cref="MediaEventArgs"/> instance containing the event data.</param>
		private void mediaListView_SelectedMediaChanged(object sender, MediaEventArgs args)
		{
			this.ToggleMediaReorder(args.HasMedia);
		}

		#endregion List Events

		#region Reorder Button Events

		/// <summary>
		/// Handles the Click event of the buttonMoveToFirst control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonMoveToFirst_Click(object sender, EventArgs args)
		{
			this.mediaListView.MoveItemsFirst();
		}

		/// <summary>
		/// Handles the Click event of the buttonMoveForward control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonMoveForward_Click(object sender, EventArgs args)
		{
			this.mediaListView.MoveItemsUp();
		}

		/// <summary>
		/// Handles the Click event of the buttonMoveBackward control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonMoveBackward_Click(object sender, EventArgs args)
		{
			this.mediaListView.MoveItemsDown();
		}

		/// <summary>
		/// Handles the Click event of the buttonMoveToLast control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonMoveToLast_Click(object sender, EventArgs args)
		{
			this.mediaListView.MoveItemsLast();
		}

		/// <summary>
		/// Handles the Click event of the buttonRemove control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void buttonRemove_Click(object sender, EventArgs args)
		{
			this.mediaListView.RemoveItems();
			this.slidePresenter.Options.Files = this.mediaListView.MediaCollection.ToList();
			this.buttonNext.Enabled = this.slidePresenter.Options.Files.Count > 0;
			this.UpdateOptions(true);
		}

		#endregion Reorder Button Events

		#region NumericUpDown Events
		/// <summary>
		/// Handles the ValueChanged event of the numericUpDownDelay control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void numericUpDownDelay_ValueChanged(object sender, EventArgs args)
		{
			// Only update if the value isn't being updated by the other NumericUpDown control
			if (!this.valueChanging)
			{
				// Can't get the text that is entered directly, so we have to wait a bit before
				// updating the form elements
				UpdateDelay((this.tabControl.SelectedIndex == TabPageOptions ? this.numericUpDownDelay : this.numericUpDownDelay2).Value);
			}
		}

		/// <summary>
		/// Handles the KeyDown event of the numericUpDownDelay control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="args">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private void numericUpDownDelay_KeyDown(object sender, KeyEventArgs args)
		{
			// Wait for the timer to fire before updating the UI
			this.timerDelay.Enabled = true;
		}

		/// <summary>
		/// Handles the Tick event of the timerDelay control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void timerDelay_Tick(object sender, EventArgs args)
		{
			// No need to wait
			this.timerDelay.Enabled = false;

			NumericUpDown control = (this.tabControl.SelectedIndex == TabPageOptions ? this.numericUpDownDelay : this.numericUpDownDelay2);

			// Parse out the number
			decimal parsedValue = control.Minimum;
			try
			{
				parsedValue = decimal.Parse(control.Text);
			}
			catch
			{
				control.Text = parsedValue.ToString();
			}

			// Update the duration label
			UpdateDelay(parsedValue);
		}

		#endregion NumericUpDown Events

		/// <summary>
		/// Handles the KeyDown event of the comboBoxCaptions control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="args">The <see cref="KeyEventArgs"/> instance containing the event data.</param>
		private void comboBox_KeyDown(object sender, KeyEventArgs args)
		{
			// Suppress the ESCAPE key since it causes odd behavior
			args.SuppressKeyPress = args.KeyCode == Keys.Escape;
		}

		#region backgroundWorker Events

		/// <summary>
		/// Handles the DoWork event of the backgroundWorker control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs args)
		{
			this.slidePresenter.CreateSlideshow(this.backgroundWorker);
			args.Cancel = this.backgroundWorker.CancellationPending;
		}

		/// <summary>
		/// Handles the ProgressChanged event of the backgroundWorker control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs args)
		{
			// Only show the progress bar once.
			if (!this.progressBar.Visible)
			{
				this.progressBar.Visible = true;
			}
			if (args.ProgressPercentage == WorkerStatusReset)
			{
				this.labelAction.Text = args.UserState.ToString();
				this.progressBar.Visible = false;
			}
            //if percentage is = 1 go through for current photo 
			else if (args.ProgressPercentage == WorkerStatusEncode)
			{
                // Make the progress bar act continous when we're creating media
				if (this.progressBar.Style != ProgressBarStyle.Continuous)
				{
					this.progressBar.Style = ProgressBarStyle.Continuous;
					this.progressBar.Maximum = this.slidePresenter.Options.Files.Count;
					this.progressBar.Minimum = 0;
					this.progressBar.Step = 1;
				}
				this.progressBar.PerformStep();
				this.labelStatus.Text = args.UserState.ToString();
			}
            else
			{
				// Make the progress bar act like a marquee when we're indexing
				if (this.progressBar.Style != ProgressBarStyle.Marquee)
				{
					this.progressBar.Style = ProgressBarStyle.Marquee;
				}

				this.labelStatus.Text = args.UserState.ToString();
			}
		}

		/// <summary>
		/// Handles the RunWorkerCompleted event of the backgroundWorker control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs args)
		{
			if (args.Error != null)
			{
				this.slidePresenter.ProcessError(args.Error);
			}
		}

		#endregion backgroundWorker Events

		#endregion SliewShowDialog Events

		#region SlideShowDialog Properties

		/// <summary>
		/// Sets the presenter.
		/// </summary>
		/// <value>The presenter.</value>
		[CreateNew]
		public SlideShowPresenter Presenter
		{
			set
			{
				this.slidePresenter = value;
				this.slidePresenter.View = this;
				this.slidePresenter.WorkItem.Items.Add(this.mediaListView);
			}
		}

		/// <summary>
		/// Gets the movie path.
		/// </summary>
		/// <value>The movie path.</value>
		public string MoviePath
		{
			get 
			{
				if (this.slidePresenter.Options.HasOutput)
				{
                    return this.slidePresenter.Options.Output;
				}

				return string.Empty;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the movie was successfully created.
		/// </summary>
		/// <value>
		///   <c>true</c> if the movie was created; otherwise, <c>false</c>.
		/// </value>
		public bool MovieCreated
		{
			get;
            private set;
        }
        #endregion SlideShowDialog Properties

        #endregion SlideShowDialog Construction
    }
}
