using System.Windows.Controls;

namespace Velrevio.Nui
{
    /// <summary>The text box that FocusOnTextChangedEvent and SelectTextAction work on.</summary>
    public class TextBox2 : TextBox
    {
    }
}
