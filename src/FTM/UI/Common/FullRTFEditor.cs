// The story editor: a rich-text box that takes the items the story panels publish.
using System;
using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using FTM.Shared.Controls.FullTextEditor;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.EventBroker;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Starts with the given text, sets NeedSave on edits and leaves saving to SaveReport handlers;
    /// being in the work item's items lets the event broker deliver TxTextInsertExternalItem to
    /// OnInsertExternalItem.
    /// </summary>
    public class FullRTFEditor : UserControl
    {
        private readonly RichTextBox _box = new RichTextBox { Dock = DockStyle.Fill, AcceptsTab = true, HideSelection = false };
        private readonly WorkItem _workItem;
        private bool _loading;

        public FullRTFEditor(string rtf, WorkItem workItem)
        {
            _workItem = workItem;
            var tools = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden };
            tools.Items.Add(new ToolStripButton("Save", null, (s, e) => FileSave()));
            tools.Items.Add(new ToolStripSeparator());
            tools.Items.Add(StyleButton("B", FontStyle.Bold));
            tools.Items.Add(StyleButton("I", FontStyle.Italic));
            tools.Items.Add(StyleButton("U", FontStyle.Underline));
            Controls.Add(_box);
            Controls.Add(tools);
            _loading = true;
            try
            {
                // Text starting with {\rtf is loaded as RTF; anything else, including null,
                // becomes plain text.
                if (!string.IsNullOrEmpty(rtf) && rtf.TrimStart().StartsWith(@"{\rtf"))
                    _box.Rtf = rtf;
                else
                    _box.Text = rtf ?? string.Empty;
            }
            catch (ArgumentException)
            {
                // Malformed RTF is shown as its raw text instead.
                _box.Text = rtf;
            }
            _loading = false;
            // Attached after loading, so filling the box never sets NeedSave.
            _box.TextChanged += (s, e) => { if (!_loading) NeedSave = true; };
            // Registering here is what wires the event subscription below; Dispose removes the
            // editor again.
            workItem?.Items.Add(this);
        }

        public event EventHandler<EventArgs> SaveReport;

        public string RTF => _box.Rtf;

        public bool NeedSave { get; set; }

        /// <summary>
        /// Only raises SaveReport; NeedSave is left as it is for the handler to clear.
        /// </summary>
        public void FileSave()
        {
            SaveReport?.Invoke(this, EventArgs.Empty);
        }

        [EventSubscription("TxTextInsertExternalItem", ThreadOption.UserInterface)]
        public void OnInsertExternalItem(object sender, FTM.Shared.EventArgs<object> e)
        {
            // Empty events and events that reach a disposed editor are ignored.
            if (e?.Data == null || IsDisposed)
                return;
            Insert(e.Data);
            _box.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            // Removal is skipped once the work item has terminated.
            if (disposing && _workItem != null && _workItem.Status != WorkItemStatus.Terminated)
                _workItem.Items.Remove(this);
            base.Dispose(disposing);
        }

        private ToolStripButton StyleButton(string text, FontStyle style)
        {
            var button = new ToolStripButton(text) { Font = new Font(Font, style) };
            button.Click += (s, e) =>
            {
                var font = _box.SelectionFont ?? _box.Font;
                // XOR toggles just this style, so bold stays when italic is switched; a mixed
                // selection has a null SelectionFont and uses the box font as base.
                _box.SelectionFont = new Font(font, font.Style ^ style);
            };
            return button;
        }

        /// <summary>
        /// Dispatches by type in order: string must come before IEnumerable or it would go in char
        /// by char, and wrapper types recurse back here for their items.
        /// </summary>
        private void Insert(object item)
        {
            switch (item)
            {
                case string text:
                    _box.SelectedText = text;
                    break;
                case FormattableDataObject fdo:
                    InsertFormatted(fdo);
                    break;
                case InsertableDataItem data:
                    _box.SelectedText = Resolve(data);
                    break;
                case ScaledMediaItem scaled:
                    InsertImage(scaled.MediaItem, scaled.MaxHeight);
                    break;
                case IMedia media:
                    InsertImage(media, 0);
                    break;
                // Starts a new paragraph; a List control turns bullets on and sets the list's left
                // indent divided by 15, the factor InsertImage uses, while other controls clear
                // both.
                case SmartStoryControlObject control:
                    _box.SelectedText = "\n";
                    _box.SelectionBullet = control.TypeOfControl == SmartStoryControlType.List;
                    _box.SelectionIndent = control.TypeOfControl == SmartStoryControlType.List && control.ControlParameters is TXTextControl.ListFormat list ? list.LeftIndent / 15 : 0;
                    break;
                // Any other sequence inserts each element in turn, recursing for nested ones.
                case IEnumerable items:
                    foreach (var part in items)
                        Insert(part);
                    break;
                default:
                    // Anything else goes in as its ToString text.
                    _box.SelectedText = item.ToString();
                    break;
            }
        }

        /// <summary>
        /// Keeps the current font and restores it after the item; a non-left alignment is applied,
        /// then closed with a line break and reset to left so the following text is unaffected.
        /// </summary>
        private void InsertFormatted(FormattableDataObject fdo)
        {
            var font = _box.SelectionFont ?? _box.Font;
            if (fdo.Font != null)
                _box.SelectionFont = fdo.Font;
            if (fdo.Alignment != HorizontalAlignment.Left)
                SetAlignment(fdo.Alignment);
            if (fdo.DataItem != null)
                Insert(fdo.DataItem);
            if (fdo.Font != null)
                _box.SelectionFont = font;
            if (fdo.Alignment != HorizontalAlignment.Left)
            {
                _box.SelectedText = "\n";
                SetAlignment(HorizontalAlignment.Left);
            }
        }

        /// <summary>
        /// A NullReferenceException from the box is swallowed and the alignment stays unchanged.
        /// </summary>
        private void SetAlignment(HorizontalAlignment alignment)
        {
            try
            {
                _box.SelectionAlignment = alignment;
            }
            catch (NullReferenceException)
            {
            }
        }

        /// <summary>
        /// Embeds the file as a PNG in hand-built RTF, hex-encoding its bytes; picwgoal and
        /// pichgoal give the display size in twips at 15 per pixel, so a 400x300 image with
        /// maxHeight 150 gets scale 0.5 and a goal of 3000x2250.
        /// </summary>
        private void InsertImage(IMedia media, int maxHeight)
        {
            try
            {
                using (var image = Image.FromFile(media.Filename))
                using (var stream = new MemoryStream())
                {
                    double scale = maxHeight > 0 && image.Height > maxHeight ? (double)maxHeight / image.Height : 1.0;
                    image.Save(stream, ImageFormat.Png);
                    var rtf = new StringBuilder(@"{\rtf1{\pict\pngblip");
                    rtf.AppendFormat(@"\picw{0}\pich{1}\picwgoal{2}\pichgoal{3} ", image.Width, image.Height, (int)(image.Width * scale * 15), (int)(image.Height * scale * 15));
                    foreach (byte b in stream.ToArray())
                        rtf.Append(b.ToString("x2"));
                    rtf.Append("}}");
                    _box.SelectedRtf = rtf.ToString();
                }
            }
            catch (Exception)
            {
                // Any failure, such as a missing or unreadable file or a null media, falls back to
                // the caption text.
                _box.SelectedText = media?.Caption ?? string.Empty;
            }
        }

        /// <summary>
        /// Returns empty whenever the service, the id or the target object is missing or any lookup
        /// throws, so a broken reference inserts nothing instead of failing.
        /// </summary>
        private string Resolve(InsertableDataItem data)
        {
            var ds = _workItem?.Services.Get<IDataService>();
            if (ds == null || string.IsNullOrEmpty(data.ObjectId))
                return string.Empty;
            string format = data.FormatString ?? string.Empty;
            if (format.StartsWith("autoID"))
                format = format.Substring(6);
            var ids = data.ObjectId.Split(':');
            // A non-numeric first part leaves id at 0.
            int.TryParse(ids[0], out int id);
            try
            {
                switch (data.ObjectType)
                {
                    case SmartStoryObjectType.Fact:
                    case SmartStoryObjectType.Name:
                        var fact = ds.Facts.Get((FactID)id);
                        if (fact == null)
                            return string.Empty;
                        // Name items are looked up as facts too.
                        return string.IsNullOrWhiteSpace(format) ? fact.ToString() : fact.ToString(format, data.FormatProvider);
                    case SmartStoryObjectType.Person:
                        var person = ds.People.Get(id);
                        // The format is used only when it is not blank and no FormatProvider is
                        // set; otherwise the plain ToString is used.
                        return person == null ? string.Empty : string.IsNullOrWhiteSpace(format) || data.FormatProvider != null ? person.ToString() : person.ToString(format);
                    case SmartStoryObjectType.Relationship:
                        return ds.Relationships.Get((RelationshipID)id)?.ToString() ?? string.Empty;
                    case SmartStoryObjectType.Citation:
                        return ds.Citations.Get((SourceID)id)?.ToString() ?? string.Empty;
                    case SmartStoryObjectType.Note:
                        // Notes are found by scanning every person's notes for the first one with
                        // this id.
                        return ds.People.GetAll().SelectMany(p => p.Notes.GetAll()).FirstOrDefault(n => n.ID == id)?.Text ?? string.Empty;
                    case SmartStoryObjectType.SiblingsReduced:
                        var children = ds.People.Get(id)?.GetPreferredParents()?.GetChildren(true);
                        // Counts the children of the person's preferred parents less one, never
                        // below 0: four children give 3, and no parents give 0.
                        return Math.Max(0, (children?.Count ?? 1) - 1).ToString();
                    case SmartStoryObjectType.AgeForMarriageDate:
                        // The second id after ':' names the later fact; a missing one parses to 0.
                        int.TryParse(ids.Length > 1 ? ids[1] : null, out int otherId);
                        var born = ds.Facts.Get((FactID)id)?.Date;
                        var at = ds.Facts.Get((FactID)otherId)?.Date;
                        if (born == null || at == null || born.Year <= 0 || at.Year <= 0)
                            return string.Empty;
                        // Year difference less one if the later date falls before the birthday,
                        // checked only when both months are known; born 1850-06-10 and at
                        // 1875-06-01 gives 24.
                        int age = at.Year - born.Year - (at.Month > 0 && born.Month > 0 && (at.Month < born.Month || (at.Month == born.Month && at.Day < born.Day)) ? 1 : 0);
                        return age.ToString();
                    default:
                        return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
