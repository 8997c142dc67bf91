/*
 * A Xamarin.Forms behavior base class that keeps its own BindingContext equal to that of the
 * element it is attached to. It copies the context once on attach and again on every
 * BindingContextChanged event, so bindings set on the behavior resolve against the element's view
 * model.
 */
using Xamarin.Forms;

namespace BelleVex.SA.Behaviors
{
    public class BindableBehavior<T> : Behavior<T> where T : BindableObject
    {
        public T AssociatedObject { get; private set; }

        protected override void OnAttachedTo(T visualElement)
        {
            base.OnAttachedTo(visualElement);
            // The element is kept so that OnBindingContextChanged can read its current context
            // later.
            AssociatedObject = visualElement;

            // A null context is not copied at attach time; a later change event still copies
            // whatever the element then has.
            if (visualElement.BindingContext != null)
            {
                BindingContext = visualElement.BindingContext;
            }

            visualElement.BindingContextChanged += OnBindingContextChanged;
        }

        void OnBindingContextChanged(object sender, System.EventArgs e)
        {
            OnBindingContextChanged();
        }

        protected override void OnDetachingFrom(T view)
        {
            // Removes the handler subscribed in OnAttachedTo.
            view.BindingContextChanged -= OnBindingContextChanged;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            BindingContext = AssociatedObject.BindingContext;
        }
    }
}
