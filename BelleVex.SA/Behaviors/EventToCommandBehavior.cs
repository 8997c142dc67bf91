/*
 * Binds a named event of a visual element to an ICommand without code-behind. On attach it looks
 * up the event by reflection, wraps OnEvent in a delegate of that event's own handler type and
 * subscribes it. On detach it removes that same delegate. Each raise of the event then runs the
 * command with CommandParameter, or with the event arguments when no parameter is set.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Xamarin.Forms;

namespace BelleVex.SA.Behaviors
{
    /// <summary>
    /// Runs Command when the element raises the event named EventName. The parameter is
    /// CommandParameter when set, else the event's arguments.
    /// </summary>
    public class EventToCommandBehavior : BindableBehavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(nameof(CommandParameter), typeof(object), typeof(EventToCommandBehavior));

        /// <summary>
        /// Both are filled on attach and kept, because unsubscribing needs the exact delegate
        /// instance that was added.
        /// </summary>
        private EventInfo _eventInfo;
        private Delegate _handler;

        public string EventName
        {
            get { return (string)GetValue(EventNameProperty); }
            set { SetValue(EventNameProperty, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        protected override void OnAttachedTo(VisualElement visualElement)
        {
            base.OnAttachedTo(visualElement);
            // EventName must name an event of the element's runtime type and be set before the
            // behavior is attached; otherwise attaching throws.
            _eventInfo = AssociatedObject.GetType().GetRuntimeEvent(EventName) ?? throw new ArgumentException($"EventToCommandBehavior: cannot find an event named '{EventName}'");
            var invoke = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            // The delegate gets the event's own handler type, so one OnEvent serves many events;
            // its object parameters accept the sender and any reference-type event arguments.
            _handler = invoke.CreateDelegate(_eventInfo.EventHandlerType, this);
            _eventInfo.AddEventHandler(AssociatedObject, _handler);
        }

        protected override void OnDetachingFrom(VisualElement view)
        {
            // _eventInfo is still null if attaching never got this far, and the null check then
            // skips the removal.
            _eventInfo?.RemoveEventHandler(view, _handler);
            base.OnDetachingFrom(view);
        }

        private void OnEvent(object sender, object eventArgs)
        {
            // A set CommandParameter wins, so the event arguments reach the command only while no
            // parameter is bound.
            var parameter = CommandParameter ?? eventArgs;
            // CanExecute is asked with the same parameter that Execute will receive, so a command
            // that refuses it is skipped silently.
            if (Command != null && Command.CanExecute(parameter))
            {
                Command.Execute(parameter);
            }
        }
    }
}
