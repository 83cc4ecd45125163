// Stands in for the rich-text control library's paragraph frame and list format types.
namespace TXTextControl
{
    public enum Frame
    {
        None,
        LeftLine,
        RightLine,
        TopLine,
        BottomLine,
        BoxFrame
    }

    public enum ListType
    {
        None,
        Bulleted,
        Numbered,
        Paragraph
    }

    public class ListFormat
    {
        public ListType Type { get; set; }
        public int LeftIndent { get; set; }
    }
}
