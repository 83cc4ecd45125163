/*
 * Fixes the media of a list of citations once the dialog is shown. Back on the UI thread, it asks
 * the presenter for one download endpoint per distinct valid PID, then starts a BackgroundWorker.
 * For each citation, the worker downloads an image, swaps in an identical file already in the
 * media directory when there is one, and attaches the result through the presenter. Control runs
 * from Shown to FixScrewedUpMedia, through an awaited endpoint lookup, then RunWorkerAsync,
 * DoWork, ProgressChanged and RunWorkerCompleted, which closes the dialog. The worker and UI share
 * _currentPosition and _cancelled. Citations must be assigned before the dialog is shown, because
 * the Shown handler reads it at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Linq;
using System.IO;
using System.Drawing.Imaging;
using System.Threading;
using System.Net;
using System.Xml;
using Microsoft.Practices.CompositeUI.SmartParts;
using TaldaTor.Shared.Interfaces;
using TaldaTor.Shared;
using TaldaTor.Shared.LocationConfiguration;
using FTM.Shared;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.SmartClient.Library;
using Microsoft.Practices.ObjectBuilder;

using FTM.Services;
using FTM.Shared.Controls;
using FTM.Shared.Controls.ImageProcessing;
using ImageUtils = FTM.Shared.Controls.ImageProcessing.ImageUtils;
using FTM.Data;
using TaldaTor.Shared.Data;
using WebServiceProxies.API3.ServiceProvider;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Sync.ATM3.Model;
using TXTextControl;

namespace FTM.Media.Views
{
    [SmartPart]
    public partial class FixMediaDialog : Form, IFixMediaDialog, DownloadMediaServiceProvider
    {
        /// <summary>
        /// One downloader serves every citation. Its ProgressChanged drives the per-file bar, and
        /// DoWork resets its ServiceProvider for each citation.
        /// </summary>
        private readonly DownloadMediaHelper _downloader;

        public FixMediaDialog()
            : base()
        {
            InitializeComponent();
            _downloader = new DownloadMediaHelper();
            _downloader.ProgressChanged += _downloader_ProgressChanged;
        }

        /// <summary>
        /// Raised on the worker thread while DownloadImage runs. A report of exactly 100 switches
        /// the status to the formatting text; any other value shows the downloading text. The label
        /// change goes through BeginInvoke because controls may only be touched on the UI thread.
        /// </summary>
        void _downloader_ProgressChanged(object sender, EventArgs<int> e)
        {
            UpdateCurrentFileProgress(e.Data);

            string msg = e.Data == 100 ? GlobalStrings.FormattingImage : GlobalStrings.DownloadingImage;
            this.BeginInvoke(new Action<string>(UpdateStatus), msg);
        }

        /// <summary>
        /// Called off the UI thread, it queues the update with BeginInvoke and returns without
        /// waiting for it.
        /// </summary>
        public void UpdateCurrentFileProgress(int percent)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<int>(InnerUpdateCurrentFileProgress), percent);
                return;
            }
            InnerUpdateCurrentFileProgress(percent);
        }

        /// <summary>
        /// The total bar gives each citation 10 units, so it shows finished citations times 10 plus
        /// a tenth of the current file. For example, _currentPosition 3 and percent 57 give 30 + 5
        /// = 35, out of a Maximum of Citations.Count * 10. Both values are clamped to Maximum, and
        /// any exception from setting them is swallowed here.
        /// </summary>
        private void InnerUpdateCurrentFileProgress(int percent)
        {
            try
            {
                progressBarCurrentFile.Value = Math.Min(progressBarCurrentFile.Maximum, percent);
                progressBarTotal.Value = Math.Min(progressBarTotal.Maximum, _currentPosition*10 + percent/10);
            }
            catch (Exception)
            {
            }
        }

        private FixMediaDialogPresenter _presenter;
        /// <summary>
        /// The injected presenter gets this dialog as its view. The media directory is created
        /// here, so the downloads and the Directory.GetFiles call in DoWork find an existing
        /// folder.
        /// </summary>
        [CreateNew]
        public FixMediaDialogPresenter Presenter
        {
            set
            {
                _presenter = value;
                _presenter.View = this;
                if (!Directory.Exists(_presenter.DataService.MediaDirectory))
                {
                    Directory.CreateDirectory(_presenter.DataService.MediaDirectory);
                }
            }
        }

        /// <summary>
        /// Only outside code can set this. The UI thread and the worker thread both read it, and it
        /// is indexed by position in InnerChangeTexts.
        /// </summary>
        public List<ICitation> Citations
        {
            private get;
            set;
        }

        /// <summary>
        /// Set on the UI thread by Cancel. DoWork polls it before each citation and again after
        /// each download.
        /// </summary>
        private bool _cancelled = false;
        public void FixScrewedUpMedia()
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(innerFixScrewedUpMedia));
                return;
            }
            innerFixScrewedUpMedia();
        }

        /// <summary>
        /// Runs on the UI thread; the awaited lookup resumes on the UI thread, so controls are
        /// touched directly afterwards. Each early exit closes the dialog with a message and never
        /// starts the worker. labelMediaCountMessage's designer text serves as a format string, and
        /// the citation count fills its first placeholder.
        /// </summary>
        private async void innerFixScrewedUpMedia()
        {
            ChangeTexts(0);

            progressBarTotal.Maximum = Citations.Count * 10;
            labelRemaining.Text = Citations.Count.ToString();

            labelMediaCountMessage.Text = String.Format(labelMediaCountMessage.Text, Citations.Count);

            // Only valid PIDs are kept, without duplicates. The order of this list is the order
            // GetUrlsChunked answers in, slot by slot.
            List<string> pidList = (from cit in Citations where cit.PID.IsValid select cit.PID.ToString()).Distinct().ToList();
            if (pidList.Count() <= 0)
            {
                CloseDialog(GlobalStrings.NoImagesToDownload);
                return;
            }

            labelCurrentOperation.Text = GlobalStrings.AnalyzingMedia;
            progressBarCurrentFile.Style = ProgressBarStyle.Marquee;
            // The lookup blocks for up to 30 seconds per chunk, so it runs on the thread pool
            // while the marquee animates. The dialog may have been closed during the wait, hence
            // the IsDisposed check.
            Endpoint[] urls = await System.Threading.Tasks.Task.Run(() => _presenter.GetUrlsChunked(pidList.ToList()));
            if (IsDisposed)
            {
                return;
            }
            progressBarCurrentFile.Style = ProgressBarStyle.Continuous;
            

            if (urls == null || urls.Length == 0)
            {
                // Did not receive any URLS
                CloseDialog(GlobalStrings.NoImagesToDownload);
                return;
            }

            // A single null slot means the only PID got no endpoint.
            if (urls.Length == 1 && urls[0] == null)
            {
                // Did not receive any URLS
                CloseDialog(GlobalStrings.NoImagesToDownload);
                return;
            }

            pidList = pidList.ToList();
            
            // urls[i] belongs to pidList[i], because GetUrlsChunked returns exactly one slot per
            // PID in input order. Null slots are skipped. For example, PIDs [A, B, C] with urls
            // [e1, null, e3] give {A: e1, C: e3}.
            Dictionary<string, Endpoint> linkTable = new Dictionary<string,Endpoint>();
            for (int i = 0; i < urls.Length; i++)
            {
                string pid = pidList[i];
                Endpoint url = urls[i];
                if (!linkTable.ContainsKey(pid) && url != null)
                {
                    linkTable.Add(pid, url);
                }
            }

            if (linkTable.Count == 0)
            {
                // Did not receive any URLS
                CloseDialog(GlobalStrings.NoImagesToDownload);
                return;
            }

            // The table goes to DoWork as its argument, and DoWork runs on a pool thread.
            backgroundWorker1.RunWorkerAsync(linkTable);

        }

        void UpdateStatus(string msg)
        {
            labelCurrentOperation.Text = msg;
        }

        public void ChangeTexts(int position)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<int>(InnerChangeTexts), position);
                return;
            }
            InnerChangeTexts(position);
        }

        /// <summary>
        /// position counts finished citations. While it is below Count, the next citation's text is
        /// shown with its RTF stripped. For example, with 4 citations and position 1, the dialog
        /// shows 3 remaining and the total bar at 10 of 40.
        /// </summary>
        private void InnerChangeTexts(int position)
        {
            if (position < Citations.Count)
            {
                labelMediaItemName.Text = RtfUtils.RtfToText(Citations[position].ToString(), true);
            }

            labelRemaining.Text = (Citations.Count - position).ToString();

            progressBarTotal.Value = Math.Min(progressBarTotal.Maximum, position*10);
        }

        /// <summary>
        /// The number of citations processed so far, whether attached or skipped. The worker writes
        /// it, and the UI thread reads it in the progress handlers.
        /// </summary>
        private int _currentPosition;
        /// <summary>
        /// Walks every citation in order, not only the ones in linkTable, inside the presenter's
        /// batch context, which is disposed on every exit from the loop. Each pass ends by bumping
        /// _currentPosition and reporting progress, or by returning on cancel.
        /// </summary>
        void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            using (_presenter.GetBatchContext())
            {
                Dictionary<string, Endpoint> linkTable = e.Argument as Dictionary<string, Endpoint>;
                if (linkTable == null || linkTable.Count == 0)
                {
                    return;
                }

                // Handles redundant PIDs
                Dictionary<string, string> sameMediaLookup = new Dictionary<string,string>();

		        // sameMediaLookup maps an endpoint location to the file already used for it.
		        // Citations that resolve to the same location therefore share one download.
		        foreach (ICitation cit in Citations)
		        {
                    if (_cancelled)
                    {
                        return;
                    }
                    string path = _presenter.SetupMediaPath(cit);
                    Endpoint url = null;
                    if (cit.PID.IsValid && linkTable.ContainsKey(cit.PID.ToString()))
                    {
                        url = linkTable[cit.PID.ToString()];
                    }
                    else
                    {
                        // A citation with no valid PID, or with no endpoint, still counts as
                        // processed. The percentage passed on is _currentPosition /
                        // linkTable.Count * 100, but backgroundWorker1_ProgressChanged ignores it
                        // and reads _currentPosition itself.
                        _currentPosition++;
                        backgroundWorker1.ReportProgress((int)((_currentPosition / (float)linkTable.Count) * 100.0));
                        continue;
                    }

                    // Reset for each citation, so a plain endpoint downloads without this dialog
                    // as service provider.
                    _downloader.ServiceProvider = null;
                    
                    // A location containing a colon is looked up as a GID through the
                    // search-records service. The first record with any image id supplies the id,
                    // and a GET media URL is built from it with the original endpoint's Method.
                    // This dialog, which implements DownloadMediaServiceProvider, then becomes the
                    // downloader's service provider. A lookup with no image id, or one that
                    // throws, leaves an empty endpoint, which the next check skips.
                    if (url.Location.Contains(":"))
                    {
                        // Try to do something smart
                        try
                        {
                            GetSearchRecordsProvider provider = new GetSearchRecordsProvider();
                            provider.AddGid(url.Location);
                            string response = provider.SendRequest();
                            RecordsResponse rr = null;
                            if (response != null)
                            {
                                rr = JsonConvert.DeserializeObject<RecordsResponse>(response);
                            }
                            Record r = rr?.RecordView?.Records?.Where(x => x.ImageIds.Any()).FirstOrDefault();
                            string imageId = r?.ImageIds?.FirstOrDefault();
                            if (!string.IsNullOrWhiteSpace(imageId))
                            {
                                url = new Endpoint(LocationProvider.Current.GetGetMediaURL(url.Method, r.ImageIds.FirstOrDefault()).AbsoluteUri, "GET", "image/unprocessed");
                                _downloader.ServiceProvider = this;
                            }
                            else
                            {
                                url = new Endpoint(string.Empty, string.Empty, string.Empty);
                                _downloader.ServiceProvider = null;
                            }
                        }
                        catch (Exception)
                        {
                            url = new Endpoint(string.Empty, string.Empty, string.Empty);
                            _downloader.ServiceProvider = null;
                        }
                    }

                    // An empty location means nothing can be downloaded. With a single citation
                    // the user sees a message box; otherwise the citation goes to the presenter's
                    // log file.
                    if (string.IsNullOrEmpty(url.Location))
                    {
                        //Could not get URL of image to download. Log the error and skip it
                        if (Citations.Count == 1)
                        {
                            MessageBox.Show(GlobalStrings.NoImageFoundForThisCitation, GlobalStrings.NoImageFound);
                        }
                        else
                        {
                            _presenter.Logger.AddLine(cit);
                        }

                        _currentPosition++;
                        backgroundWorker1.ReportProgress((int)((_currentPosition / (float)linkTable.Count) * 100.0));
                        continue;
                    }

                    string imageFile = "";
                    // A location already fetched in this run reuses its file, with no second
                    // download.
                    if (sameMediaLookup.ContainsKey(url.Location))
                    {
                        imageFile = sameMediaLookup[url.Location];
                    }
                    else
                    {
                        // Files whose names start with the target path's base name are listed
                        // before the download. The new file is then checked against each with
                        // FileUtils.FileCompare; on the first match the download is deleted and
                        // the existing file is used instead.
                        string[] sameMediaFiles = Directory.GetFiles(_presenter.DataService.MediaDirectory, Path.GetFileNameWithoutExtension(path) + "*.*");

                        imageFile = _downloader.DownloadImage(url, path, _presenter.LocatorService);

                        // Delete the downloaded file if it is duplicated
                        foreach (var sameMedia in sameMediaFiles)
                        {
                            if (FileUtils.FileCompare(sameMedia, imageFile))
                            {
                                FileUtils.Delete(imageFile);
                                imageFile = sameMedia;
                                break;
                            }
                        }

                        // Reached only when the key is absent, so Add cannot meet a duplicate.
                        sameMediaLookup.Add(url.Location, imageFile);
                    }

                    // Checked again after the download, which can be long, so a cancel pressed
                    // meanwhile stops before anything is attached.
                    if (_cancelled)
                    {
                        return;
                    }
                    // The status text is marshalled to the UI thread, while CreateMediaItem runs
                    // here on the worker thread inside the batch context.
                    this.BeginInvoke(new Action<string>(UpdateStatus), GlobalStrings.AttachingImageToCitation);
                    _presenter.CreateMediaItem(imageFile, cit);

                    _currentPosition++;

                    backgroundWorker1.ReportProgress((int)((_currentPosition / (float)linkTable.Count) * 100.0));
                }
            } //using
        } //backgroundworker1_dowork

        /// <summary>
        /// The DownloadMediaServiceProvider member. It fetches the given URL through
        /// GetMediaByURLProvider and hands the response and its stream to action.
        /// </summary>
        public void FetchMediaAtURL(string url, Action<HttpWebResponse, Stream> action)
        {
            GetMediaByURLProvider provider = new GetMediaByURLProvider(url);
            provider.FetchMediaWithAction(action);
        }
        /// <summary>
        /// Runs on the UI thread and redraws from _currentPosition rather than from
        /// e.ProgressPercentage.
        /// </summary>
        void backgroundWorker1_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            ChangeTexts(_currentPosition);
        }

        /// <summary>
        /// Runs on the UI thread once DoWork ends, whether the loop finished, returned on cancel or
        /// threw. An error gives Abort and shows its message. Otherwise the result is Cancel if the
        /// user cancelled, or OK.
        /// </summary>
        void backgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null && !IsDisposed)
            {
                this.DialogResult = DialogResult.Abort;
                CloseDialog(e.Error.Message);
                return;
            }
            this.DialogResult = _cancelled ? DialogResult.Cancel : DialogResult.OK;

            CloseDialog("");
            return;

        }

        /// <summary>
        /// An empty message closes without a prompt. Off the UI thread, the close is queued with
        /// BeginInvoke.
        /// </summary>
        public void CloseDialog(string message = "")
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action<string>(InnerCloseDialog), message);
                return;
            }
            InnerCloseDialog(message);
        }

        /// <summary>
        /// A non-empty message is shown in a warning box, and the dialog closes after the user
        /// dismisses it.
        /// </summary>
        public void InnerCloseDialog(string message = "")
        {
            if (string.IsNullOrEmpty(message))
            {
                this.Close();
            }
            else
            {
                MessageBox.Show(message, GlobalStrings.Warning);
                this.Close();
            }
        }

        /// <summary>
        /// Only raises flags. DoWork polls _cancelled rather than CancellationPending, and the
        /// dialog stays open until RunWorkerCompleted closes it.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _cancelled = true;
            _downloader.Cancelling = true;
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// Wired to Shown rather than Load, so the work starts only once the form is visible.
        /// </summary>
        private void FixMediaDialog_Load(object sender, EventArgs e)
        {
            FixScrewedUpMedia();
        }

        /// <summary>
        /// Also disposes the presenter, which closes its log file if one was opened.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (_presenter != null)
            {
                _presenter.Dispose();
            }
            base.Dispose(disposing);
        }

    }

    /// <summary>
    /// Supplies the dialog with endpoint lookups, media file paths, media records and the failure
    /// log. Its services come from the injected data service and the WorkItem.
    /// </summary>
    public class FixMediaDialogPresenter : Presenter<IFixMediaDialog>
    {
        MediaFixLogger _logger;

        IDataService _dataManager;
        [ServiceDependency]
        public IDataService DataService
        {
            get { return _dataManager; }

            set
            {
                _dataManager = (IDataService) value;
                
            }
        }

        /// <summary>
        /// Serializes the PID array with XmlSerializer into XML without a declaration and returns
        /// it as UTF-8 bytes. The writer is flushed before the stream is rewound, so the reader
        /// sees the whole output.
        /// </summary>
        private static byte[] EncodePidList(string[] pidList)
        {

            XmlSerializer serializer = new XmlSerializer(typeof(string[]));

            MemoryStream memStream = new MemoryStream();

            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = true;

            XmlWriter writer = XmlWriter.Create(memStream, settings);
            serializer.Serialize(writer, pidList);
            writer.Flush();
            memStream.Seek(0, SeekOrigin.Begin);
            StreamReader readerStream = new StreamReader(memStream);
            string request = readerStream.ReadToEnd();
            writer.Close();
            readerStream.Close();
            return System.Text.Encoding.UTF8.GetBytes(request);
        }

        /// <summary>
        /// Blocks the calling thread until the locator callback fires or 30 seconds pass. A failed
        /// call or a timeout returns null.
        /// </summary>
        private Endpoint[] GetUrls(List<string> pidList)
        {
            var pl = EncodePidList(pidList.ToArray());
            ManualResetEvent wait = new ManualResetEvent(false);
            Endpoint[] results = null;
            WorkItem.Services.Get<ILocatorService>(true).GetEndpoints(Location.GetMediaBinary, pl, (success, result)=>
            {
                if (success)
                {
                    results = result;
                }
                wait.Set();
            });

            wait.WaitOne(30000);
            return results;
        }

        /// <summary>
        /// Splits the PIDs into batches and pads each failed batch with nulls, so the result has
        /// one slot per PID in input order. A batch is sent at i = 10, 20 and so on, and at the
        /// last index. For example, 25 PIDs go as indices 0–10 (11), 11–20 (10) and 21–24 (4). An
        /// empty list returns an empty array.
        /// </summary>
        public Endpoint[] GetUrlsChunked(List<string> pidList)
        {
            List<Endpoint> results = new List<Endpoint>();
            List<string> current = new List<string>();

            for (int i = 0; i < pidList.Count; i++)
            {
                current.Add(pidList[i]);
                if ((i != 0 && i % 10 == 0) || i == pidList.Count - 1)
                {
                    try
                    {
                        Endpoint[] chunk = GetUrls(current);
                        if (chunk == null || chunk.Length != current.Count)
                        {
                            chunk = new Endpoint[current.Count];
                        }
                        results.AddRange(chunk);
                    }
                    catch
                    {
                        // Server probably disabled; ignore and continue
                        results.AddRange(new Endpoint[current.Count]);
                    }
                    finally
                    {
                        current.Clear();
                    }
                }
            }

            return results.ToArray();
        }

        /// <summary>
        /// Gives a path without an extension inside the media directory. The name is the Master
        /// text with invalid file-name characters and all dots removed, so
        /// Path.GetFileNameWithoutExtension in DoWork keeps the whole name. A citation with no
        /// Master gets a timestamp name, and citations sharing a Master share a base path.
        /// </summary>
        public string SetupMediaPath(ICitation c)
        {
            string localPath;
            if (c.Master != null)
            {
                //Get proper path
                string cleanPath = new string((c.Master.ToString().ToCharArray().Where(ch => !Path.GetInvalidFileNameChars().Contains(ch))).ToArray());

                cleanPath = cleanPath.Replace(".", "");

                localPath = System.IO.Path.Combine(_dataManager.MediaDirectory, cleanPath);
            }
            else
            {
                localPath = System.IO.Path.Combine(_dataManager.MediaDirectory, (DateTime.Now.ToString("yyMMddhhmmssff")));
            }

            return localPath;
        }

        /// <summary>
        /// DoWork disposes the returned context when its loop ends.
        /// </summary>
        public IDisposable GetBatchContext()
        {
            return new BackgroundWorkerContext(WorkItem, BackgroundWorkerContext.SuspendType.Ignore);
        }

        /// <summary>
        /// The citation must implement IMediaContainer. The method starts from a copy of the
        /// citation's first media when there is one, otherwise from new data, and adopts the ID of
        /// any record already using this file name. Media already attached is renamed, with its
        /// cache and thumbnail refreshed, if the file differs. Media found in the data set is
        /// attached. Anything else is added as new.
        /// </summary>
        public void CreateMediaItem(string path, ICitation citation)
        {
            MediaData mi = new MediaData();
            IMediaContainer container = citation as IMediaContainer;
            IMedia media = container.Media.GetAll().FirstOrDefault();
            if (media != null)
            {
                mi = new MediaData(media);
            }
            mi.Filename = path;
            mi.Date = DateTime.Now.ToString();
            mi.PID = (MediaID)citation.PID.ToString();
            mi.Caption = citation.Master == null ? "" : citation.Master.Title;
            mi.Description = citation.Location;

            string fileName = mi.Filename;

            IMedia fileMedia = _dataManager.Media.GetMediaByFileName(fileName);
            // Do not want to duplicate files in the media folder
            if (fileMedia != null)
            {
                mi.ID = fileMedia.ID;
            }

            //Check to see if media was already attached
            if (container.Media.Get(mi.ID) != null)
            {
                //Just in case change the file name
                IMedia m = container.Media.Get(mi.ID);
                if (m.Filename != mi.Filename)
                {
                    Data.BusinessRules.Media.Rename(m, mi.Filename);
                    Media.Views.Internal.MediaCache.UpdateMedia(m);
                    ImageUtils.RefreshThumbnail(m);
                }
            }
            else
            {
                if (_dataManager.Media.Get(mi.ID) != null)
                {
                    container.Media.Attach(_dataManager.Media.Get(mi.ID));
                }
                else
                {
                    Data.BusinessRules.Media.Add(container, new List<MediaData>() { mi });
                }
            }

        }

        /// <summary>
        /// Closes the log before the base disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {

            if (_logger != null)
            {
                _logger.Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Created lazily on the first failure, appending to the file in the media directory. A run
        /// where every citation succeeds writes no log.
        /// </summary>
        public MediaFixLogger Logger
        {
            get
            {
                if (_logger == null)
                {
                    _logger = new MediaFixLogger(Path.Combine(_dataManager.MediaDirectory, "mediaFixErrors.log"));
                }
                return _logger;
            }
        }

        public ILocatorService LocatorService
        {
            get
            {
                return WorkItem.Services.Get<ILocatorService>(true);
            }
        }
    }

    /// <summary>
    /// Opens the file for appending and writes a header line each time an instance is created. A
    /// header can therefore appear once per run that logs a failure.
    /// </summary>
    public class MediaFixLogger
    {
        StreamWriter sw;
        public MediaFixLogger(string path)
        {
            sw = new StreamWriter(path, true);
            sw.WriteLine(GlobalStrings.TheMediaItemsAssociatedWithTheFollowingCitationsCouldNotBeDownloaded);
        }

        public void AddLine(ICitation c)
        {
            if (c != null)
            {
                // Each line holds the citation text, a tab and the citation's PID. A null citation
                // is ignored.
                sw.WriteLine(c.ToString() + "\t" + c.PID);
            }
        }

        /// <summary>
        /// Flushes, then closes, swallowing any exception so the presenter's disposal still goes
        /// on.
        /// </summary>
        public void Close()
        {
            try
            {
                sw.Flush();
                sw.Close();
            }
            catch
            {
                //Nothing should go wrong
            }
        }
    }
}
