// Stands in for the Windows Image Acquisition COM interop (WIALib, Wia): no device is present here.
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace WIALib
{
    public enum WiaDeviceType
    {
        UnspecifiedDeviceType = 0,
        ScannerDeviceType = 1,
        CameraDeviceType = 2,
        VideoDeviceType = 3
    }

    public enum WiaImageIntent
    {
        UnspecifiedIntent = 0,
        ColorIntent = 1,
        GrayscaleIntent = 2,
        TextIntent = 4
    }

    public enum WiaImageBias
    {
        MinimizeSize = 65536,
        MaximizeQuality = 131072
    }

    public interface ImageFile
    {
        void SaveFile(string fileName);
    }

    public interface CommonDialog
    {
        ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias, string formatId, bool alwaysSelectDevice, bool useCommonUI, bool cancelError);
    }

    public class CommonDialogClass : CommonDialog
    {
        public CommonDialogClass()
        {
            throw new COMException("Windows Image Acquisition is not available.");
        }

        public ImageFile ShowAcquireImage(WiaDeviceType deviceType, WiaImageIntent intent, WiaImageBias bias, string formatId, bool alwaysSelectDevice, bool useCommonUI, bool cancelError)
        {
            throw new COMException("Windows Image Acquisition is not available.");
        }
    }

    public class DeviceInfo
    {
        public WiaDeviceType Type { get; set; }
    }

    public class DeviceManager
    {
        public IList<DeviceInfo> DeviceInfos { get; } = new List<DeviceInfo>().AsReadOnly();
    }
}

namespace Wia
{
    public static class WiaConstants
    {
        public const string FormatJpeg = "{B96B3CAE-0728-11D3-9D7B-0000F81EF32E}";
    }
}
