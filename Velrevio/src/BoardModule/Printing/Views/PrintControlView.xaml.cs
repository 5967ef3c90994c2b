/*
 * WPF user control that implements the print engine's IPrintControlView. It exposes its page
 * preview panel and uses the assigned view model as its DataContext. Its visibility, scaling and
 * enabling callbacks have empty bodies, and DocumentViewer returns null.
 */
using System.Windows;
using System.Windows.Controls;
using Velrevio.BoardModule.BoardUtils;
using SUT.PrintEngine.Views;

namespace Velrevio.BoardModule.Printing.Views
{
    public partial class PrintControlView : UserControl, IPrintControlView
    {
        private SUT.PrintEngine.ViewModels.APrintControlViewModel _viewModel;

        public PrintControlView()
        {
            this.InitializeComponent();
        }

        public DocumentViewer DocumentViewer
        {
            // Callers of this property always get null; the preview is reached through
            // GetPagePreviewContainer.
            get { return null; }
        }

        public StackPanel GetPagePreviewContainer()
        {
            return PagePreviewContainer;
        }

        public void PrintingOptionsWaitCurtainVisibility(bool isVisible)
        {
        }

        public void ScalePreviewNode(System.Windows.Media.ScaleTransform scaleTransform)
        {
        }

        public SUT.PrintEngine.ViewModels.IViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // A view model that does not derive from APrintControlViewModel becomes null
                // through the as cast, and DataContext is cleared along with it.
                _viewModel = value as SUT.PrintEngine.ViewModels.APrintControlViewModel;
                DataContext = _viewModel;
            }
        }

        public void EnablePrintingOptionsSet(bool isEnabled)
        {
        }

        public void ResizeButtonVisibility(bool isVisible)
        {
        }

        public void ScalePreviewPaneVisibility(bool isVisible)
        {
        }

        public void SetPageNumberVisibility(Visibility visibility)
        {
        }

        public void SetPrintingOptionsWaitCurtainVisibility(Visibility visibility)
        {
        }
    }
}
