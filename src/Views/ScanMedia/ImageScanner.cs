/*
 * Scans images into temporary files, using WIA when a scanner device is counted and TWAIN with the
 * main window's handle otherwise. File paths collect in Images, and failures are stored rather
 * than thrown, so callers check HasErrors and Exception once ScanningComplete fires. Dispose, and
 * the finalizer too, deletes every collected file, so the images must be used or copied before the
 * scanner is disposed.
 */
using System;
using System.Collections.Generic;
using WIALib;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.IO;
using FTM.Shared;

namespace FTM.Media.Views.ScanMedia
{
	public partial class ImageScanner : IDisposable
	{
		private TwainScanner twainScanner = null;
		private DeviceException lastException = null;
		private List<string> imageList;
		/// <summary>
		/// Invoked directly by ScanComplete, so it must be assigned before ScanImages is called.
		/// </summary>
		public EventHandler ScanningComplete;

		public IList<string> Images => imageList;
		public bool HasErrors => lastException != null;
		public bool HasImages => imageList != null && imageList.Count > 0;
		public DeviceException Exception => lastException;
		public ImageScanner()
		{
			imageList = new List<string>();
		}

		~ImageScanner()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (twainScanner != null)
			{
				twainScanner.Dispose();
				twainScanner = null;
			}
			foreach (string path in imageList)
				FileUtils.Delete(path);
		}

		public void ScanImages()
		{
			if (GetDeviceCount(WiaDeviceType.ScannerDeviceType) > 0)
				ScanUsingWia();
			else
				ScanUsingTwain();
		}

		/// <summary>
		/// Shared by all instances and passed by reference so that CreateNextTempFile can update it
		/// between calls.
		/// </summary>
		private static int imageCount	= 1;
		public static string GetTempFile(string namePrefix, string fileExtension)
		{
			return FileUtils.CreateNextTempFile(namePrefix, fileExtension, ref imageCount);
		}

		private void ScanUsingWia()
		{
			// Step records how far the scan got, so the error category matches the stage: creating
			// the dialog gives NotInstalled, acquiring gives CannotConnect and saving gives
			// ActionFailed.
			DeviceException.ErrorType step = DeviceException.ErrorType.NotInstalled;

			CommonDialog dialog = null;
			ImageFile image = null;

			try
			{
				dialog = new CommonDialogClass();

				step = DeviceException.ErrorType.CannotConnect;
				image = dialog.ShowAcquireImage(
									WiaDeviceType.ScannerDeviceType,
									WiaImageIntent.ColorIntent,
									WiaImageBias.MinimizeSize,
									ImageFormat.Jpeg.Guid.ToString("B"),
									true, false, false);
				// A null image adds no file but still raises completion.
				if (image != null)
				{
					step = DeviceException.ErrorType.ActionFailed;
					string tempFile = TwainScanner.GetTempFile(TwainScanner.ImageType.Jpg);
					image.SaveFile(tempFile);
					imageList.Add(tempFile);
				}
			}
			catch (Exception ex)
			{
				lastException = new DeviceException(ex, step);
			}
			finally
			{
				// Both COM objects are released whether the scan succeeded or not.
				FreeObject(image);
				FreeObject(dialog);
			}
			// Raised once, also on an exception, with the error left in lastException.
			ScanComplete();
		}

		private void ScanUsingTwain()
		{
			// NOTE: The handle to the main window is the Enabler for the twain library to work
			twainScanner = new TwainScanner();

			twainScanner.OnImageScanned += new TwainScanner.ImageScanned(twainScanner_OnImageScanned);

			twainScanner.OnScanCompete += new TwainScanner.ScanCompete(twainScanner_OnScanCompete);

			// The TWAIN results arrive later through the two handlers wired above.
			twainScanner.ScanImage(FTMApplicationContext.Instance.MainForm.Handle);
		}

		#region TWAIN Events
		void twainScanner_OnImageScanned(string filePath, bool hasError)
		{
			if (!hasError)
			{
				// Only paths that exist on disk are recorded.
				if (File.Exists(filePath))
					imageList.Add(filePath);
			}
			else // we have an error
			{
				// On error the first argument carries the message text rather than a path.
				lastException = new DeviceException(new Exception(filePath), DeviceException.ErrorType.ActionFailed);
			}
		}

		void twainScanner_OnScanCompete()
		{
			ScanComplete();
		}
		#endregion

		private void ScanComplete()
		{
			ScanningComplete.Invoke(this, EventArgs.Empty);
		}

		private void FreeObject(object source)
		{
			if (source != null)
			{
				Marshal.ReleaseComObject(source);
				source = null;
			}
		}
	}
}
