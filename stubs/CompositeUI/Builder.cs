// Stands in for the object builder of the Composite UI Application Block: construction, injection, build-up and teardown.
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Practices.CompositeUI.Commands;
using Microsoft.Practices.CompositeUI.SmartParts;
using Microsoft.Practices.ObjectBuilder;

namespace Microsoft.Practices.CompositeUI
{
    internal interface IBuildAware
    {
        void BuiltUp(string id);
        void TearingDown();
    }

    internal static class Builder
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        private static readonly ConditionalWeakTable<object, WorkItem> Owners = new ConditionalWeakTable<object, WorkItem>();

        internal static WorkItem OwnerOf(object item)
        {
            return item != null && Owners.TryGetValue(item, out var owner) ? owner : null;
        }

        internal static object Create(Type type, WorkItem workItem)
        {
            var ctors = type.GetConstructors(Members);
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectionConstructorAttribute), true))
                       ?? ctors.FirstOrDefault(c => c.GetParameters().Length == 0)
                       ?? (ctors.Length == 1 ? ctors[0] : null);
            if (ctor == null)
                throw new InvalidOperationException("No constructor to build " + type);
            var args = ctor.GetParameters()
                .Select(p => Resolve(p.ParameterType, p.IsDefined(typeof(CreateNewAttribute), true), workItem))
                .ToArray();
            try
            {
                return ctor.Invoke(args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static object Resolve(Type type, bool createNew, WorkItem workItem)
        {
            if (createNew)
                return workItem.Items.AddNew(type);
            if (typeof(WorkItem).IsAssignableFrom(type) && type.IsInstanceOfType(workItem))
                return workItem;
            return workItem.Services.Get(type);
        }

        internal static bool Own(MemberInfo member)
        {
            return !member.DeclaringType.Assembly.GlobalAssemblyCache;
        }

        private static T Attr<T>(MemberInfo member) where T : Attribute
        {
            return (T)Attribute.GetCustomAttribute(member, typeof(T), true);
        }

        private static void Set(PropertyInfo property, object target, object value)
        {
            var setter = property.GetSetMethod(true);
            // A missing service or a mismatched value leaves the property unset without error in
            // this stub, unlike the block, which throws when a required service dependency cannot
            // be found.
            if (setter == null || value == null || !property.PropertyType.IsInstanceOfType(value))
                return;
            try
            {
                setter.Invoke(target, new[] { value });
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void BuildUp(object item, WorkItem workItem, string id)
        {
            Owners.Remove(item);
            Owners.Add(item, workItem);
            var type = item.GetType();
            var properties = type.GetProperties(Members).Where(p => Own(p) && p.GetIndexParameters().Length == 0).ToList();
            foreach (var p in properties.Where(p => Attr<ServiceDependencyAttribute>(p) != null))
                Set(p, item, Resolve(p.PropertyType, false, workItem));
            foreach (var p in properties)
            {
                var state = Attr<StateAttribute>(p);
                if (state != null)
                    Set(p, item, workItem.State[state.Key]);
            }
            foreach (var p in properties.Where(p => Attr<CreateNewAttribute>(p) != null))
                Set(p, item, workItem.Items.AddNew(p.PropertyType));
            workItem.Broker.Register(item, workItem);
            ForEachCommandHandler(item, workItem, (command, handler) => command.ExecuteAction += handler);
            (item as IBuildAware)?.BuiltUp(id);
            if (item is Form form)
                TrackActivation(form, workItem);
            if (item is Control control)
            {
                control.Enter -= ActivateOwner;
                control.Enter += ActivateOwner;
                BuildChildren(control, workItem);
            }
        }

        internal static void TearDown(object item, WorkItem workItem)
        {
            (item as IBuildAware)?.TearingDown();
            workItem.Broker.Unregister(item);
            ForEachCommandHandler(item, workItem, (command, handler) => command.ExecuteAction -= handler);
            Owners.Remove(item);
        }

        private static void ForEachCommandHandler(object item, WorkItem workItem, Action<Command, EventHandler> action)
        {
            foreach (var method in item.GetType().GetMethods(Members).Where(Own))
            {
                foreach (CommandHandlerAttribute a in Attribute.GetCustomAttributes(method, typeof(CommandHandlerAttribute), true))
                {
                    var handler = (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), item, method, false);
                    if (handler != null)
                        action(workItem.Commands[a.CommandName], handler);
                }
            }
        }

        private static void BuildChildren(Control parent, WorkItem workItem)
        {
            foreach (Control child in parent.Controls.Cast<Control>().ToList())
            {
                if (child.GetType().IsDefined(typeof(SmartPartAttribute), true) || child is IWorkspace)
                {
                    if (OwnerOf(child) == null)
                        workItem.Items.Add(child);
                }
                else
                {
                    BuildChildren(child, workItem);
                }
            }
        }

        // The work item whose view has the focus is the active one.
        private static void ActivateOwner(object sender, EventArgs e)
        {
            OwnerOf(sender)?.Activate();
        }

        private static WorkItem FocusedOwner(Form form)
        {
            Control control = form.ActiveControl;
            while (control is ContainerControl container && container.ActiveControl != null)
                control = container.ActiveControl;
            WorkItem owner = null;
            for (; owner == null && control != null && control != form; control = control.Parent)
                owner = OwnerOf(control);
            return owner;
        }

        private static void TrackActivation(Form form, WorkItem workItem)
        {
            WorkItem previous = null;
            EventHandler activate = (s, e) =>
            {
                var service = workItem.ActivationService as Microsoft.Practices.SmartClient.Library.WorkItemActivationService;
                var target = FocusedOwner(form) ?? workItem;
                if (service == null || service.ActiveWorkItem == target || target.Status == WorkItemStatus.Terminated)
                    return;
                previous = service.ActiveWorkItem;
                target.Activate();
            };
            form.Load += activate;
            form.Activated += activate;
            form.FormClosed += (s, e) =>
            {
                var service = workItem.ActivationService as Microsoft.Practices.SmartClient.Library.WorkItemActivationService;
                if (service != null && service.ActiveWorkItem == workItem && previous != null && previous.Status != WorkItemStatus.Terminated)
                    previous.Activate();
            };
        }
    }
}
