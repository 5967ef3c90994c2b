/*
 * Accepts drops onto an element and hands mail content from the dropped data to a bound command.
 * Drag-enter and drag-leave release the COM data behind the data object at once, while a drop
 * first reads the payload and then releases it. Reading and releasing both reach private fields of
 * the data object through reflection and swallow any exception, so a failed lookup shows up only
 * as a null or partial command parameter.
 */
using System;
using System.Windows;
using System.Windows.Interactivity;
using System.Windows.Input;

namespace Velrevio.Nui.Behaviors
{
    public class EmailDropBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Command executed on drop with the extracted mail object as parameter; with no command
        /// bound, the drop is still marked handled.
        /// </summary>
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register(
            "Command",
            typeof(ICommand),
            typeof(EmailDropBehavior),
            new FrameworkPropertyMetadata(null)
            );

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        /// <summary>
        /// Holds the current event's data object only until ReleaseDataObject sets it to null after
        /// a successful release.
        /// </summary>
        IDataObject dataObject = null;

        protected override void OnAttached()
        {
            base.OnAttached();

            // Drag events reach the element only when AllowDrop is true, so it is set alongside
            // the handlers.
            AssociatedObject.AllowDrop = true;

            AssociatedObject.DragEnter += AssociatedObject_DragEnter;
            AssociatedObject.DragLeave += AssociatedObject_DragLeave;
            AssociatedObject.Drop += AssociatedObject_Drop;
        }

        protected override void OnDetaching()
        {
            // Mirrors OnAttached, undoing AllowDrop and the three handlers before the base
            // detaches.
            AssociatedObject.AllowDrop = false;

            AssociatedObject.DragEnter -= AssociatedObject_DragEnter;
            AssociatedObject.DragLeave -= AssociatedObject_DragLeave;
            AssociatedObject.Drop -= AssociatedObject_Drop;

            base.OnDetaching();
        }

        /// <summary>
        /// Each drag event releases the COM data behind the data object, a drop once the mail is
        /// read; ReleaseDataObject sets the reference to null on success.
        /// </summary>
        private void AssociatedObject_DragLeave(object sender, DragEventArgs e)
        {
            dataObject = e.Data;
            if (dataObject != null) ReleaseDataObject(ref dataObject);

            if (CanDrop())
            {
                // CanDrop always returns true here, so leaving always sets the effect to None.
                e.Effects = DragDropEffects.None;
            }
        }

        private void AssociatedObject_Drop(object sender, DragEventArgs e)
        {
            dataObject = e.Data;

            // CanDrop always returns true, so every drop reaches Drop and is marked handled.
            if (CanDrop())
            {
                // The mail is read before the data object is released.
                Drop(ref dataObject);
                e.Handled = true;
            }
            // The release runs after reading; Drop catches its own exceptions, so this step is
            // reached even when extraction failed.
            if (dataObject != null) ReleaseDataObject(ref dataObject);
        }

        private void AssociatedObject_DragEnter(object sender, DragEventArgs e)
        {
            dataObject = e.Data;
            if (dataObject != null) ReleaseDataObject(ref dataObject);

            if (CanDrop())
            {
                // Copy is the effect offered while the drag is over the element.
                e.Effects = DragDropEffects.Copy;
                e.Handled = true;
            }
        }

        /// <summary>
        /// Always true as written; the handlers still branch on it.
        /// </summary>
        private bool CanDrop()
        {
            return true;
        }

        //Mail is stored in a private field.
        private void Drop(ref IDataObject data)
        {
            // Stays null unless a Text entry exists. After a caught exception it keeps whatever it
            // held then: null, or the raw Text entry if a later lookup failed.
            object emailObj = null;
            try
            {
                //Find _innerData data field.
                object innerData = data.GetType().InvokeMember("_innerData",
                                    System.Reflection.BindingFlags.NonPublic |
                                    System.Reflection.BindingFlags.Instance |
                                    System.Reflection.BindingFlags.GetField,
                                    null,
                                    data,
                                    null);
                //Find _data field of _innerData.
                System.Collections.Hashtable dataTable =
                        innerData.GetType().InvokeMember("_data",
                        System.Reflection.BindingFlags.NonPublic |
                        System.Reflection.BindingFlags.Instance |
                        System.Reflection.BindingFlags.GetField,
                        null, innerData, null) as
                        System.Collections.Hashtable;

                //Get text stream.
                if (dataTable.ContainsKey("Text"))
                {
                    //Mail html is stored in charstream within COM object.
                    emailObj = dataTable["Text"];
                    // The Text entry is treated as an array whose first element has its own
                    // private _data field, and that field's value becomes the command parameter.
                    object emailCom = (emailObj as System.Array).GetValue(0);
                    emailObj = emailCom.GetType().InvokeMember("_data",
                                    System.Reflection.BindingFlags.NonPublic |
                                    System.Reflection.BindingFlags.Instance |
                                    System.Reflection.BindingFlags.GetField,
                                    null,
                                    emailCom,
                                    null);
                }
            }
            catch { }

            // The command runs even when extraction failed, receiving whatever emailObj ended up
            // holding.
            if (Command != null)
                Command.Execute(emailObj);
        }

        private void ReleaseDataObject(ref IDataObject data)
        {
            if (data != null)
            {
                try //To set data object to null.
                {
                    //Find _innerData data field.
                    object innerData =
                            data.GetType().InvokeMember("_innerData",
                                System.Reflection.BindingFlags.NonPublic |
                                System.Reflection.BindingFlags.Instance |
                                System.Reflection.BindingFlags.GetField,
                                    null, data, null);
                    //Find _innerData data field of _innerData.
                    object comData = innerData.GetType().InvokeMember("_innerData",
                                System.Reflection.BindingFlags.NonPublic |
                                System.Reflection.BindingFlags.Instance |
                                System.Reflection.BindingFlags.GetField,
                                    null, innerData, null);
                    //Output data will be COM object or synchronized hashtable
                    //(removable media is synchronized hashtable, other data are COMs).
                    if (comData != null &&
                            System.Runtime.InteropServices.Marshal.IsComObject(comData))
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(comData);

                    // Reached only after both lookups succeed; any exception leaves the reference
                    // as it was, so the caller's field stays non-null.
                    data = null;
                }
                catch { }
            }
        }
    }
}
