// One item that the story panels hand to the story editor, with how to lay it out.
using System;
using System.Drawing;
using System.Windows.Forms;
using TaldaTor.Shared.Interfaces;

namespace FTM.UI.Common
{
    /// <summary>
    /// Tells FullRTFEditor.Resolve which store an ObjectId points into and how to turn it into
    /// text.
    /// </summary>
    public enum SmartStoryObjectType
    {
        Person,
        Fact,
        Relationship,
        Citation,
        Note,
        Name,
        PrimaryParents,
        SiblingsReduced,
        AgeForMarriageDate
    }

    /// <summary>
    /// Wraps an item for FullRTFEditor; a non-null Font and a non-left Alignment apply only to that
    /// item and are undone after it.
    /// </summary>
    public class FormattableDataObject
    {
        public FormattableDataObject()
        {
        }

        public FormattableDataObject(object item)
        {
            DataItem = item;
        }

        public object DataItem { get; set; }
        public HorizontalAlignment Alignment { get; set; } = HorizontalAlignment.Left;
        public Font Font { get; set; }
        public TXTextControl.Frame FrameStyle { get; set; } = TXTextControl.Frame.None;
    }

    public class InsertableDataItem
    {
        /// <summary>
        /// Read by Resolve as an integer id, or for AgeForMarriageDate as two ids joined by ':'.
        /// </summary>
        public string ObjectId { get; set; }
        public SmartStoryObjectType ObjectType { get; set; }
        /// <summary>
        /// A leading "autoID" is stripped before use; blank means the object's plain ToString.
        /// </summary>
        public string FormatString { get; set; }
        public IFormatProvider FormatProvider { get; set; }
        public int Location { get; set; }
        public int Length { get; set; }
        public string FactHash { get; set; }
        public bool UseHistoricalWeather { get; set; }
        public string[] citationIDs;
    }

    public class ScaledMediaItem
    {
        public IMedia MediaItem { get; set; }
        /// <summary>
        /// Images taller than this are scaled down to it; zero or less keeps the full size.
        /// </summary>
        public int MaxHeight { get; set; }
    }
}
