// Stands in for the WPF behaviors library (System.Windows.Interactivity).
using System;
using System.Collections.ObjectModel;

namespace System.Windows.Interactivity
{
    public abstract class Behavior : DependencyObject
    {
        private readonly Type _type;

        protected Behavior(Type associatedType)
        {
            _type = associatedType;
        }

        protected DependencyObject AssociatedObjectBase { get; private set; }

        /// <summary>
        /// Nothing here refuses a behavior that is already attached to another object, and
        /// attaching again reruns OnAttached. The WPF behaviors library throws
        /// InvalidOperationException when a behavior is hosted a second time.
        /// </summary>
        public void Attach(DependencyObject element)
        {
            if (element != null && !_type.IsInstanceOfType(element))
            {
                throw new InvalidOperationException("Behavior cannot be attached to " + element.GetType().Name);
            }
            AssociatedObjectBase = element;
            OnAttached();
        }

        public void Detach()
        {
            OnDetaching();
            AssociatedObjectBase = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }

    public abstract class Behavior<T> : Behavior where T : DependencyObject
    {
        protected Behavior() : base(typeof(T))
        {
        }

        protected T AssociatedObject => (T)AssociatedObjectBase;
    }

    public class BehaviorCollection : Collection<Behavior>
    {
        private readonly DependencyObject _owner;

        internal BehaviorCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, Behavior item)
        {
            base.InsertItem(index, item);
            item.Attach(_owner);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Detach();
            base.RemoveItem(index);
        }
    }

    public static class Interaction
    {
        private static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "ShadowBehaviors", typeof(BehaviorCollection), typeof(Interaction));

        public static BehaviorCollection GetBehaviors(DependencyObject obj)
        {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if (behaviors == null)
            {
                behaviors = new BehaviorCollection(obj);
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
