// Stand-in for SUT.PrintEngine, written from the project's calls.
using System;
using System.ComponentModel;
using System.Printing;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Practices.Unity;
using SUT.PrintEngine.Paginators;
using SUT.PrintEngine.Utils;
using SUT.PrintEngine.Views;

namespace SUT.PrintEngine.ViewModels
{
    public interface IViewModel
    {
        IView View { get; }
    }

    /// <summary>
    /// A print preview: when its view is loaded, the paginator made by CreatePaginator splits the
    /// visual into pages, which the view shows; Print sends them to the printer chosen in WPF's
    /// PrintDialog.
    /// </summary>
    public abstract class APrintControlViewModel : IViewModel, INotifyPropertyChanged
    {
        ICommand cancelPrintCommand;
        PageOrientation pageOrientation = PageOrientation.Portrait;
        bool previewShown;

        protected APrintControlViewModel(IPrintControlView view, IUnityContainer unityContainer)
        {
            View = view;
            view.ViewModel = this;
            PrintCommand = new RelayCommand(Print);
            CurrentPrinterName = PrintUtility.GetPrintQueue(null)?.FullName;
            if (view is FrameworkElement element)
                element.Loaded += (s, e) => ShowPreview(PrinterPageSize());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public IView View { get; }
        public string CurrentPrinterName { get; set; }
        public DrawingVisual DrawingVisual { get; set; }
        public DocumentPaginator Paginator { get; set; }
        public ICommand PrintCommand { get; }

        public ICommand CancelPrintCommand
        {
            get => cancelPrintCommand;
            set { cancelPrintCommand = value; OnPropertyChanged(); }
        }

        public PageOrientation PageOrientation
        {
            get => pageOrientation;
            set
            {
                if (pageOrientation == value) return;
                pageOrientation = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(IsLandscape));
                if (previewShown)
                    ShowPreview(PrinterPageSize());
            }
        }

        public bool IsLandscape
        {
            get => PageOrientation == PageOrientation.Landscape;
            set => PageOrientation = value ? PageOrientation.Landscape : PageOrientation.Portrait;
        }

        /// <summary>Sets Paginator for pages of printSize (orientation applied).</summary>
        protected abstract void CreatePaginator(DrawingVisual visual, Size printSize);

        Size PrinterPageSize() => PrintUtility.GetPageSize(PrintUtility.GetPrintQueue(CurrentPrinterName)?.UserPrintTicket, PageOrientation);

        void ShowPreview(Size printSize)
        {
            previewShown = true;
            CreatePaginator(DrawingVisual, printSize);
            var container = ((IPrintControlView)View).GetPagePreviewContainer();
            container.Children.Clear();
            for (var i = 0; i < Paginator.PageCount; i++)
            {
                container.Children.Add(new Border
                {
                    Background = Brushes.White,
                    BorderBrush = Brushes.Gray,
                    BorderThickness = new Thickness(1),
                    Margin = new Thickness(10),
                    HorizontalAlignment = HorizontalAlignment.Center,
                    Child = new PageHost(Paginator.GetPage(i))
                });
            }
        }

        void Print()
        {
            var dialog = new PrintDialog();
            dialog.PrintTicket.PageOrientation = PageOrientation;
            if (dialog.ShowDialog() != true) return;
            CurrentPrinterName = dialog.PrintQueue.FullName;
            pageOrientation = dialog.PrintTicket.PageOrientation ?? pageOrientation;
            OnPropertyChanged(nameof(PageOrientation));
            OnPropertyChanged(nameof(IsLandscape));
            // The preview is made again for the chosen printer and paper, and those pages are printed.
            ShowPreview(PrintUtility.GetPageSize(dialog.PrintTicket, pageOrientation));
            dialog.PrintDocument(Paginator, "Print");
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>Preview of a whole visual, cut into pages of the printable size.</summary>
    public class PrintControlViewModel : APrintControlViewModel
    {
        public PrintControlViewModel(IPrintControlView view, IUnityContainer unityContainer) : base(view, unityContainer) { }

        protected override void CreatePaginator(DrawingVisual visual, Size printSize) =>
            Paginator = new VisualPaginator(visual, printSize, PrintUtility.GetPageMargin(CurrentPrinterName));
    }

    /// <summary>Preview of a table described by PrintTableDefination.</summary>
    public class ItemsPrintControlViewModel : APrintControlViewModel
    {
        public ItemsPrintControlViewModel(IPrintControlView view, IUnityContainer unityContainer) : base(view, unityContainer) { }

        public PrintTableDefinition PrintTableDefination { get; set; }

        protected override void CreatePaginator(DrawingVisual visual, Size printSize) =>
            Paginator = new ItemsPaginator(visual, printSize, PrintUtility.GetPageMargin(CurrentPrinterName), PrintTableDefination);
    }

    class RelayCommand : ICommand
    {
        readonly Action execute;

        public RelayCommand(Action execute) => this.execute = execute;

        public event EventHandler CanExecuteChanged { add { } remove { } }
        public bool CanExecute(object parameter) => true;
        public void Execute(object parameter) => execute();
    }
}
