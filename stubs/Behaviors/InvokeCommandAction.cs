// Stand-in for Behaviors.InvokeCommandAction (Behaviors.Forms): executes Command with the event's args.
using System.Windows.Input;
using Xamarin.Forms;

namespace Behaviors
{
    public class InvokeCommandAction : BindableObject, IAction
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(InvokeCommandAction));

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public bool Execute(object sender, object parameter)
        {
            // This stub always passes the event args to Command, whereas Behaviors.Forms can also
            // pass a CommandParameter or a converter's value.
            if (Command == null || !Command.CanExecute(parameter))
                return false;
            Command.Execute(parameter);
            return true;
        }
    }
}
