using System;
using System.Windows;

namespace MiveTra.Base.UI.Behavior
{
    /// <summary>
    /// Base of the behaviours: attached to one object of type T at a time.
    /// </summary>
    public abstract class BehaviorBase<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// The object the behaviour is attached to, or null.
        /// </summary>
        public T AssociatedObject { get; private set; }

        public void Attach(T associatedObject)
        {
            if (associatedObject == null)
            {
                throw new ArgumentNullException("associatedObject");
            }
            if (AssociatedObject != null)
            {
                throw new InvalidOperationException("The behavior is already attached.");
            }
            AssociatedObject = associatedObject;
            OnAttached();
        }

        public void Detach()
        {
            if (AssociatedObject == null)
            {
                return;
            }
            OnDetaching();
            AssociatedObject = null;
        }

        protected virtual void OnAttached()
        {
        }

        protected virtual void OnDetaching()
        {
        }
    }
}
