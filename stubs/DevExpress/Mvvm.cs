// Stand-in for DevExpress (DevExpress.Mvvm.UI: EventToCommand and the Interaction.Behaviors attached
// collection): a behavior is attached to the element whose collection holds it; EventToCommand subscribes
// to that element's EventName event and runs its Command.
using System;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI.Interactivity")]

namespace DevExpress.Mvvm.UI.Interactivity
{
	public abstract class Behavior : Freezable
	{
		public DependencyObject AssociatedObject { get; private set; }

		public void Attach(DependencyObject obj) { AssociatedObject = obj; OnAttached(); }
		public void Detach() { OnDetaching(); AssociatedObject = null; }
		protected virtual void OnAttached() { }
		protected virtual void OnDetaching() { }
		protected override Freezable CreateInstanceCore() { return (Freezable)Activator.CreateInstance(GetType()); }
	}

	public class BehaviorCollection : FreezableCollection<Behavior>
	{
		internal DependencyObject Owner;

		public BehaviorCollection()
		{
			((INotifyCollectionChanged)this).CollectionChanged += (s, e) =>
			{
				if (e.OldItems != null) foreach (Behavior b in e.OldItems) if (b.AssociatedObject != null) b.Detach();
				if (e.NewItems != null && Owner != null) foreach (Behavior b in e.NewItems) b.Attach(Owner);
			};
		}

		protected override Freezable CreateInstanceCore() { return new BehaviorCollection(); }
	}

	public static class Interaction
	{
		public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
			if (behaviors == null) obj.SetValue(BehaviorsProperty, behaviors = new BehaviorCollection { Owner = obj });
			return behaviors;
		}
	}
}

namespace DevExpress.Mvvm.UI
{
	public class EventToCommand : Interactivity.Behavior
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand));
		public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register("CommandParameter", typeof(object), typeof(EventToCommand));

		EventInfo subscribed;
		Delegate handler;

		public string EventName { get; set; }
		public bool PassEventArgsToCommand { get; set; }
		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
		public object CommandParameter { get { return GetValue(CommandParameterProperty); } set { SetValue(CommandParameterProperty, value); } }

		protected override void OnAttached()
		{
			// Only public CLR events of the element's type are found here. With no EventName,
			// GetEvent throws ArgumentNullException in this stub, while DevExpress's
			// EventToCommand then handles Loaded.
			subscribed = AssociatedObject.GetType().GetEvent(EventName);
			handler = Delegate.CreateDelegate(subscribed.EventHandlerType, this, typeof(EventToCommand).GetMethod("OnEvent", BindingFlags.NonPublic | BindingFlags.Instance));
			subscribed.AddEventHandler(AssociatedObject, handler);
		}

		protected override void OnDetaching() { subscribed.RemoveEventHandler(AssociatedObject, handler); }

		void OnEvent(object sender, EventArgs e)
		{
			var parameter = CommandParameter ?? (PassEventArgsToCommand ? e : null);
			if (Command != null && Command.CanExecute(parameter)) Command.Execute(parameter);
		}
	}
}
