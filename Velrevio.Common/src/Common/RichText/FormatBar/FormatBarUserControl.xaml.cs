/*
 * Floating formatting toolbar for a RichTextBox that hosts itself in a Popup created the first
 * time it opens. On Loaded it reads the selection's formatting into its toggle buttons, combo
 * boxes and color pickers. It applies a chosen font family, size or color back to the selection.
 * Its placement, IsOpen and offset properties are bound to the Popup, so opening and re-placing go
 * through IsOpen. Window moves and target resizes close and reopen the popup to re-place it, and a
 * drag widget moves it by offset.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;

namespace Velrevio.Common.RichText.FormatBar
{
    /// <summary>
    /// Interaction logic for FormatBarUserControl.xaml
    /// </summary>
    internal partial class FormatBarUserControl : UserControl
    {
        #region DependencyProperties
        /// <summary>
        /// Popup's own Placement, IsOpen and PlacementTarget properties are added to this control
        /// so Popup.CreateRootPopup can bind the popup to them. IsOpen binds two-way by default and
        /// runs IsOpenChanged.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty = Popup.PlacementProperty.AddOwner(typeof(FormatBarUserControl));
        public static readonly DependencyProperty IsOpenProperty = Popup.IsOpenProperty.AddOwner(typeof(FormatBarUserControl), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, IsOpenChanged));
        public static readonly DependencyProperty PlacementTargetProperty = Popup.PlacementTargetProperty.AddOwner(typeof(FormatBarUserControl));
        /// <summary>
        /// Own offset properties, defaulting to 0.0, that the root popup binds to.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(FormatBarUserControl), new UIPropertyMetadata(0.0));
        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register("VerticalOffset", typeof(double), typeof(FormatBarUserControl), new UIPropertyMetadata(0.0));

        /// <summary>
        /// Null until IsOpen first becomes true, and the drag handler needs it set.
        /// </summary>
        private Popup _parentPopup = null;

        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Stored in PlacementTargetProperty, so the RichTextBox is also the element the popup is
        /// placed against.
        /// </summary>
        public RichTextBox Target
        {
            get { return (RichTextBox)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }
        #endregion

        /// <summary>
        /// Sizes offered in the size combo box. A new array is built on each read, and the combo
        /// box keeps the one it got in the constructor.
        /// </summary>
        public static double[] FontSizes
        {
            get
            {
                return new double[] {
                    3,4,5,6, 6.5, 7 ,7.5, 8, 8.5, 9, 9.5,10, 10.5, 11, 11.5, 12, 12.5, 13, 13.5, 14, 15, 
                    16, 17, 18, 19, 20, 22, 24, 26, 28, 30, 32, 34, 36, 38, 40, 44, 48, 52, 56, 60, 64, 
                    68, 72, 76, 80, 88, 96, 104, 112, 120, 128, 136, 144 };
            }
        }

        public FormatBarUserControl()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            this.DataContext = this;
            this.Loaded += FormatToolbar_Loaded;

            _cmbFontFamilies.ItemsSource = Fonts.SystemFontFamilies;
            _cmbFontSizes.ItemsSource = FontSizes;
        }

        /// <summary>
        /// The first true builds the popup. Later trues make this control visible again, and false
        /// collapses the popup's visibility.
        /// </summary>
        private static void IsOpenChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            FormatBarUserControl formatToolbar = (FormatBarUserControl)element;

            bool newIsOpenValue = (bool)e.NewValue;
            if (newIsOpenValue)
            {
                if (formatToolbar._parentPopup == null)
                {
                    formatToolbar.HookupParentPopup();
                }
                else
                    formatToolbar.Visibility = Visibility.Visible;
            }
            else
            {
                formatToolbar._parentPopup.Visibility = Visibility.Collapsed;
            }


        }

        /// <summary>
        /// Creates the popup and attaches the listeners. It runs once, because IsOpenChanged calls
        /// it only while _parentPopup is null.
        /// </summary>
        private void HookupParentPopup()
        {
            _parentPopup = new Popup();
            _parentPopup.AllowsTransparency = true;
            _parentPopup.PopupAnimation = PopupAnimation.Slide;

            this.Height = this.Height;
            this.Width = this.Width;
            // Sets the bound VerticalOffset, so the bar opens 60 units above the point where it is
            // placed.
            this.VerticalOffset = -60;


            // When the parent window moves or resizes, reset the popup
            // (otherwise it’s left floating in space).
            Window parentWindow = Window.GetWindow(this.Target);
            // A target not yet in a window gets no move listener, only the resize listener below.
            if (parentWindow != null)
            {
                parentWindow.LocationChanged += (o, e) => ResetPopup();
            }

            // Target must already be set when the bar first opens, and both listeners stay
            // attached for the life of the control.
            this.Target.SizeChanged += (o, e) => ResetPopup();

            // Makes this control the popup's child and binds the popup's placement, target,
            // offsets and IsOpen to this control's properties.
            Popup.CreateRootPopup(_parentPopup, this);
        }

        /// <summary>
        /// Toggling IsOpen off and on makes the popup place itself again against the target. It is
        /// skipped before the first open or while the bar is closed.
        /// </summary>
        private void ResetPopup()
        {
            if (_parentPopup != null && IsOpen)
            {
                IsOpen = false;
                IsOpen = true;
            }
        }

        void FormatToolbar_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs once when the control loads, syncing every control with the current selection.
            UpdateVisualState();
        }

        private void FontFamily_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection adds no item and so applies nothing.
            if (e.AddedItems.Count == 0)
                return;

            var newFontFamily = (FontFamily)e.AddedItems[0];
            this.ApplyPropertyValueToSelectedText(TextElement.FontFamilyProperty, newFontFamily);
        }

        private void FontSize_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;

            // The item is a boxed double from FontSizes, applied as the selection's font size.
            this.ApplyPropertyValueToSelectedText(TextElement.FontSizeProperty, e.AddedItems[0]);
        }

        void FontColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            Color newColor = e.NewValue;
            // Each color change wraps the color in a new SolidColorBrush.
            this.ApplyPropertyValueToSelectedText(TextElement.ForegroundProperty, new SolidColorBrush(newColor));
        }

        void FontBackgroundColor_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            Color newColor = e.NewValue;
            this.ApplyPropertyValueToSelectedText(TextElement.BackgroundProperty, new SolidColorBrush(newColor));
        }

        private void Bullets_Clicked(object sender, RoutedEventArgs e)
        {
            // Bullets and numbers act as a pair where at most one stays checked, so a click that
            // leaves both checked unchecks the other button.
            if (this.BothSelectionListsAreChecked())
            {
                this._btnNumbers.IsChecked = false;
            }
        }

        private void Numbers_Clicked(object sender, RoutedEventArgs e)
        {
            if (this.BothSelectionListsAreChecked())
            {
                this._btnBullets.IsChecked = false;
            }
        }

        private void DragWidget_DragDelta(object sender, DragDeltaEventArgs e)
        {
            // Adds the thumb's drag change straight to the popup's offsets, so dragging works only
            // after the first open.
            _parentPopup.HorizontalOffset += e.HorizontalChange;
            _parentPopup.VerticalOffset += e.VerticalChange;
        }

        private void UpdateVisualState()
        {
            // Each step reads one formatting value of Target.Selection into one control.
            this.UpdateToggleButtonState();
            this.UpdateSelectedFontFamily();
            this.UpdateSelectedFontSize();
            this.UpdateFontColor();
            this.UpdateFontBackgroundColor();
            this.UpdateSelectionListType();
        }

        private void UpdateToggleButtonState()
        {
            this.UpdateItemCheckedState(_btnBold, TextElement.FontWeightProperty, FontWeights.Bold);
            this.UpdateItemCheckedState(_btnItalic, TextElement.FontStyleProperty, FontStyles.Italic);
            this.UpdateItemCheckedState(_btnUnderline, Inline.TextDecorationsProperty, TextDecorations.Underline);
            this.UpdateItemCheckedState(_btnAlignLeft, Block.TextAlignmentProperty, TextAlignment.Left);
            this.UpdateItemCheckedState(_btnAlignCenter, Block.TextAlignmentProperty, TextAlignment.Center);
            this.UpdateItemCheckedState(_btnAlignRight, Block.TextAlignmentProperty, TextAlignment.Right);
        }

        private void UpdateItemCheckedState(ToggleButton button, DependencyProperty formattingProperty, object expectedValue)
        {
            // GetPropertyValue yields UnsetValue when the selection mixes values, so a half-bold
            // selection leaves Bold unchecked. Only a uniform value equal to expectedValue checks
            // the button.
            object currentValue = this.Target.Selection.GetPropertyValue(formattingProperty);
            button.IsChecked = (currentValue != DependencyProperty.UnsetValue) && (currentValue != null && currentValue.Equals(expectedValue));
        }

        private void UpdateSelectedFontFamily()
        {
            object currentValue = this.Target.Selection.GetPropertyValue(Inline.FontFamilyProperty);
            // Mixed families leave the combo box as it was. When the new item differs from the
            // current one, setting SelectedItem raises FontFamily_SelectionChanged, which applies
            // the same family back to the selection.
            FontFamily currentFontFamily = currentValue == DependencyProperty.UnsetValue ? null : (FontFamily)currentValue;
            if (currentFontFamily != null)
            {
                this._cmbFontFamilies.SelectedItem = currentFontFamily;
            }
        }

        private void UpdateSelectedFontSize()
        {
            object currentValue = this.Target.Selection.GetPropertyValue(Inline.FontSizeProperty);
             // A mixed size clears the combo box, and a size not in FontSizes matches no item.
             this._cmbFontSizes.SelectedValue =  currentValue == DependencyProperty.UnsetValue ? null : currentValue;
        }

        private void UpdateFontColor()
        {
            object currentValue = this.Target.Selection.GetPropertyValue(Inline.ForegroundProperty);
            // Mixed foregrounds leave the picker as it is.
            if (currentValue == DependencyProperty.UnsetValue)
                return;
            // Expects a SolidColorBrush, so a uniform red foreground sets the picker to red.
            Color newColor = currentValue == DependencyProperty.UnsetValue ? Colors.Black : ((SolidColorBrush)currentValue).Color;
            this._cmbFontColor.SelectedColor = newColor;
        }

        private void UpdateFontBackgroundColor()
        {
            object currentValue = this.Target.Selection.GetPropertyValue(Inline.BackgroundProperty);
            // A null background shows as transparent. A mixed background leaves the picker as it is.
            if (currentValue == DependencyProperty.UnsetValue)
                return;
            // Expects a SolidColorBrush, just as the foreground does.
            Color newColor = (currentValue == null || currentValue == DependencyProperty.UnsetValue) ? Colors.Transparent : ((SolidColorBrush)currentValue).Color;
            this._cmbFontBackgroundColor.SelectedColor = newColor;
        }

        private void UpdateSelectionListType()
        {
            // Both buttons are cleared first, so a selection that is not inside one shared list
            // leaves both unchecked.
            this._btnBullets.IsChecked = false;
            this._btnNumbers.IsChecked = false;

            Paragraph start = this.Target.Selection.Start.Paragraph;
            Paragraph end = this.Target.Selection.End.Paragraph;
            if (start != null && end != null // start and end could be null if the carat is in an empty rich text box
                && start.Parent is ListItem && end.Parent is ListItem // both starting and ending paragraphs have to be directly in list items (no nested Lists or Tables)
                && ((ListItem)start.Parent).List == ((ListItem)end.Parent).List) // both selections have to belong to the same list
            {
                // Only Disc and Decimal markers check a button, and other marker styles leave both
                // unchecked.
                TextMarkerStyle listType = ((ListItem)start.Parent).List.MarkerStyle;
                if (listType == TextMarkerStyle.Disc)
                {
                    this._btnBullets.IsChecked = true;
                }
                else if (listType == TextMarkerStyle.Decimal)
                {
                    this._btnNumbers.IsChecked = true;
                }
            }
        }

        private bool BothSelectionListsAreChecked()
        {
            return this._btnBullets.IsChecked == true &&
                   this._btnNumbers.IsChecked == true;
        }

        private void ApplyPropertyValueToSelectedText(DependencyProperty formattingProperty, object value)
        {
            // A null value applies nothing and leaves the selection unchanged.
            if (value == null)
                return;

            this.Target.Selection.ApplyPropertyValue(formattingProperty, value);
        }
    }
}
