/*
 * Makes a private copy of the example tree in a fresh temp folder and opens it with a root and
 * host work item, giving each test its own data. Test helpers show a media tab in a real form and
 * pump the Windows message loop until a condition holds. They also answer windows later by polling
 * open forms on a WinForms timer. Timers waiting for a dialog sit in a static list shared by all
 * tests, and parallel runs are switched off for the assembly. Dispose stops those timers, closes
 * every open form, ends the root work item and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using FTM.Data;
using FTM.Media.Views;
using Microsoft.Practices.CompositeUI;
using TaldaTor.Shared.Interfaces;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace FTM.Media.Tests
{
    // A copy of the example tree opened as the start opens it, with a host work item like the shell's.
    public sealed class TestTree : IDisposable
    {
        public TestTree()
        {
            Folder = Path.Combine(Path.GetTempPath(), "ftm-test-" + Guid.NewGuid().ToString("N"));
            var examples = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "examples");
            foreach (var file in Directory.GetFiles(examples, "*", SearchOption.AllDirectories))
            {
                // The path below the examples folder is kept by cutting off the folder and its
                // separator.
                var target = Path.Combine(Folder, file.Substring(examples.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }

            FileName = Path.Combine(Folder, "family.ftmj");
            Data = DataManager.Open(FileName);
            Root = Program.CreateRootWorkItem(Data);
            // The tab and panels are created in this child item, and it is activated so they run
            // as in the shell.
            Host = Root.WorkItems.AddNew<WorkItem>();
            Host.Activate();
        }

        public string Folder { get; }
        public string FileName { get; }
        public DataManager Data { get; }
        public WorkItem Root { get; }
        public WorkItem Host { get; }

        /// <summary>
        /// The name must match exactly, or First throws.
        /// </summary>
        public IPerson Person(string name) => Data.People.GetAll().First(p => p.Name.ToString() == name);

        public DataManager Reopen() => DataManager.Open(FileName);

        public MediaTabView ShowTab(IMediaContainer container)
        {
            var tab = Host.Items.AddNew<MediaTabView>();
            tab.ToolstripMenuOptions = (ToolstripOptions)0xFFFF;
            tab.ContextMenuOptions = (MenuOptions)0xFFFF;
            var form = new Form { ClientSize = new System.Drawing.Size(800, 600) };
            tab.Dock = DockStyle.Fill;
            form.Controls.Add(tab);
            form.Show();
            Host.State["SelectedMediaContainer"] = container;
            tab.DisplayMedia(container, true);
            // Waits up to three seconds for the list to show this container with at least one
            // item.
            Pump(() => ListOf(tab).MediaContainer == container && ListOf(tab).MediaCollection?.Count > 0, 3000);
            return tab;
        }

        public static MediaListView ListOf(MediaTabView tab) => tab.Controls.Find("mediaListView", true).OfType<MediaListView>().First();

        // Runs the message loop until the condition holds, as the program's own loop would.
        public static void Pump(Func<bool> done, int milliseconds = 5000)
        {
            // On timeout it returns without failing, leaving the caller's next assertion to report
            // the problem.
            var until = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < until)
            {
                Application.DoEvents();
                if (done())
                {
                    return;
                }
                // A short sleep keeps the loop from spinning while nothing is queued.
                System.Threading.Thread.Sleep(10);
            }
            Application.DoEvents();
        }

        // Answers the next window that matches, once it is shown (also inside a modal loop).
        public static void OnDialog(Func<Form, bool> match, Action<Form> answer)
        {
            // The WinForms timer ticks from whichever message loop is running, including a modal
            // dialog's, so it can answer windows opened by ShowDialog.
            var timer = new Timer { Interval = 50 };
            Pending.Add(timer);
            timer.Tick += (s, e) =>
            {
                // Only visible forms count, so a form still being built is not answered too early.
                var form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && match(f));
                if (form != null)
                {
                    // The timer is stopped and removed before the answer runs, so an answer that
                    // opens its own modal window cannot fire it again.
                    timer.Stop();
                    timer.Dispose();
                    Pending.Remove(timer);
                    answer(form);
                }
            };
            timer.Start();
        }

        private static readonly System.Collections.Generic.List<Timer> Pending = new System.Collections.Generic.List<Timer>();

        public static void OnDialog<T>(Action<T> answer) where T : Form => OnDialog(f => f is T, f => answer((T)f));

        public void Dispose()
        {
            // Timers whose window never came are disposed here so they cannot tick during the next
            // test.
            Pending.ForEach(t => t.Dispose());
            Pending.Clear();
            // The forms are copied to a list first because closing a form changes
            // Application.OpenForms.
            foreach (var form in Application.OpenForms.Cast<Form>().ToList())
            {
                form.Close();
            }
            Root.Terminate();
            // A folder still in use is left behind instead of failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }

        // Runs ffmpeg or ffprobe and returns what it printed.
        public static string RunMediaTool(string tool, string arguments)
        {
            var info = new System.Diagnostics.ProcessStartInfo(tool, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                // Output is read to the end before waiting, so a full output pipe cannot stall the
                // tool.
                var output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                // A nonzero exit code fails the calling test.
                Assert.Equal(0, process.ExitCode);
                return output;
            }
        }
    }
}
