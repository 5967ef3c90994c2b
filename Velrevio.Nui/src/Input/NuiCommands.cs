/*
 * Declares the routed AcceptEdit command, whose display text is "Accept Edit".
 */
using System.Windows.Input;

namespace Velrevio.Nui.Input
{
    public class NuiCommands
    {
        public static RoutedUICommand AcceptEdit = new RoutedUICommand("Accept Edit", "AcceptEdit", typeof(NuiCommands));
    }
}
