// Stands in for the Composite UI Application Block core: work items, state, services, items, commands, workspaces.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.EventBroker;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.SmartClient.Library.Commands;

namespace Microsoft.Practices.CompositeUI
{
    public enum WorkItemStatus
    {
        Active,
        Inactive,
        Terminated
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter)]
    public class ServiceDependencyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class StateAttribute : Attribute
    {
        public StateAttribute(string key)
        {
            Key = key;
        }

        public string Key { get; }
    }

    public interface IWorkItemActivationService
    {
        void ChangeStatus(WorkItem workItem);
    }

    public class ModuleInit
    {
        public virtual void AddServices()
        {
        }

        public virtual void Load()
        {
        }
    }

    public class State
    {
        private readonly WorkItem _owner;
        internal Dictionary<string, object> Values = new Dictionary<string, object>();

        internal State(WorkItem owner)
        {
            _owner = owner;
        }

        public object this[string key]
        {
            get
            {
                lock (this)
                {
                    if (Values.TryGetValue(key, out var value))
                        return value;
                }
                return _owner?.Parent?.State[key];
            }
            set
            {
                lock (this)
                    Values[key] = value;
            }
        }

        public bool Contains(string key)
        {
            lock (this)
                return Values.ContainsKey(key);
        }

        public void Remove(string key)
        {
            lock (this)
                Values.Remove(key);
        }

        public ICollection<string> Keys
        {
            get { lock (this) return Values.Keys.ToList(); }
        }
    }

    public class WorkItem
    {
        private WorkItem _parent;
        private EventBrokerService _broker;

        public WorkItem()
        {
            EventBrokerService.CaptureUserInterface();
            State = new State(this);
            Services = new ServiceCollection(this);
            Items = new ManagedObjectCollection(this);
            WorkItems = new WorkItemCollection(this);
            Commands = new CommandCollection(this);
            Workspaces = new WorkspaceCollection(this);
            Status = WorkItemStatus.Inactive;
        }

        public string ID { get; internal set; } = Guid.NewGuid().ToString();
        public WorkItem Parent => _parent;
        public WorkItem RootWorkItem => _parent == null ? this : _parent.RootWorkItem;
        public WorkItemStatus Status { get; private set; }
        public State State { get; }
        public ServiceCollection Services { get; }
        public ManagedObjectCollection Items { get; }
        public WorkItemCollection WorkItems { get; }
        public CommandCollection Commands { get; }
        public WorkspaceCollection Workspaces { get; }

        public event EventHandler Activated;
        public event EventHandler Deactivated;
        public event EventHandler RunStarted;
        public event EventHandler Terminated;

        internal EventBrokerService Broker => _parent != null ? RootWorkItem.Broker : (_broker ?? (_broker = new EventBrokerService()));

        internal IWorkItemActivationService ActivationService => Services.Get<IWorkItemActivationService>();

        internal void SetParent(WorkItem parent)
        {
            _parent = parent;
        }

        public void Run()
        {
            OnRunStarted();
        }

        protected virtual void OnRunStarted()
        {
            RunStarted?.Invoke(this, EventArgs.Empty);
        }

        protected internal virtual void OnBuiltUp()
        {
        }

        public void Activate()
        {
            if (Status == WorkItemStatus.Terminated)
                return;
            ActivationService?.ChangeStatus(this);
            if (Status != WorkItemStatus.Active)
            {
                Status = WorkItemStatus.Active;
                Activated?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Deactivate()
        {
            if (Status != WorkItemStatus.Active)
                return;
            Status = WorkItemStatus.Inactive;
            Deactivated?.Invoke(this, EventArgs.Empty);
        }

        public void Terminate()
        {
            if (Status == WorkItemStatus.Terminated)
                return;
            foreach (var child in WorkItems.ToList())
                child.Terminate();
            foreach (var item in Items.ToList())
            {
                Items.Remove(item);
                if (item is IDisposable disposable)
                {
                    try
                    {
                        disposable.Dispose();
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
            var activation = ActivationService;
            Status = WorkItemStatus.Terminated;
            (activation as Microsoft.Practices.SmartClient.Library.WorkItemActivationService)?.OnTerminated(this);
            Terminated?.Invoke(this, EventArgs.Empty);
            _parent?.WorkItems.Detach(this);
        }

        public ModuleInit LoadModule(Type moduleType)
        {
            var module = (ModuleInit)Items.AddNew(moduleType);
            module.AddServices();
            module.Load();
            return module;
        }

        public object BuildUp(object item)
        {
            return Items.Add(item);
        }
    }

    public class ServiceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        internal ServiceCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public TService Add<TService>(TService service)
        {
            Add(typeof(TService), service);
            return service;
        }

        /// <summary>
        /// A second service of the same type silently replaces the first in this stub, whereas the
        /// library throws an ArgumentException when that type is already registered.
        /// </summary>
        public void Add(Type serviceType, object service)
        {
            lock (_services)
                _services[serviceType] = service;
        }

        public TService AddNew<TService>()
        {
            return AddNew<TService, TService>();
        }

        public TService AddNew<TImplementation, TService>() where TImplementation : TService
        {
            var service = (TService)Builder.Create(typeof(TImplementation), _owner);
            Add(typeof(TService), service);
            Builder.BuildUp(service, _owner, null);
            return service;
        }

        public void Remove<TService>()
        {
            lock (_services)
                _services.Remove(typeof(TService));
        }

        public TService Get<TService>()
        {
            return (TService)Get(typeof(TService));
        }

        /// <summary>
        /// ensureExists is ignored here, so a missing service gives null, unlike the library, which
        /// throws ServiceMissingException when ensureExists is true.
        /// </summary>
        public TService Get<TService>(bool ensureExists)
        {
            return Get<TService>();
        }

        public object Get(Type serviceType)
        {
            for (var wi = _owner; wi != null; wi = wi.Parent)
            {
                var found = wi.Services.Find(serviceType);
                if (found != null)
                    return found;
            }
            return null;
        }

        public bool Contains(Type serviceType)
        {
            return Get(serviceType) != null;
        }

        private object Find(Type serviceType)
        {
            lock (_services)
            {
                if (_services.TryGetValue(serviceType, out var service))
                    return service;
                return _services.Values.FirstOrDefault(serviceType.IsInstanceOfType);
            }
        }
    }

    public class ManagedObjectCollection : IEnumerable<object>
    {
        private readonly WorkItem _owner;
        private readonly List<object> _items = new List<object>();

        internal ManagedObjectCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public int Count => _items.Count;

        public bool Contains(object item)
        {
            return _items.Contains(item);
        }

        public T AddNew<T>()
        {
            return (T)AddNew(typeof(T));
        }

        public T AddNew<T>(string id)
        {
            return (T)Add(Builder.Create(typeof(T), _owner), id);
        }

        public object AddNew(Type type)
        {
            return Add(Builder.Create(type, _owner));
        }

        public T Add<T>(T item)
        {
            return (T)Add(item, null);
        }

        public object Add(object item, string id)
        {
            if (item == null || _items.Contains(item))
                return item;
            _items.Add(item);
            Builder.BuildUp(item, _owner, id ?? Guid.NewGuid().ToString());
            return item;
        }

        public void Remove(object item)
        {
            if (item == null || !_items.Remove(item))
                return;
            Builder.TearDown(item, _owner);
        }

        public IEnumerable<T> FindByType<T>()
        {
            return _items.OfType<T>().ToList();
        }

        public IEnumerator<object> GetEnumerator()
        {
            return _items.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class WorkItemCollection : IEnumerable<WorkItem>
    {
        private readonly WorkItem _owner;
        private readonly List<WorkItem> _children = new List<WorkItem>();

        internal WorkItemCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public int Count => _children.Count;

        public T AddNew<T>() where T : WorkItem
        {
            return (T)AddNew(typeof(T));
        }

        public WorkItem AddNew(Type type)
        {
            var child = (WorkItem)Builder.Create(type, _owner);
            child.SetParent(_owner);
            _children.Add(child);
            child.OnBuiltUp();
            return child;
        }

        internal void Detach(WorkItem child)
        {
            _children.Remove(child);
        }

        public IEnumerator<WorkItem> GetEnumerator()
        {
            return _children.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class CommandCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, Command> _commands = new Dictionary<string, Command>();

        internal CommandCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public Command this[string name]
        {
            get
            {
                var found = Get(name);
                if (found != null)
                    return found;
                lock (_commands)
                {
                    if (!_commands.TryGetValue(name, out var command))
                        _commands[name] = command = new MyCommand(name);
                    return command;
                }
            }
        }

        public Command Get(string name)
        {
            for (var wi = _owner; wi != null; wi = wi.Parent)
            {
                lock (wi.Commands._commands)
                {
                    if (wi.Commands._commands.TryGetValue(name, out var command))
                        return command;
                }
            }
            return null;
        }

        public bool Contains(string name)
        {
            return Get(name) != null;
        }
    }

    public class WorkspaceCollection
    {
        private readonly WorkItem _owner;
        private readonly Dictionary<string, IWorkspace> _workspaces = new Dictionary<string, IWorkspace>();

        internal WorkspaceCollection(WorkItem owner)
        {
            _owner = owner;
        }

        public IWorkspace this[string name] => Get(name);

        public IWorkspace Add(IWorkspace workspace, string name)
        {
            _workspaces[name] = workspace;
            return workspace;
        }

        public IWorkspace Get(string name)
        {
            for (var wi = _owner; wi != null; wi = wi.Parent)
            {
                if (wi.Workspaces._workspaces.TryGetValue(name, out var workspace))
                    return workspace;
            }
            return null;
        }

        internal IEnumerable<IWorkspace> All => _workspaces.Values;
    }
}

namespace Microsoft.Practices.CompositeUI.Collections
{
    public static class CommandStatus
    {
        public const Commands.CommandStatus Enabled = Commands.CommandStatus.Enabled;
        public const Commands.CommandStatus Disabled = Commands.CommandStatus.Disabled;
        public const Commands.CommandStatus Unavailable = Commands.CommandStatus.Unavailable;
        public const Commands.CommandStatus Hidden = Commands.CommandStatus.Hidden;
        public const Commands.CommandStatus Visible = Commands.CommandStatus.Visible;
    }
}

namespace Microsoft.Practices.CompositeUI.Services
{
    public class ServiceMissingException : Exception
    {
        public ServiceMissingException(Type serviceType) : base("Service missing: " + serviceType)
        {
        }
    }
}

namespace Microsoft.Practices.CompositeUI.Utility
{
    public static class ArgumentGuard
    {
        public static void NotNull(object value, string name)
        {
            if (value == null)
                throw new ArgumentNullException(name);
        }
    }
}

namespace Microsoft.Practices.CompositeUI.UIElements
{
    public interface IUIExtensionSite
    {
    }
}

namespace Microsoft.Practices.CompositeUI.BlockServices
{
    public interface IBlockServiceInfo
    {
    }
}
