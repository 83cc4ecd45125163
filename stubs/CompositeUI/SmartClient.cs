// Stands in for the Smart Client library: controllers, controlled work items, presenters, volatile state, activation.
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.Practices.CompositeUI;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;

namespace Microsoft.Practices.SmartClient.Library
{
    public abstract class WorkItemController : IBuildAware
    {
        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public virtual void Run()
        {
        }

        protected virtual void OnBuiltUp()
        {
        }

        protected virtual void OnTearingDown()
        {
        }

        void IBuildAware.BuiltUp(string id)
        {
            OnBuiltUp();
        }

        void IBuildAware.TearingDown()
        {
            OnTearingDown();
        }
    }

    public class ControlledWorkItem<TController> : WorkItem
    {
        public TController Controller { get; private set; }

        protected internal override void OnBuiltUp()
        {
            base.OnBuiltUp();
            Controller = Items.AddNew<TController>();
        }

        protected override void OnRunStarted()
        {
            base.OnRunStarted();
            (Controller as WorkItemController)?.Run();
        }
    }

    public abstract class Presenter<TView> : IDisposable, IBuildAware
    {
        private TView _view;
        private bool _disposed;

        [ServiceDependency]
        public WorkItem WorkItem { get; set; }

        public TView View
        {
            get { return _view; }
            set
            {
                _view = value;
                OnViewSet();
            }
        }

        protected virtual void OnViewSet()
        {
        }

        public virtual void OnBuiltUp(string id)
        {
        }

        public virtual void OnTearingDown()
        {
        }

        void IBuildAware.BuiltUp(string id)
        {
            OnBuiltUp(id);
        }

        void IBuildAware.TearingDown()
        {
            OnTearingDown();
        }

        protected void CloseView()
        {
            for (var wi = WorkItem; wi != null; wi = wi.Parent)
            {
                foreach (var workspace in wi.Workspaces.All)
                {
                    if (workspace.SmartParts.Contains(View))
                    {
                        workspace.Close(View);
                        return;
                    }
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed || !disposing)
                return;
            _disposed = true;
            WorkItem?.Items.Remove(this);
        }
    }

    public class VolatileState : IDisposable
    {
        private readonly State _state;
        private readonly Dictionary<string, object> _saved;

        public VolatileState(State state)
        {
            _state = state;
            lock (state)
                _saved = new Dictionary<string, object>(state.Values);
        }

        public void Dispose()
        {
            lock (_state)
                _state.Values = new Dictionary<string, object>(_saved);
        }
    }

    public class WorkItemActivationService : IWorkItemActivationService
    {
        private readonly List<WorkItem> _history = new List<WorkItem>();

        public WorkItem ActiveWorkItem { get; private set; }

        public void ChangeStatus(WorkItem workItem)
        {
            if (workItem == ActiveWorkItem || workItem.Status == WorkItemStatus.Terminated)
                return;
            var previous = ActiveWorkItem;
            ActiveWorkItem = workItem;
            _history.Remove(workItem);
            if (previous != null)
            {
                _history.Remove(previous);
                _history.Add(previous);
                previous.Deactivate();
            }
        }

        internal void OnTerminated(WorkItem workItem)
        {
            _history.Remove(workItem);
            if (ActiveWorkItem != workItem)
                return;
            ActiveWorkItem = null;
            _history.RemoveAll(w => w.Status == WorkItemStatus.Terminated);
            if (_history.Count > 0)
                _history[_history.Count - 1].Activate();
        }
    }

    public sealed class PublishBehavior : IDisposable
    {
        private static readonly object All = new object();
        [ThreadStatic]
        private static List<object> _suppressed;
        private readonly object _publisher;

        public PublishBehavior() : this(All, null)
        {
        }

        public PublishBehavior(object publisher, WorkItem workItem) : this(publisher, workItem, PublicationScope.WorkItem)
        {
        }

        public PublishBehavior(object publisher, WorkItem workItem, PublicationScope scope)
        {
            _publisher = publisher ?? All;
            (_suppressed ?? (_suppressed = new List<object>())).Add(_publisher);
        }

        internal static bool Suppresses(object publisher)
        {
            return _suppressed != null && (_suppressed.Contains(All) || _suppressed.Contains(publisher));
        }

        public void Dispose()
        {
            _suppressed?.Remove(_publisher);
        }
    }
}

namespace Microsoft.Practices.SmartClient.Library.Commands
{
    public class MyCommand : Command
    {
        public MyCommand(string name) : base(name)
        {
        }

        public void Execute(EventArgs e)
        {
            OnExecute(e ?? EventArgs.Empty);
        }
    }
}

namespace Microsoft.Practices.SmartClient.Library.Workspaces
{
    public class WindowSmartPartInfo : ISmartPartInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public bool Modal { get; set; }
        public bool ControlBox { get; set; } = true;
        public bool MinimizeBox { get; set; } = true;
        public bool MaximizeBox { get; set; } = true;
        public int Width { get; set; }
        public int Height { get; set; }
        public IDictionary<string, object> Keys { get; } = new Dictionary<string, object>();
    }
}

namespace Microsoft.Practices.SmartClient
{
    public interface ISmartClientView
    {
    }
}

namespace Microsoft.Practices.SmartClient.Data
{
    public interface IDataSyncInfo
    {
    }
}
