/*
 * Binds a target property to the DataContext of an ancestor instead of the target's own.
 * SetBinding creates an instance, and its constructor stores the binding, subscribes to
 * DataContextChanged on FrameworkElement targets and calls UpdateBindingSource. That method walks
 * up to the first element whose DataContext differs from the target's and, when a type is given,
 * also matches it. It makes that context the binding Source and reapplies the binding. After
 * construction, only the event subscription keeps an instance alive.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace Velrevio.Nui.Markup {
    /// <summary>
    /// This class aims to simulate templated parents data context
    /// </summary>
    internal class ParentBinding {

        private Binding _binding;
        private readonly DependencyObject _bindingTarget;
        private readonly DependencyProperty _bindingTargetProperty;
        private readonly Type _targetType;

        /// <summary>
        /// Class contructor
        /// </summary>
        protected ParentBinding(Binding binding, DependencyObject bindingTarget,
                DependencyProperty bindingTargetProperty, Type targetType) {
            this._binding = binding;
            this._bindingTarget = bindingTarget;
            this._bindingTargetProperty = bindingTargetProperty;
            this._targetType = targetType;

            FrameworkElement FE = bindingTarget as FrameworkElement;

            if (FE != null) FE.DataContextChanged += this.BindingTarget_DataContextChanged;

            UpdateBindingSource();
        }

        /// <summary>
        /// If target data context changed then binding data source have to be updated
        /// </summary>
        private void BindingTarget_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e) {
            this.UpdateBindingSource();
        }

        /// <summary>
        /// Goes throught visual tree to find closes data context parent
        /// </summary>
        private void UpdateBindingSource() {

            // A Binding that already has a Source, or is the one in effect on the target, cannot
            // be changed once used, so a fresh copy is built. Only the path, the converter
            // settings and the two validation flags are carried over.
            if (_binding.Source != null || BindingOperations.GetBinding(_bindingTarget, _bindingTargetProperty) == _binding) {
                Binding b = new Binding();
                b.Path = _binding.Path;
                b.Converter = _binding.Converter;
                b.ConverterCulture = _binding.ConverterCulture;
                b.ConverterParameter = _binding.ConverterParameter;
                b.ValidatesOnDataErrors = _binding.ValidatesOnDataErrors;
                b.ValidatesOnExceptions = _binding.ValidatesOnExceptions;
                _binding = b;
            }

            FrameworkElement fe = _bindingTarget as FrameworkElement;
            if (fe != null)
            {
                object parentDC = fe.DataContext;
                // The comparison is by reference against the target's own context, so elements
                // that share or inherit it are skipped, including null ancestors when it is null.
                // With a type given, non-null contexts of another type are skipped too.
                while (fe != null &&
                       (parentDC == fe.DataContext
                       ||
                       (_targetType != null
                       && fe.DataContext != null
                       && fe.DataContext.GetType() != _targetType)))
                {
                    // Parents are tried in this order: logical, templated, visual, then a Popup's
                    // placement target, so the walk can cross templates and popups.
                    FrameworkElement parent = null;
                    if (parent == null) parent = fe.Parent as FrameworkElement;
                    if (parent == null) parent = fe.TemplatedParent as FrameworkElement;
                    if (parent == null) parent = VisualTreeHelper.GetParent(fe) as FrameworkElement;
                    if (parent == null && fe is Popup) parent = (fe as Popup).PlacementTarget as FrameworkElement;

                    fe = parent;
                }
            }

            // If the walk ran past the root, Source is left unchanged.
            if (fe != null)
                _binding.Source = fe.DataContext;
            BindingExpressionBase expression = BindingOperations.SetBinding(_bindingTarget, _bindingTargetProperty, _binding);
            expression.UpdateTarget();
        }

        /// <summary>
        /// Sets binding to bindingTarget.bindingTargetProperty based on element parent DataContext
        /// </summary>
        public static object SetBinding(DependencyObject bindingTarget,
                DependencyProperty bindingTargetProperty, Binding binding, Type targetType) {
            new ParentBinding(binding, bindingTarget, bindingTargetProperty, targetType);
            // Returns the value the property holds after the binding was applied and refreshed.
            return bindingTarget.GetValue(bindingTargetProperty);
        }
    }
}
