/*
 * Split button with no image, whose type alone marks it for the dark-room renderer's custom
 * painting.
 */
using System.Windows.Forms;

namespace FTM.Media.Views
{
    public class DarkRoomToolStripSplitButton : ToolStripSplitButton
    {
		public DarkRoomToolStripSplitButton( string text, params ToolStripItem[] dropDownItems ) 
		  : base( text, null, dropDownItems )
		{
		}
    }
}
