// Stand-in for SUT.PrintEngine, written from the project's calls.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using SUT.PrintEngine.ViewModels;

namespace SUT.PrintEngine.Views
{
    public interface IView
    {
        IViewModel ViewModel { get; set; }
    }

    /// <summary>A view that shows print previews: the pages are put into its preview container.</summary>
    public interface IPrintControlView : IView
    {
        StackPanel GetPagePreviewContainer();
    }

    /// <summary>The engine's preview: Print, Cancel and Landscape above the pages.</summary>
    public class PrintPreviewView : UserControl, IPrintControlView
    {
        readonly StackPanel pages = new StackPanel();
        IViewModel viewModel;

        public PrintPreviewView()
        {
            var bar = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(4) };
            bar.Children.Add(CommandButton("Print", nameof(APrintControlViewModel.PrintCommand)));
            bar.Children.Add(CommandButton("Cancel", nameof(APrintControlViewModel.CancelPrintCommand)));
            var landscape = new CheckBox { Content = "Landscape", VerticalAlignment = VerticalAlignment.Center };
            landscape.SetBinding(ToggleButton.IsCheckedProperty, new Binding(nameof(APrintControlViewModel.IsLandscape)) { Mode = BindingMode.TwoWay });
            bar.Children.Add(landscape);
            DockPanel.SetDock(bar, Dock.Top);
            var dock = new DockPanel { Background = Brushes.LightGray };
            dock.Children.Add(bar);
            dock.Children.Add(new ScrollViewer { Content = pages, HorizontalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = dock;
        }

        static Button CommandButton(string text, string command)
        {
            var button = new Button { Content = text, Margin = new Thickness(0, 0, 6, 0), Padding = new Thickness(10, 2, 10, 2) };
            button.SetBinding(ButtonBase.CommandProperty, command);
            return button;
        }

        public IViewModel ViewModel
        {
            get => viewModel;
            set => DataContext = viewModel = value;
        }

        public StackPanel GetPagePreviewContainer() => pages;
    }

    /// <summary>Shows one printed page in the preview.</summary>
    class PageHost : FrameworkElement
    {
        readonly Visual page;

        public PageHost(DocumentPage documentPage)
        {
            page = documentPage.Visual;
            AddVisualChild(page);
            Width = documentPage.Size.Width;
            Height = documentPage.Size.Height;
            ClipToBounds = true;
        }

        protected override int VisualChildrenCount => 1;
        protected override Visual GetVisualChild(int index) => page;
    }
}
