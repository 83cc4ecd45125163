/*
 * Scans images from a device and waits for the scan to finish while the window keeps processing
 * messages. The images then go through a rename-and-copy step, and the resulting files are handed
 * to AddItems. A static flag stops a second scan from starting while one is running. Scanner and
 * device errors are turned into a message box.
 */
using FTM.Media.Controllers;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using FTM.Shared;
using Microsoft.Practices.SmartClient.Library;

namespace FTM.Media.Views.ScanMedia
{
    class ScannerController : AddMediaController
    {
        /// <summary>
        /// Shared by all instances. It is set when a scan starts, cleared by the scanner's
        /// completion event, and cleared again in the finally block.
        /// </summary>
        private static bool isScanning;

        public static bool IsScanning
        {
            get { return isScanning; }
        }

        public ScannerController()
            : base()
        {
        }

        public override void Run()
        {
            bool startedScan = false;
            try
            {
                // A Run call made while a scan is active, including one re-entered through
                // DoEvents below, does nothing.
                if (!isScanning)
                {
                    using (ImageScanner scanner = new ImageScanner())
                    {
                        isScanning = true;
                        startedScan = true;
                        scanner.ScanningComplete += 
                            (object sender, EventArgs args) => isScanning = false;

                        scanner.ScanImages();
                        // Blocks Run until ScanningComplete clears the flag, while DoEvents keeps
                        // the window processing messages.
                        while (isScanning)
                        {
                            Application.DoEvents();
                        }
                        
                        if (scanner.HasErrors)
                        {
                            ProcessError(scanner.Exception);
                        }
                        else if (scanner.HasImages)
                        {
                            // The scanned image list goes to a child RenameAndCopyMediaController
                            // work item through its State. After the child runs, the chosen
                            // categories and the possibly renamed file list are read back before
                            // the work item is terminated.
                            ControlledWorkItem<RenameAndCopyMediaController> renameAndCopyController = WorkItem.WorkItems.AddNew<ControlledWorkItem<RenameAndCopyMediaController>>();
                            renameAndCopyController.State["SelectedMediaFiles"] = scanner.Images;
                            renameAndCopyController.Run();
                            categoryList = renameAndCopyController.State["SelectedCategories"] as IList<string>;
                            IList<string> outImageFileNames = renameAndCopyController.State["SelectedMediaFiles"] as IList<string>;
                            renameAndCopyController.Terminate();
                            if (outImageFileNames != null)
                            {
                                AddItems(outImageFileNames);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ProcessError(ex);
            }
            finally
            {
                if (startedScan)
                {
                    isScanning = false;
                }
            }
        }

        private void ProcessError(Exception exception)
        {
            string message = GlobalStrings.DeviceErrorInstall;
            // Any other exception, or a DeviceException with a different error type, shows the
            // install message.
            if (exception is DeviceException)
            {
                DeviceException deviceException = (exception as DeviceException);
                if(deviceException.Error == DeviceException.ErrorType.CannotConnect)
                {
                    message = GlobalStrings.DeviceErrorConnect;
                }
                else if (deviceException.Error == DeviceException.ErrorType.ActionFailed)
                {
                    message = GlobalStrings.DeviceErrorFailed;
                }
            }
            MessageBox.Show(FTMApplicationContext.Instance.MainForm, message, GlobalStrings.DeviceErrorTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
