/*
 * Fixed-size Unicode struct for native interop: a 4-byte int followed by two inline 260-character
 * strings, 4 + 520 + 520 = 1044 bytes, matching the declared Size.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows;


    namespace FTM.Media.Views.DragDrop
{
    [StructLayout(LayoutKind.Sequential, Size = 1044, CharSet = CharSet.Unicode)]
    public struct DropDescription
    {
        public int type;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szMessage;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szInsert;
    };
}
