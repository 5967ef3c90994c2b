namespace Velrevio.TabsViews.Board.Ribbon {

  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for SearchBox.xaml
  /// </summary>
  public partial class SearchBox : UserControl {

    public SearchBox() {
      // Without this call the XAML never loads and border1 stays null.
      this.InitializeComponent();
    }
  }
}
