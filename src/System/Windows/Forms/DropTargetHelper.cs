/*
 * Static entry points that a form's drag events call to pass enter, over, leave and drop to one
 * shared DragDropHelper, which draws the drag image on the target. The overloads that take a
 * control and description text also set a drop description on the data object. They remember that
 * object per control, so leaving the control can reset its description and a drop can forget it.
 * Calls follow the drag: DragEnter, then any number of DragOver, then DragLeave or Drop.
 */
using FTM.Media.Views.DragDrop;
using FTM.Shared;
using System.Collections.Generic;
using System.Drawing;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;
/// <summary>
///	Provides drag-and-drop image support for the current drop target.
/// </summary>
/// <example>
/// <code>
/// // managing the DragDrop events :
/// 
/// 	private void MyForm_DragEnter(object sender, DragEventArgs e)
///		{
///			DropTargetHelper.DragEnter(this, e.Data, new Point(e.X, e.Y), e.Effect);
///		}
/// 
///		private void MyForm_DragOver(object sender, DragEventArgs e)
///		{
///			DropTargetHelper.DragOver(new Point(e.X, e.Y), e.Effect);
///		}
///
///		private void MyForm_DragLeave(object sender, DragEventArgs e)
///		{
///			DropTargetHelper.DragLeave();
///		}
///
///		private void MyForm_DragDrop(object sender, DragEventArgs e)
///		{
///			DropTargetHelper.Drop(e.Data, new Point(e.X, e.Y), e.Effect);
///		}
/// 
/// </code>
/// </example>
public static class DropTargetHelper
{
	private static IDropTargetHelper instance;
	/// <summary>
	/// Maps each control that got a description to the data object it was set on; the descriptive
	/// DragEnter adds entries, and DragLeave(Control) or Drop removes them.
	/// </summary>
	private static IDictionary<Control, IDataObject> dataContext;

	static DropTargetHelper()
	{
		instance = new DragDropHelper();
		dataContext = new Dictionary<Control, IDataObject>();		
	}

	public static void DragEnter(Control control, IDataObject data, Point cursorOffset, DragDropEffects effect)
	{
		instance.DragEnter(control, data, cursorOffset, effect);
	}

	public static void DragEnter(Control control, IDataObject data, Point cursorOffset, DragDropEffects effect, string descriptionMessage, string descriptionInsert)
	{
		// The effect is cast to DropImageType by its numeric value, so the description icon
		// follows the effect passed in.
		data.SetDropDescription((DropImageType)effect, descriptionMessage, descriptionInsert);
		DropTargetHelper.DragEnter(control, data, cursorOffset, effect);		
		// A second enter on the same control replaces the stored object instead of throwing on a
		// duplicate key.
		if (!dataContext.ContainsKey(control))
			dataContext.Add(control, data);
		else
			dataContext[control] = data;
	}

	public static void DragOver(Point cursorOffset, DragDropEffects effect)
	{		
		instance.DragOver(cursorOffset, effect);
	}

	/// <summary>
	/// Leaves any stored description and dataContext entry in place; only DragLeave(Control) clears
	/// them.
	/// </summary>
	public static void DragLeave()
	{
		instance.DragLeave();
	}

	public static void DragLeave(Control control)
	{		
		if (dataContext.ContainsKey(control))
		{
			dataContext[control].SetDropDescription(DropImageType.Invalid, null, null);
			dataContext.Remove(control);
		}
		instance.DragLeave();		
	}

	public static void Drop(IDataObject data, Point cursorOffset, DragDropEffects effect)
	{
		// Matches the entry by reference to the dropped object, and breaks right after Remove so
		// the changed dictionary is never enumerated again.
		foreach (KeyValuePair<Control,IDataObject> item in dataContext)
		{
			if (item.Value == data)
			{
				dataContext.Remove(item);
				break;
			}
		}
		instance.Drop(data, cursorOffset, effect);
	}

	public static void Show(bool show)
	{
		instance.Show(show);
	}
}
}
