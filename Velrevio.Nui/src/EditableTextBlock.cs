/*
 * Shows a string in a view template and switches to an edit template holding a PART_editor
 * TextBox, committing or discarding what the user typed. Setting IsInEditMode swaps Template, and
 * entering edit mode records the current Text in oldText. Editing starts on F2, on typed text
 * (ActivateEditor, which replays the keystroke into the editor once it loads), on a double click
 * of the focused control, or on gaining focus while IsDefaultText is true. OnApplyTemplate wires
 * the editor's events, and AcceptText is the single commit path used by Return, lost focus, the
 * AcceptEdit command and presses elsewhere in the window. A commit only runs when the text differs
 * from oldText, then hands it to AcceptedCommand or writes Text, and raises EditAccepted.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Velrevio.Nui.Input;

namespace Velrevio.Nui
{
	/// <summary>
	/// Only PART_editor is looked up in OnApplyTemplate; a template without it leaves textBox null.
	/// </summary>
	[TemplatePart(Name = "PART_editor"), TemplatePart(Name = "PART_viewer")]
	public class EditableTextBlock : Control
	{
		#region Dependency Properties

		public static readonly DependencyProperty TextProperty =
			DependencyProperty.Register("Text", typeof(string), typeof(EditableTextBlock),
				new PropertyMetadata(""));

		public static readonly DependencyProperty IsEditableProperty =
			DependencyProperty.Register("IsEditable", typeof(bool), typeof(EditableTextBlock),
				new PropertyMetadata(true));

		/// <summary>
		/// Copied to the editor's TextBox.MaxLength when it loads, where 0 means no limit.
		/// </summary>
		public static readonly DependencyProperty MaxLengthProperty =
			DependencyProperty.Register("MaxLength", typeof(int), typeof(EditableTextBlock),
				new PropertyMetadata(0, null));

		/// <summary>
		/// When true, simply gaining keyboard focus enters edit mode.
		/// </summary>
		public static readonly DependencyProperty IsDefaultTextProperty =
			DependencyProperty.Register("IsDefaultText", typeof(bool), typeof(EditableTextBlock),
				new PropertyMetadata(false));

		public static readonly DependencyProperty IsInEditModeProperty =
			DependencyProperty.Register("IsInEditMode",
									   typeof(bool),
									   typeof(EditableTextBlock),
									   new PropertyMetadata(false, OnIsInEditModeChanged));

		public static readonly DependencyProperty ViewTemplateProperty =
			DependencyProperty.Register("ViewTemplate", typeof(ControlTemplate), typeof(EditableTextBlock),
										new PropertyMetadata(null, OnViewTemplateChanged));

		public static readonly DependencyProperty EditTemplateProperty =
			DependencyProperty.Register("EditTemplate", typeof(ControlTemplate), typeof(EditableTextBlock),
										new PropertyMetadata(null, OnEditTemplateChanged));

		/// <summary>
		/// When set, a commit passes the edited text to this command instead of assigning Text, and
		/// CanExecute(Text) gates F2 and typing activation.
		/// </summary>
		public static readonly DependencyProperty AcceptedCommandProperty =
			DependencyProperty.Register("AcceptedCommand", typeof(ICommand), typeof(EditableTextBlock),
				new FrameworkPropertyMetadata(null));

		#endregion Dependency Properties

		/// <summary>
		/// Text as it was when edit mode turned on; commits compare against it and Escape restores
		/// it.
		/// </summary>
		private string oldText;
		private TextBox textBox;
		/// <summary>
		/// Keystroke that started editing, held until the editor TextBox loads, then replayed and
		/// cleared.
		/// </summary>
		private TextCompositionEventArgs activationArgs = null;
		/// <summary>
		/// Window whose preview presses are being watched; null when no watch is active.
		/// </summary>
		private Window attachedWindow = null;

		public EditableTextBlock()
		{
			// Focusable so the control itself receives F2 and typed text while in view mode.
			Focusable = true;
			FocusVisualStyle = null;
			MouseDown += WorkItemCard_MouseDown;
			MouseUp += WorkItemCard_MouseUp;
			PreviewTextInput += WorkItemCard_PreviewTextInput;
			GotKeyboardFocus += WorkItemCard_GotKeyboardFocus;
			PreviewKeyDown += BoardItemControl_PreviewKeyDown;
		}

		private void AcceptEditExecuted(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
		{
			// Commits without leaving edit mode.
			AcceptText(false);
		}

		private void BoardItemControl_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key) {
				case Key.F2:
					// Reduces to: not editing, and either no command or its CanExecute(Text) is
					// true.
					if ((AcceptedCommand != null && AcceptedCommand.CanExecute(this.Text) && !IsInEditMode)
						|| (AcceptedCommand == null && !IsInEditMode)) {
						e.Handled = true;
						this.IsInEditMode = true;
					}
					break;
				case Key.Escape:
					break;
			}
		}

		private void WorkItemCard_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			if (IsDefaultText && !IsInEditMode) {
				this.IsInEditMode = true;
			}
		}

		private void WorkItemCard_PreviewTextInput(object sender, TextCompositionEventArgs e)
		{
			if ((AcceptedCommand != null && AcceptedCommand.CanExecute(this.Text) && !this.IsInEditMode)
				|| (AcceptedCommand == null && !IsInEditMode)) {
				ActivateEditor(e);
			}
		}

		private void WorkItemCard_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// The first press only takes focus; the second press of a double click on the focused
			// control opens the editor.
			if (!IsFocused)
				Focus();
			else if (e.ClickCount == 2)
				IsInEditMode = true;
		}

		private void WorkItemCard_MouseUp(object sender, MouseButtonEventArgs e)
		{
		}

		public string Text
		{
			get { return (string)GetValue(TextProperty); }
			set { SetValue(TextProperty, value); }
		}

		public bool IsEditable
		{
			get { return (bool)GetValue(IsEditableProperty); }
			set { SetValue(IsEditableProperty, value); }
		}

		public bool IsInEditMode
		{
			// Reads false whenever IsEditable is false, even if true was stored, so a non-editable
			// control keeps the view template.
			get
			{
				if (IsEditable)
					return (bool)GetValue(IsInEditModeProperty);
				else
					return false;
			}
			set { SetValue(IsInEditModeProperty, value); }
		}

		public int MaxLength
		{
			get { return (int)GetValue(MaxLengthProperty); }
			set { SetValue(MaxLengthProperty, value); }
		}

		public bool IsDefaultText
		{
			get { return (bool)GetValue(IsDefaultTextProperty); }
			set { SetValue(IsDefaultTextProperty, value); }
		}

		private static void OnIsInEditModeChanged(DependencyObject dpObj,
			DependencyPropertyChangedEventArgs change)
		{
			var obj = dpObj as EditableTextBlock;
			// Captured only on a change to true, so oldText holds the value from before this edit.
			if (obj.IsEditable)
				if ((bool)change.NewValue == true)
					obj.oldText = obj.Text;

			// Uses the getter rather than the new value, so IsEditable false forces ViewTemplate;
			// the swap leads to OnApplyTemplate rewiring textBox.
			if (obj.IsInEditMode)
				obj.Template = obj.EditTemplate;
			else
				obj.Template = obj.ViewTemplate;
		}

		public ControlTemplate ViewTemplate
		{
			get { return (ControlTemplate)GetValue(ViewTemplateProperty); }
			set { SetValue(ViewTemplateProperty, value); }
		}

		private static void OnViewTemplateChanged(DependencyObject dpObj, DependencyPropertyChangedEventArgs change)
		{
			var obj = dpObj as EditableTextBlock;
			// While editing, a new view template is only stored and is applied when edit mode
			// ends.
			if (!obj.IsInEditMode)
				obj.Template = obj.ViewTemplate;
		}

		public ControlTemplate EditTemplate
		{
			get { return (ControlTemplate)GetValue(EditTemplateProperty); }
			set { SetValue(EditTemplateProperty, value); }
		}

		private static void OnEditTemplateChanged(DependencyObject dpObj,
			DependencyPropertyChangedEventArgs change)
		{
			var obj = dpObj as EditableTextBlock;
			if (obj.IsInEditMode)
				obj.Template = obj.EditTemplate;
		}

		public ICommand AcceptedCommand
		{
			get { return (ICommand)GetValue(AcceptedCommandProperty); }
			set { SetValue(AcceptedCommandProperty, value); }
		}

		private void TextBox_Loaded(object sender, RoutedEventArgs e)
		{
			var obj = sender as TextBox;
			obj.Focus();
			// Selecting all means the replayed keystroke below replaces the old text rather than
			// appending to it.
			obj.MaxLength = MaxLength;
			obj.SelectAll();
			
			if (activationArgs != null) {
				// A fresh TextInput event carrying the original composition, so the character that
				// opened the editor appears in it.
				TextCompositionEventArgs tceArgs =
					new TextCompositionEventArgs(activationArgs.Device, activationArgs.TextComposition)
					{ RoutedEvent = TextInputEvent };
				obj.RaiseEvent(tceArgs);
				activationArgs = null;
			}
		}

		private void TextBox_LostFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// After Return or Escape has already left edit mode, the focus loss that follows must
			// not commit a second time.
			if (!IsInEditMode)
				return;
			AcceptText(true);
		}

		private void AcceptText(bool exitEdit)
		{
			// Read before leaving edit mode, which swaps the template away from this editor.
			string text = textBox.Text;
			if (exitEdit)
				IsInEditMode = false;
			// Example: oldText "abc" and editor "abc" does nothing and raises no event. With a
			// command, Text is not written here, so EditAccepted receives whatever Text the
			// command left.
			if (oldText != text) {
				if (AcceptedCommand != null)
					AcceptedCommand.Execute(text);
				else
					Text = textBox.Text;
				OnEditAccepted(Text);
			}
		}

		private void TextBox_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return) {
				AcceptText(true);
				e.Handled = true;
				// Returns keyboard focus to the control so F2 or typing can start the next edit.
				Focus();
			}
			else if (e.Key == Key.Escape) {
				IsInEditMode = false;
				// Escape discards the edit with no command call and no EditAccepted.
				Text = oldText;
				e.Handled = true;
				Focus();
			}
		}

		public override void OnApplyTemplate()
		{
			// Unhooks the previous template's editor before looking up the new one, so no old
			// TextBox keeps firing.
			if (textBox != null) {
				textBox.Loaded -= TextBox_Loaded;
				textBox.LostKeyboardFocus -= TextBox_LostFocus;
				textBox.KeyDown -= TextBox_KeyDown;
				textBox.CommandBindings.Remove(new CommandBinding(NuiCommands.AcceptEdit,
					AcceptEditExecuted));
			}

			base.OnApplyTemplate();
			textBox = Template.FindName("PART_editor", this) as TextBox;

			if (textBox != null) {
				textBox.Loaded += new RoutedEventHandler(TextBox_Loaded);
				textBox.LostKeyboardFocus += new KeyboardFocusChangedEventHandler(TextBox_LostFocus);
				textBox.KeyDown += new KeyEventHandler(TextBox_KeyDown);
				textBox.CommandBindings.Add(new CommandBinding(NuiCommands.AcceptEdit,
					AcceptEditExecuted));
			}
		}

		public void ActivateEditor(TextCompositionEventArgs args)
		{
			// A null args means no keystroke is replayed.
			activationArgs = args;
			IsInEditMode = true;
			
			// Watches window-wide presses so that a press elsewhere can commit the edit. A watch
			// left from an edit ended with Return or Escape is dropped first, so only one stays.
			if (this.attachedWindow != null) {
				this.attachedWindow.PreviewMouseDown -= this.Window_PreviewMouseDown;
				this.attachedWindow.PreviewTouchDown -= this.Window_PreviewTouchDown;
			}
			this.attachedWindow = WindowUtilities.GetWindow(this);
			this.attachedWindow.PreviewMouseDown += this.Window_PreviewMouseDown;
			this.attachedWindow.PreviewTouchDown += this.Window_PreviewTouchDown;
		}

		private void Window_PreviewTouchDown(object sender, TouchEventArgs e)
		{
			EditableTextBlock tb;
			// A press inside this editor is let through. Once a press gets past this check, the
			// handlers remove themselves, so each activation watches for one press only.
			if (WindowUtilities.TryGetFirstVisualParent(e.OriginalSource as DependencyObject, out tb) && tb == this) {
				return;
			}

			// Either handler may run after the other has already removed both watches.
			if (this.attachedWindow == null)
				return;

			this.attachedWindow.PreviewMouseDown -= this.Window_PreviewMouseDown;
			this.attachedWindow.PreviewTouchDown -= this.Window_PreviewTouchDown;
			this.attachedWindow = null;

			// A press after the edit ended elsewhere only removes the watch.
			if (!IsInEditMode)
				return;
			
			AcceptText(true);
		}

		/// <summary>
		/// Same rules as the touch handler, for mouse presses.
		/// </summary>
		private void Window_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			EditableTextBlock tb;
			if (WindowUtilities.TryGetFirstVisualParent(e.OriginalSource as DependencyObject, out tb) && tb == this) {
				return;
			}

			if (this.attachedWindow == null)
				return;

			this.attachedWindow.PreviewMouseDown -= this.Window_PreviewMouseDown;
			this.attachedWindow.PreviewTouchDown -= this.Window_PreviewTouchDown;
			this.attachedWindow = null;

			if (!IsInEditMode)
				return;
			
			AcceptText(true);
		}

		/// <summary>
		/// Raised with Text after a commit whose text differed from oldText.
		/// </summary>
		public event Action<string> EditAccepted;

		private void OnEditAccepted(string text)
		{
			if (EditAccepted != null)
				EditAccepted(text);
		}

	}
}
