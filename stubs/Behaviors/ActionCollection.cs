// Stand-in for Behaviors.ActionCollection and Behaviors.IAction (Behaviors.Forms): the actions a behavior runs.
using System.Collections.ObjectModel;

namespace Behaviors
{
    public interface IAction
    {
        bool Execute(object sender, object parameter);
    }

    public class ActionCollection : Collection<IAction>
    {
    }
}
