// The start: does the host's part for the media module and shows the shell window.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("FTM.Media.Tests")]

namespace FTM.Media
{
    using System;
    using System.Windows.Forms;
    using FTM.Connectivity;
    using FTM.Data;
    using FTM.Services;
    using FTM.Shared;
    using FTM.Shared.AlbumWalk;
    using FTM.Shared.AlbumWalk.Interfaces;
    using FTM.Shared.Commands;
    using FTM.Shared.Services;
    using FTM.Sync.Composite;
    using Microsoft.Practices.CompositeUI;
    using Microsoft.Practices.CompositeUI.WinForms;
    using Microsoft.Practices.SmartClient.Library;

    /// <summary>
    /// Builds the root work item with the services the media module needs, runs the shell window
    /// until it is gone, then saves the tree.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Without a tree file path, the program prints its usage and exits before any window
            // opens or any data loads.
            if (args.Length == 0)
            {
                Console.Error.WriteLine("Usage: FTM.Media <tree file>");
                return;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Exceptions on the UI thread go to the same dialog as those that escape
            // Application.Run below.
            Application.ThreadException += (s, e) => ShowError(e.Exception);
            var root = CreateRootWorkItem(DataManager.Open(args[0]));
            var shell = root.Items.AddNew<ShellForm>();
            FTMApplicationContext.Instance.MainForm = shell;
            // Application.Run is entered again after each escaped exception. Saving happens only
            // once the shell form is disposed.
            while (!shell.IsDisposed)
            {
                try
                {
                    Application.Run(FTMApplicationContext.Instance);
                }
                catch (Exception e)
                {
                    // Mono lets an exception of a key's pre-processing leave the loop: the same dialog, then the loop goes on.
                    ShowError(e);
                }
            }

            // The cast holds because CreateRootWorkItem registered the DataManager itself as
            // IDataService. Changes are written only when the data is dirty.
            var data = (DataManager)root.Services.Get<IDataService>();
            if (data.IsDirty)
            {
                data.Save();
            }
        }

        // The framework's own error dialog, which Windows shows by default and Mono does not.
        private static void ShowError(Exception exception)
        {
            using (var dialog = new ThreadExceptionDialog(exception))
            {
                // Abort ends the message loop and the program; any other choice returns to the
                // running window.
                if (dialog.ShowDialog() == DialogResult.Abort)
                {
                    Application.Exit();
                }
            }
        }

        /// <summary>
        /// Registers every service before the module loads, so the module and ShellCommands can
        /// receive them as dependencies. The weather manager is also handed to the data manager.
        /// </summary>
        internal static WorkItem CreateRootWorkItem(DataManager data)
        {
            var root = new WorkItem();
            root.Services.Add<IWorkItemActivationService>(new WorkItemActivationService());
            root.Services.Add<IDataService>(data);
            root.Services.Add(new CommandManager());
            root.Services.Add<IAlbumWalkTapFilePool>(new AlbumWalkTapFilePool());
            root.Services.AddNew<ConnectionManager, IConnectionManager>();
            root.Services.Add<ISyncService>(new SyncManager());
            root.Services.Add<global::Sync.SMK.ICloudSyncService>(new global::Sync.SMK.CloudSyncService());
            root.Services.Add<IFilePasswordService>(new FilePasswordService());
            root.Services.Add<ILocatorService>(new LocatorService());
            data.HistoricalWeather = root.Services.Add<IHistoricalWeatherManager>(new HistoricalWeatherManager());
            root.Workspaces.Add(new WindowWorkspace(), "ModalWindows");
            // The module loads only after all services and the ModalWindows workspace exist, and
            // ShellCommands is added after it.
            root.LoadModule(typeof(Module));
            root.Items.AddNew<ShellCommands>();
            return root;
        }
    }
}
