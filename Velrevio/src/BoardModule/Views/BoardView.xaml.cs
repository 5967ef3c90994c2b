using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Velrevio.BoardModule.ViewModels;
using Velrevio.Nui.Behaviors;

namespace Velrevio.BoardModule.Views
{
    /// <summary>
    /// The board: section and lane headers, then each row with its cells and cards.
    /// </summary>
    public partial class BoardView : UserControl
    {
        /// <summary>
        /// The loaded first sections (of the header and of each row); while the board's PinFirstSection
        /// is on they stay in view as the board scrolls sideways.
        /// </summary>
        private readonly HashSet<FrameworkElement> firstSections = new HashSet<FrameworkElement>();

        public BoardView()
        {
            InitializeComponent();
            DataContextChanged += (s, e) =>
            {
                if (e.NewValue is BoardViewModel board)
                    board.PropertyChanged += (o, a) =>
                    {
                        if (a.PropertyName == nameof(BoardViewModel.PinFirstSection))
                            foreach (var section in firstSections) Pin(section);
                    };
            };
        }

        private void Section_Loaded(object sender, RoutedEventArgs e)
        {
            var section = (FrameworkElement)sender;
            var container = (UIElement)section.TemplatedParent;
            if (ItemsControl.ItemsControlFromItemContainer(container).ItemContainerGenerator.IndexFromContainer(container) != 0
                || !firstSections.Add(section))
                return;
            // Drawn over the sections that scroll under it.
            Panel.SetZIndex(container, 1);
            Pin(section);
        }

        private void Section_Unloaded(object sender, RoutedEventArgs e)
        {
            var section = (FrameworkElement)sender;
            if (firstSections.Remove(section))
                Interaction.GetBehaviors(section).Clear();
        }

        private void Pin(FrameworkElement section)
        {
            var behaviors = Interaction.GetBehaviors(section);
            behaviors.Clear();
            section.RenderTransform = null;
            if (((BoardViewModel)DataContext).PinFirstSection)
                behaviors.Add(new FrozenBoardColumnBehavior());
        }
    }
}
