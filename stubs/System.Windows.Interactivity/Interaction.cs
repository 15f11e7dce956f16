// Stand-in for System.Windows.Interactivity (System.Windows.Interactivity.WPF is not served by
// NuGet): the attached triggers, the event trigger and the command action that the views use,
// and the trigger-action base of Prism's PopupWindowAction.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media.Animation;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// Holds the triggers attached to an element.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty =
            DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        /// <summary>
        /// Gets the element's triggers, creating the collection on first use. The collection is
        /// stored on the element, so bindings in its actions see the element's DataContext.
        /// </summary>
        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            var triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }

            return triggers;
        }
    }

    /// <summary>
    /// The triggers of one element; each trigger added is attached to that element.
    /// </summary>
    public sealed class TriggerCollection : FreezableCollection<TriggerBase>
    {
        internal TriggerCollection(DependencyObject associatedObject)
        {
            ((INotifyCollectionChanged)this).CollectionChanged += (sender, e) =>
            {
                if (e.NewItems == null)
                {
                    return;
                }

                foreach (TriggerBase trigger in e.NewItems)
                {
                    trigger.Attach(associatedObject);
                }
            };
        }
    }

    /// <summary>
    /// A trigger that runs its actions on the element it is attached to.
    /// </summary>
    [ContentProperty("Actions")]
    public abstract class TriggerBase : Animatable
    {
        private static readonly DependencyPropertyKey ActionsPropertyKey =
            DependencyProperty.RegisterReadOnly("Actions", typeof(FreezableCollection<TriggerAction>), typeof(TriggerBase), new PropertyMetadata());

        protected TriggerBase()
        {
            SetValue(ActionsPropertyKey, new FreezableCollection<TriggerAction>());
        }

        public FreezableCollection<TriggerAction> Actions => (FreezableCollection<TriggerAction>)GetValue(ActionsPropertyKey.DependencyProperty);

        protected DependencyObject AssociatedObject { get; private set; }

        internal void Attach(DependencyObject associatedObject)
        {
            AssociatedObject = associatedObject;
            OnAttached();
        }

        protected virtual void OnAttached()
        {
        }

        protected void InvokeActions(object parameter)
        {
            foreach (TriggerAction action in Actions)
            {
                action.CallInvoke(AssociatedObject, parameter);
            }
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// Runs its actions each time the named event of its element is raised.
    /// </summary>
    public class EventTrigger : TriggerBase
    {
        private string eventName;
        private bool subscribed;

        public string EventName
        {
            get => eventName;
            set
            {
                eventName = value;
                Subscribe();
            }
        }

        protected override void OnAttached()
        {
            Subscribe();
        }

        // XAML may set the name before or after the trigger is attached; whichever comes last
        // subscribes.
        private void Subscribe()
        {
            if (subscribed || AssociatedObject == null || eventName == null)
            {
                return;
            }

            EventInfo eventInfo = AssociatedObject.GetType().GetEvent(eventName);
            MethodInfo handler = typeof(EventTrigger).GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance);
            eventInfo.AddEventHandler(AssociatedObject, Delegate.CreateDelegate(eventInfo.EventHandlerType, this, handler));
            subscribed = true;
        }

        private void OnEvent(object sender, EventArgs e)
        {
            InvokeActions(e);
        }
    }

    /// <summary>
    /// An action run by a trigger on the trigger's element.
    /// </summary>
    public abstract class TriggerAction : Animatable
    {
        protected DependencyObject AssociatedObject { get; private set; }

        protected abstract void Invoke(object parameter);

        internal void CallInvoke(DependencyObject associatedObject, object parameter)
        {
            AssociatedObject = associatedObject;
            Invoke(parameter);
        }

        protected override Freezable CreateInstanceCore()
        {
            return (Freezable)Activator.CreateInstance(GetType());
        }
    }

    /// <summary>
    /// An action whose element has the type T.
    /// </summary>
    public abstract class TriggerAction<T> : TriggerAction
        where T : DependencyObject
    {
        protected new T AssociatedObject => (T)base.AssociatedObject;
    }

    /// <summary>
    /// Executes its command with its parameter, when the command can execute.
    /// </summary>
    public sealed class InvokeCommandAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(InvokeCommandAction));

        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        protected override void Invoke(object parameter)
        {
            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter))
            {
                command.Execute(CommandParameter);
            }
        }
    }
}
