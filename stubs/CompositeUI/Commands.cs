// Stands in for the command table of the Composite UI Application Block.
using System;
using System.Linq;

namespace Microsoft.Practices.CompositeUI.Commands
{
    public enum CommandStatus
    {
        Enabled,
        Disabled,
        Unavailable,
        /// <summary>
        /// Hidden and Visible are extra in this stub; the library's CommandStatus has only Enabled,
        /// Disabled and Unavailable.
        /// </summary>
        Hidden,
        Visible
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class CommandHandlerAttribute : Attribute
    {
        public CommandHandlerAttribute(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; }
    }

    public class Command
    {
        private readonly object _sync = new object();
        private EventHandler _executeAction;
        private CommandStatus _status = CommandStatus.Enabled;

        public Command(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public CommandStatus Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;
                _status = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler Changed;

        public event EventHandler ExecuteAction
        {
            add
            {
                lock (_sync)
                {
                    if (value != null && (_executeAction == null || !_executeAction.GetInvocationList().Contains(value)))
                        _executeAction += value;
                }
            }
            remove
            {
                lock (_sync)
                    _executeAction -= value;
            }
        }

        public void Execute()
        {
            OnExecute(EventArgs.Empty);
        }

        protected void OnExecute(EventArgs e)
        {
            if (Status != CommandStatus.Enabled)
                return;
            EventHandler handlers;
            lock (_sync)
                handlers = _executeAction;
            handlers?.Invoke(this, e);
        }
    }
}
