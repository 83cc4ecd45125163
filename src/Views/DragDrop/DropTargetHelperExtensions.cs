/*
 * Extension methods that let WinForms drag-and-drop code call the native drop target helper. They
 * convert the System.Drawing point to a Win32Point, the effect enum to its int value, and the data
 * object to the COM interface.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TaldaTor.Shared.Utils;

namespace FTM.Media.Views.DragDrop
{
	public static class DropTargetHelperExtensions
	{
		public static void DragEnter(this IDropTargetHelper dropHelper, Control control, IDataObject data, Point cursorOffset, DragDropEffects effect)
		{
			// A null control passes a zero window handle.
			IntPtr controlFrame = IntPtr.Zero;
			if (control != null)
				controlFrame = control.Handle;
			Win32Point converted = DragDropLibExtensions.ToWin32Point(cursorOffset);
			// The cast throws InvalidCastException if the data object does not implement the COM
			// IDataObject interface.
			dropHelper.DragEnter(controlFrame, (System.Runtime.InteropServices.ComTypes.IDataObject)data, ref converted, (int)effect);
		}

		public static void DragOver(this IDropTargetHelper dropHelper, Point cursorOffset, DragDropEffects effect)
		{
			Win32Point converted = DragDropLibExtensions.ToWin32Point(cursorOffset);
			dropHelper.DragOver(ref converted, (int)effect);
		}
		public static void Drop(this IDropTargetHelper dropHelper, IDataObject data, Point cursorOffset, DragDropEffects effect)
		{
			Win32Point converted = DragDropLibExtensions.ToWin32Point(cursorOffset);
			dropHelper.Drop((System.Runtime.InteropServices.ComTypes.IDataObject)data, ref converted, (int)effect);
		}
	}
}
