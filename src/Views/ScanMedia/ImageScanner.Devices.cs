/*
 * Counts the WIA devices of one kind; when WIA cannot be reached there are none.
 */
using System;
using WIALib;

namespace FTM.Media.Views.ScanMedia
{
	public partial class ImageScanner
	{
		private static int GetDeviceCount(WiaDeviceType deviceType)
		{
			int count = 0;
			try
			{
				foreach (DeviceInfo info in new DeviceManager().DeviceInfos)
				{
					if (info.Type == deviceType)
						count++;
				}
			}
			catch (Exception)
			{
				count = 0;
			}
			return count;
		}
	}
}
