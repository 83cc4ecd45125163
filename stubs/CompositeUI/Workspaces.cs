// Stands in for the smart parts and workspaces of the Composite UI Application Block (window and deck workspaces).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Workspaces;

namespace Microsoft.Practices.CompositeUI.SmartParts
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SmartPartAttribute : Attribute
    {
    }

    public interface ISmartPartInfo
    {
        string Title { get; set; }
        string Description { get; set; }
    }

    public interface ISmartPartInfoProvider
    {
        ISmartPartInfo GetSmartPartInfo(Type smartPartInfoType);
    }

    public class WorkspaceCancelEventArgs : CancelEventArgs
    {
        public WorkspaceCancelEventArgs(object smartPart)
        {
            SmartPart = smartPart;
        }

        public object SmartPart { get; }
    }

    /// <summary>
    /// Only showing and closing are declared here. The Composite UI IWorkspace also has Activate,
    /// Hide, ApplySmartPartInfo and a SmartPartActivated event, so neither workspace below raises
    /// an activation event.
    /// </summary>
    public interface IWorkspace
    {
        object ActiveSmartPart { get; }
        ReadOnlyCollection<object> SmartParts { get; }
        event EventHandler<WorkspaceCancelEventArgs> SmartPartClosing;
        void Show(object smartPart);
        void Show(object smartPart, ISmartPartInfo smartPartInfo);
        void Close(object smartPart);
    }
}

namespace Microsoft.Practices.CompositeUI.WinForms
{
    public class WindowWorkspace : IWorkspace
    {
        private readonly Dictionary<object, Form> _windows = new Dictionary<object, Form>();

        public object ActiveSmartPart { get; private set; }
        public ReadOnlyCollection<object> SmartParts => _windows.Keys.ToList().AsReadOnly();
        public event EventHandler<WorkspaceCancelEventArgs> SmartPartClosing;

        public void Show(object smartPart)
        {
            Show(smartPart, null);
        }

        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            if (_windows.TryGetValue(smartPart, out var open))
            {
                open.Activate();
                return;
            }
            var control = smartPart as Control ?? throw new ArgumentException("A window can only show a control.");
            var info = smartPartInfo as WindowSmartPartInfo
                       ?? (smartPart as ISmartPartInfoProvider)?.GetSmartPartInfo(typeof(WindowSmartPartInfo)) as WindowSmartPartInfo
                       ?? new WindowSmartPartInfo();
            var form = new Form
            {
                Text = string.IsNullOrEmpty(info.Title) ? control.Text : info.Title,
                ControlBox = info.ControlBox,
                MinimizeBox = info.MinimizeBox,
                MaximizeBox = info.MaximizeBox,
                StartPosition = FormStartPosition.CenterParent,
                ClientSize = info.Width > 0 && info.Height > 0 ? new Size(info.Width, info.Height) : control.Size
            };
            foreach (var key in info.Keys)
            {
                var name = key.Key == "FormStartPosition" ? "StartPosition" : key.Key == "ShowInTaskBar" ? "ShowInTaskbar" : key.Key;
                var property = typeof(Form).GetProperty(name);
                if (property != null && property.CanWrite && (key.Value == null || property.PropertyType.IsInstanceOfType(key.Value)))
                    property.SetValue(form, key.Value, null);
            }
            control.Dock = DockStyle.Fill;
            form.Controls.Add(control);
            _windows[smartPart] = form;
            form.FormClosing += (s, e) =>
            {
                var args = new WorkspaceCancelEventArgs(smartPart);
                SmartPartClosing?.Invoke(this, args);
                e.Cancel = args.Cancel;
            };
            form.FormClosed += (s, e) =>
            {
                control.Dock = DockStyle.None;
                form.Controls.Remove(control);
                _windows.Remove(smartPart);
                if (ActiveSmartPart == smartPart)
                    ActiveSmartPart = _windows.Keys.LastOrDefault();
            };
            ActiveSmartPart = smartPart;
            var owner = Builder.OwnerOf(smartPart);
            var previous = (owner?.ActivationService as Microsoft.Practices.SmartClient.Library.WorkItemActivationService)?.ActiveWorkItem;
            owner?.Activate();
            if (!info.Modal)
            {
                form.Show();
                return;
            }
            // This workspace has no owner window, so the modal form gets no owner from ShowDialog.
            // The Composite UI WindowWorkspace can be built with an owner, which its modal windows
            // use.
            try
            {
                if (!form.IsDisposed)
                    form.ShowDialog();
            }
            finally
            {
                _windows.Remove(smartPart);
                form.Dispose();
                if (previous != null && previous != owner && previous.Status != WorkItemStatus.Terminated)
                    previous.Activate();
            }
        }

        public void Close(object smartPart)
        {
            if (smartPart != null && _windows.TryGetValue(smartPart, out var form))
                form.Close();
        }
    }

    public class DeckWorkspace : Control, IWorkspace
    {
        private readonly List<object> _smartParts = new List<object>();

        public object ActiveSmartPart { get; private set; }
        public ReadOnlyCollection<object> SmartParts => _smartParts.AsReadOnly();
        public event EventHandler<WorkspaceCancelEventArgs> SmartPartClosing;

        public void Show(object smartPart)
        {
            Show(smartPart, null);
        }

        public void Show(object smartPart, ISmartPartInfo smartPartInfo)
        {
            var control = smartPart as Control ?? throw new ArgumentException("A deck can only show a control.");
            if (!_smartParts.Contains(smartPart))
            {
                _smartParts.Add(smartPart);
                control.Dock = DockStyle.Fill;
                Controls.Add(control);
            }
            _smartParts.Remove(smartPart);
            _smartParts.Add(smartPart);
            control.Show();
            control.BringToFront();
            ActiveSmartPart = smartPart;
        }

        public void Close(object smartPart)
        {
            if (!_smartParts.Contains(smartPart))
                return;
            var args = new WorkspaceCancelEventArgs(smartPart);
            SmartPartClosing?.Invoke(this, args);
            if (args.Cancel)
                return;
            _smartParts.Remove(smartPart);
            Controls.Remove((Control)smartPart);
            ActiveSmartPart = _smartParts.LastOrDefault();
            (ActiveSmartPart as Control)?.BringToFront();
        }
    }
}
