using System;
using System.Windows;
using System.Windows.Data;
using System.ComponentModel;

namespace Velrevio.Common
{
  /// <summary>
  /// Allows listening and responding to changes of any <seealso cref="DependencyProperty" />
  /// </summary>
  public sealed class PropertyChangeNotifier : DependencyObject, IDisposable
  {
    /// <summary>
    /// Weak, so PropertySource gives null once the source object has been collected.
    /// </summary>
    private WeakReference _propertySource;

    /// <summary>
    /// Creates a new listener.
    /// </summary>
    /// <param name="propertySource">Object to listen to, can not be null.</param>
    /// <param name="path"></param>
    public PropertyChangeNotifier(DependencyObject propertySource, string path)
      : this(propertySource, new PropertyPath(path))
    {
    }

    /// <summary>
    /// Creates a new listener.
    /// </summary>
    /// <param name="propertySource">Object to listen to, can not be null.</param>
    /// <param name="property"></param>
    public PropertyChangeNotifier(DependencyObject propertySource, DependencyProperty property)
      : this(propertySource, new PropertyPath(property))
    {
    }

    /// <summary>
    /// Creates a new listener.
    /// </summary>
    /// <param name="propertySource">Object to listen to, can not be null.</param>
    /// <param name="property"></param>
    public PropertyChangeNotifier(DependencyObject propertySource, PropertyPath property)
    {
      if (propertySource == null)
        throw new ArgumentNullException("propertySource");
      if (property == null)
        throw new ArgumentNullException("property");
      // Checks run before binding, so a bad argument leaves no binding attached.
      this._propertySource = new WeakReference(propertySource);
      Binding myBinding = new Binding();
      myBinding.Path = property;
      // OneWay pushes source changes into Value, and each push raises ValueChanged through
      // OnPropertyChanged.
      myBinding.Mode = BindingMode.OneWay;
      myBinding.Source = propertySource;
      // The first value is transferred while ValueChanged has no subscribers, so it raises
      // nothing.
      BindingOperations.SetBinding(this, ValueProperty, myBinding);
    }

    /// <summary>
    /// Returns the object being listened to.
    /// </summary>
    public DependencyObject PropertySource
    {
      get
      {
        try
        {
          return _propertySource.IsAlive ? _propertySource.Target as DependencyObject : null;
        }
        catch
        {
          return null;
        }
      }
    }

    /// <summary>
    /// Identifies the <seealso cref="Value" /> dependency property.
    /// </summary>
    public static readonly DependencyProperty ValueProperty =
         DependencyProperty.Register("Value", typeof(object), typeof(PropertyChangeNotifier),
         new FrameworkPropertyMetadata((object)null,
             new PropertyChangedCallback(OnPropertyChanged)));

    /// <summary>
    /// Runs for any change of Value, whether it comes from the binding or from the setter.
    /// </summary>
    private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      PropertyChangeNotifier p = (PropertyChangeNotifier)d;
      if (p.ValueChanged != null)
        p.ValueChanged(p, EventArgs.Empty);
    }

    /// <summary>
    /// Returns/sets the value of the property
    /// </summary>
    [Description("Returns/sets the value of the property")]
    [Category("Behavior")]
    [Bindable(true)]
    public object Value
    {
      get
      {
        return GetValue(ValueProperty);
      }
      set
      {
        SetValue(ValueProperty, value);
      }
    }

    /// <summary>
    /// Fires when the <seealso cref="Value" /> property changed.
    /// </summary>
    public event EventHandler ValueChanged;

    /// <summary>
    /// After the binding is cleared, source changes no longer reach Value or ValueChanged.
    /// </summary>
    public void Dispose()
    {
      BindingOperations.ClearBinding(this, ValueProperty);
    }
  }
}
