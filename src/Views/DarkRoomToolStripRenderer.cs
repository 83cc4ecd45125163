/*
 * Toolbar renderer that paints DarkRoomToolStripSplitButton items as rounded, gradient-filled
 * buttons with a border, a highlight line and centred text, leaving all other items to the base
 * dark caption renderer. Its static helpers are shared with DarkRoomToolStripButton, which calls
 * them from its own OnPaint.
 */
using FTM.UI.Common;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace FTM.Media.Views
{
    class DarkRoomToolStripRenderer : CaptionToolStripRendererDark
    {
		/// <summary>
		/// Radius in pixels of the rounded corners; also the inset of the flare line at each end.
		/// </summary>
		private const int CornerRadius = 4;

		/// <summary>
		/// Items that are not DarkRoomToolStripSplitButton get the base rendering unchanged.
		/// </summary>
		protected override void OnRenderSplitButtonBackground( System.Windows.Forms.ToolStripItemRenderEventArgs e ) {
			DarkRoomToolStripSplitButton item = e.Item as DarkRoomToolStripSplitButton;
			if ( item == null ) {
				base.OnRenderSplitButtonBackground( e );
				return;
			}

			Graphics g = e.Graphics;
			// Smoothing and pixel offset are saved here and restored in finally, so later painting
			// with this Graphics is not affected.
			SmoothingMode oldSmoothingMode = g.SmoothingMode;
			PixelOffsetMode oldPixelOffset = g.PixelOffsetMode;

			try {
				// Shrink the drawing area for the high quality adjustments to take effect
				// especially the border.
				int decrement = 1;
				// The body is inset 1 px from the top-left and shrunk by 1 px; for example an 80
				// by 24 item gives the rectangle (1, 1, 79, 23).
				Rectangle buttonBounds = new Rectangle(Point.Empty, item.Size);
				buttonBounds.X = buttonBounds.Y = decrement;
				buttonBounds.Width -= decrement;
				buttonBounds.Height -= decrement;

				g.SmoothingMode = SmoothingMode.AntiAlias;
				g.PixelOffsetMode = PixelOffsetMode.HighQuality;

				#region The selection rectangle
				
				// A selected item also gets a dotted focus rectangle starting at the item's
				// origin.
				if ( item.Selected ) {
					Rectangle selBorder = new Rectangle( buttonBounds.X - decrement,
														 buttonBounds.Y - decrement,
														 buttonBounds.Right + decrement,
														 buttonBounds.Bottom + decrement
														);
					System.Windows.Forms.ControlPaint.DrawFocusRectangle( g, selBorder, 
																		  System.Drawing.SystemColors.ControlDark, 
																		  System.Drawing.SystemColors.ControlDarkDark );
				}

				#endregion
				#region Button body: The background and border

				// Painted in this order so the border and flare sit on top of the fill.
				DrawButtonBackground( g, item.Enabled, buttonBounds );
				DrawButtonBorder( g, item.Enabled, buttonBounds );
				DrawButtonFlare( g, item.Enabled, buttonBounds );

				#endregion
			}
			finally {
				g.SmoothingMode = oldSmoothingMode;
				g.PixelOffsetMode = oldPixelOffset;
			}
		}

		protected override void OnRenderItemText( System.Windows.Forms.ToolStripItemTextRenderEventArgs e )
		{
			// Text is centred in the full item area using the item's own font and fore colour.
			DarkRoomToolStripSplitButton item = e.Item as DarkRoomToolStripSplitButton;
			if ( item == null ) {
				base.OnRenderItemText( e );
				return;
			}
			Rectangle buttonBounds = new Rectangle(Point.Empty, item.Size);
			using ( System.Drawing.StringFormat format = new System.Drawing.StringFormat
			{
				LineAlignment = System.Drawing.StringAlignment.Center,
				Alignment = System.Drawing.StringAlignment.Center
			} )
			using ( System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush( item.ForeColor ) ) {
			e.Graphics.DrawString( item.Text, item.Font, 
								   textBrush, 
								   buttonBounds,
								   format
								  );
			}
		}

		#region Helpers
		/// <summary>
		/// Fills the rounded body with a top-to-bottom gradient: grey tones when disabled, warm
		/// yellow to orange when enabled. Both gradient points share x = 10, so the colour varies
		/// only with y, from 0 to one pixel past the height.
		/// </summary>
		internal static void DrawButtonBackground( Graphics g, bool enabled, Rectangle bounds ) {
			System.Drawing.Color color1;
			System.Drawing.Color color2;
			//
			// Create the gradient background brush.
			//
			// The background color is different whether the button is enabled or not.
			if ( enabled == false ) {
				color1 = System.Drawing.Color.FromArgb(206, 206, 194);
				color2 = System.Drawing.Color.FromArgb(195, 195, 183);
			}
			else {
				// Enabled
				color1 = System.Drawing.Color.FromArgb(246, 210, 109);
				color2 = System.Drawing.Color.FromArgb(242, 162, 30);
			}
			System.Drawing.Point ptTop = new System.Drawing.Point(10, 0);
			System.Drawing.Point ptRight = new System.Drawing.Point(10, bounds.Height + 1);

			using ( System.Drawing.Drawing2D.LinearGradientBrush backgroundBrush =
				new System.Drawing.Drawing2D.LinearGradientBrush(ptTop, ptRight, color1, color2) ) {

			//
			// Fill the rounded rectangle path
			//
			using ( GraphicsPath roundRect = CreateRoundedRectPath( bounds.X,
															bounds.Y,
															bounds.Width,
															bounds.Height,
															CornerRadius) ) {
			g.FillPath( backgroundBrush, roundRect );
			}
			}
		}

		/// <summary>
		/// Outlines the rounded body with a 1 px brown gradient pen; the enabled flag does not
		/// change the colours.
		/// </summary>
		internal static void DrawButtonBorder( Graphics g, bool enabled, Rectangle bounds ) {
			int penSize = 1;
			System.Drawing.Color color1 = System.Drawing.Color.FromArgb(195, 186, 167);
			System.Drawing.Color color2 = System.Drawing.Color.FromArgb(140, 124, 98);
			System.Drawing.Point ptTop = new System.Drawing.Point(10, 0);
			System.Drawing.Point ptRight = new System.Drawing.Point(10, bounds.Height + 1);

			using ( System.Drawing.Drawing2D.LinearGradientBrush borderBrush =
				new System.Drawing.Drawing2D.LinearGradientBrush(ptTop, ptRight, color1, color2) )
			using ( System.Drawing.Pen borderPen = new System.Drawing.Pen(
				borderBrush,
				penSize) ) {

			//
			// Draw the rounded rectangle path as border
			//
			using ( GraphicsPath roundRect = CreateRoundedRectPath(bounds.X,
															bounds.Y,
															bounds.Width,
															bounds.Height,
															CornerRadius) ) {

			g.DrawPath(borderPen, roundRect);
			}
			}
		}

		/// <summary>
		/// Draws a one-pixel light line just below the top edge, inset by CornerRadius at both
		/// ends; for bounds (1, 1, 79, 23) it runs from (5, 2) to (76, 2). Disabled buttons use the
		/// disabled background's top colour.
		/// </summary>
		internal static void DrawButtonFlare( Graphics g, bool enabled, Rectangle bounds ) {
			int penSize = 1;
			using ( System.Drawing.SolidBrush flareBrush = new System.Drawing.SolidBrush(	enabled == false 
												? System.Drawing.Color.FromArgb(206, 206, 194) 
												: System.Drawing.Color.FromArgb(251, 235, 188)
											 ) )
			using ( System.Drawing.Pen flarePen = new System.Drawing.Pen(
				flareBrush,
				penSize) ) {

			int x1 = bounds.Left + CornerRadius;
			int y1 = bounds.Top + penSize;
			int x2 = bounds.Right - CornerRadius;
			int y2 = y1;

			g.DrawLine( flarePen, x1, y1, x2, y2 );
			}
		}

		/// <summary>
		/// A radius of zero or less gives a plain rectangle. Otherwise each corner arc lies in a
		/// square of twice the radius, placed 1 px inside the right and bottom edges, and straight
		/// lines join the arcs clockwise from the left side.
		/// </summary>
		private static GraphicsPath CreateRoundedRectPath( int x, int y, int width, int height, int radius ) {
			if ( radius <= 0 ) {
				GraphicsPath squarePath = new GraphicsPath();
				squarePath.AddRectangle(new Rectangle(x, y, width, height));

				return squarePath;
			}

			// For example x = 1, y = 1, width 79, height 23 and radius 4 give 8 px corner squares,
			// with the top-right one at x = 71 and the bottom ones at y = 15.
			int diameter = radius * 2;
			Rectangle topLeft = new Rectangle(x, y, diameter, diameter);
			Rectangle topRight = new Rectangle(x + width - diameter - 1, y, diameter, diameter);
			Rectangle bottomRight = new Rectangle(x + width - diameter - 1, y + height - diameter - 1, diameter, diameter);
			Rectangle bottomLeft = new Rectangle(x, y + height - diameter - 1, diameter, diameter);

			Rectangle pTopLeft = new Rectangle(x, y, radius, radius);
			Rectangle pTopRight = new Rectangle(x + width - radius - 1, y, radius, radius);
			Rectangle pBottomRight = new Rectangle(x + width - radius - 1, y + height - radius - 1, radius, radius);
			Rectangle pBottomLeft = new Rectangle(x, y + height - radius - 1, radius, radius);

			GraphicsPath path = new GraphicsPath();
			path.StartFigure();
			// The bottom-left corner is split: its first half opens the figure and its second half
			// closes it.
			path.AddArc(bottomLeft, 135, 45);
			path.AddLine(pBottomLeft.Left, pBottomLeft.Top - 1, pTopLeft.Left, pTopLeft.Bottom + 1);
			path.AddArc(topLeft, 180, 90);
				path.AddLine(pTopLeft.Right + 1, pTopLeft.Top, pTopRight.Left - 1, pTopRight.Top);
				path.AddArc(topRight, -90, 45 );
				path.AddArc(topRight, -45, 45 );
				path.AddLine(pTopRight.Right, pTopRight.Bottom + 1, pBottomRight.Right, pBottomRight.Top - 1);
			path.AddArc(bottomRight, 0, 90);
			path.AddLine(pBottomRight.Left - 1, pBottomRight.Bottom, pBottomLeft.Right + 1, pBottomLeft.Bottom);
			path.AddArc(bottomLeft, 90, 45 );

			return path;
		}
		#endregion
    }
}
