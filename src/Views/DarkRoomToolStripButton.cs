/*
 * Owner-drawn toolbar button that paints, in order, the dark-room renderer's gradient background,
 * border and top flare inside its margins, then a localized caption over them.
 */
using System.Drawing;
using System.Windows.Forms;

namespace FTM.Media.Views
{
	public class DarkRoomToolStripButton : ToolStripButton
	{
		/// <summary>
		/// Images are drawn unscaled, and the size is fixed by the caller instead of fitting the
		/// content.
		/// </summary>
		public DarkRoomToolStripButton()
		{
			this.ImageScaling = ToolStripItemImageScaling.None;
			this.AutoSize = false;
		}

		protected override void OnPaint( PaintEventArgs e ) {
			base.OnPaint( e );
			DrawBackground( e.Graphics );
			DrawBorder( e.Graphics );
			DrawFlare( e.Graphics );
			DrawText( e.Graphics );
		}

		private void DrawBackground( Graphics g ) {
			// The drawing area is the button minus its margins; for example a 100 by 24 button
			// with 2 px margins gives a 96 by 20 rectangle at (2, 2).
			Rectangle bounds = new Rectangle( Margin.Left,
											  Margin.Top,
											  Width - Margin.Left - Margin.Right,
											  Height - Margin.Top - Margin.Bottom );

			DarkRoomToolStripRenderer.DrawButtonBackground( g, Enabled, bounds );
		}

		private void DrawBorder( Graphics g ) {
			Rectangle bounds = new Rectangle( Margin.Left,
											  Margin.Top,
											  Width - Margin.Left - Margin.Right,
											  Height - Margin.Top - Margin.Bottom );

			DarkRoomToolStripRenderer.DrawButtonBorder( g, Enabled, bounds );
		}

		private void DrawFlare( Graphics g ) {
			Rectangle bounds = new Rectangle( Margin.Left,
											  Margin.Top,
											  Width - Margin.Left - Margin.Right,
											  Height - Margin.Top - Margin.Bottom );

			DarkRoomToolStripRenderer.DrawButtonFlare( g, Enabled, bounds );
		}

		private void DrawText( Graphics g ) {
			SolidBrush drawBrush = new SolidBrush(Color.Black);

			// The caption is drawn in black 15 px right of and 1 px below the padding corner, and
			// comes from the PhotoDarkroom resource of MediaViewer rather than the Text property.
			int x = Padding.Left + 15;
			int y = Padding.Top + 1;
			System.ComponentModel.ComponentResourceManager resourceMan = new System.ComponentModel.ComponentResourceManager(typeof(MediaViewer));
			string txt = resourceMan.GetString("PhotoDarkroom");
			g.DrawString( txt, this.Font, drawBrush, x, y );
			drawBrush.Dispose();
		}
	}
}
