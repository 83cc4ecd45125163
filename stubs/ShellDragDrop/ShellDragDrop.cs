// Stands in for the Windows shell drag-image COM interop (IDropTargetHelper, DragDropHelper, drop descriptions).
// Nothing here draws drag images; plain WinForms drag and drop still runs.
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using ComIDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace System.Windows.Forms
{
    using Point = System.Drawing.Point;

    [StructLayout(LayoutKind.Sequential)]
    public struct Win32Point
    {
        public int x;
        public int y;
    }

    public enum DropImageType
    {
        Invalid = -1,
        None = 0,
        Copy = 1,
        Move = 2,
        Link = 4,
        Label = 6,
        Warning = 7
    }

    public interface IDropTargetHelper
    {
        void DragEnter(IntPtr hwndTarget, ComIDataObject dataObject, ref Win32Point pt, int effect);
        void DragLeave();
        void DragOver(ref Win32Point pt, int effect);
        void Drop(ComIDataObject dataObject, ref Win32Point pt, int effect);
        void Show(bool show);
    }

    public class DragDropHelper : IDropTargetHelper
    {
        public void DragEnter(IntPtr hwndTarget, ComIDataObject dataObject, ref Win32Point pt, int effect)
        {
        }

        public void DragLeave()
        {
        }

        public void DragOver(ref Win32Point pt, int effect)
        {
        }

        public void Drop(ComIDataObject dataObject, ref Win32Point pt, int effect)
        {
        }

        public void Show(bool show)
        {
        }
    }

    public static class DataObjectExtensions
    {
        public static void SetDropDescription(this IDataObject dataObject, DropImageType type, string format, string insert)
        {
        }

        public static object GetDataEx(this IDataObject dataObject, string format)
        {
            try
            {
                return dataObject.GetData(format);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public static class DragSourceHelper
    {
        public static DragDropEffects DoDragDrop(Control control, Bitmap dragImage, Point cursorOffset, DragDropEffects allowedEffects, params KeyValuePair<string, object>[] data)
        {
            var dataObject = new DataObject();
            foreach (var item in data)
            {
                dataObject.SetData(item.Key, item.Value);
            }
            return control.DoDragDrop(dataObject, allowedEffects);
        }
    }
}

namespace TaldaTor.Shared.Utils
{
    using System.Windows.Forms;

    public static class DragDropLibExtensions
    {
        public static Win32Point ToWin32Point(this Point pt)
        {
            return new Win32Point { x = pt.X, y = pt.Y };
        }
    }
}
