/*
 * Sends RaiseEvent, AddHandler and RemoveHandler calls made on a plain DependencyObject to the
 * UIElement or ContentElement methods of the same name, since DependencyObject itself has none of
 * them.
 */
using System;
using System.Windows;

internal static class RoutedEventHelper
{
    /// <summary>
    /// Objects that are neither a UIElement nor a ContentElement are ignored without error. For
    /// them no event is raised and no handler is added or removed.
    /// </summary>
    internal static void RaiseEvent(DependencyObject target,
        RoutedEventArgs args)
    {
        if (target is UIElement)
            (target as UIElement).RaiseEvent(args);
        else if (target is ContentElement)
            (target as ContentElement).RaiseEvent(args);
    }

    internal static void AddHandler(DependencyObject element,
        RoutedEvent routedEvent, Delegate handler)
    {
        UIElement uiElement = element as UIElement;
        if (uiElement != null)
        {
            uiElement.AddHandler(routedEvent, handler);
            return;
        }
        ContentElement contentElement = element as ContentElement;
        if (contentElement != null)
            contentElement.AddHandler(routedEvent, handler);
    }

    internal static void RemoveHandler(DependencyObject element,
        RoutedEvent routedEvent, Delegate handler)
    {
        UIElement uiElement = element as UIElement;
        if (uiElement != null)
        {
            uiElement.RemoveHandler(routedEvent, handler);
            return;
        }
        ContentElement contentElement = element as ContentElement;
        if (contentElement != null)
            contentElement.RemoveHandler(routedEvent, handler);
    }
}
