/*
 * Tracks whether a member is selected, and the command that selects it.
 */
using System.Windows.Input;

namespace Velrevio.Ribbon.Configure
{
    public interface ISelectableMember
    {
        bool IsSelected { get; set; }
        ICommand SelectThis { get; set; }
    }
}
