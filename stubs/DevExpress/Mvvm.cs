// Plain stand-in for DevExpress (DevExpress.Mvvm.UI: EventToCommand and the Interaction.Behaviors
// attached collection); builds only, no DevExpress behaviour.
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI")]
[assembly: XmlnsDefinition("http://schemas.devexpress.com/winfx/2008/xaml/mvvm", "DevExpress.Mvvm.UI.Interactivity")]

namespace DevExpress.Mvvm.UI.Interactivity
{
	public abstract class Behavior : Freezable
	{
		protected override Freezable CreateInstanceCore() { return (Freezable)Activator.CreateInstance(GetType()); }
	}

	public class BehaviorCollection : FreezableCollection<Behavior> { }

	public static class Interaction
	{
		public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached("Behaviors", typeof(BehaviorCollection), typeof(Interaction));

		public static BehaviorCollection GetBehaviors(DependencyObject obj)
		{
			var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
			if (behaviors == null) obj.SetValue(BehaviorsProperty, behaviors = new BehaviorCollection());
			return behaviors;
		}
	}
}

namespace DevExpress.Mvvm.UI
{
	public class EventToCommand : Interactivity.Behavior
	{
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register("Command", typeof(ICommand), typeof(EventToCommand));

		public string EventName { get; set; }
		public ICommand Command { get { return (ICommand)GetValue(CommandProperty); } set { SetValue(CommandProperty, value); } }
	}
}
