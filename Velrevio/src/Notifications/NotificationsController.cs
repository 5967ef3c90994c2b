/*
 * Start puts NotificationsView in its region bound to the shared collection, then subscribes Show
 * and Hide on the UI thread, so the collection changes there. Show gives each notification a
 * remove command and, for AutoHide, a one-shot DispatcherTimer that calls Hide after five seconds.
 * Hide removes by reference.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Velrevio.Common;
using Velrevio.Common.Notifications;

namespace Velrevio.Notifications
{
    /// <summary>
    /// Shows the notifications published by ShowNotificationEvent as toasts in NotificationsView,
    /// until HideNotificationEvent, their close button or, for AutoHide ones, five seconds remove them.
    /// </summary>
    public class NotificationsController
    {
        private const string NOTIFICATIONS_REGION = "NotificationsRegion";
        private readonly IEventAggregator eventAggregator;
        private readonly IRegionService regionService;
        private readonly ObservableCollection<Notification> notifications = new ObservableCollection<Notification>();

        public NotificationsController(IEventAggregator eventAggregator, IRegionService regionService)
        {
            this.eventAggregator = eventAggregator;
            this.regionService = regionService;
        }

        public void Start()
        {
            regionService.ActivateView(new NotificationsView(), NOTIFICATIONS_REGION, notifications);
            // The third argument keeps a strong reference to the handlers, so the subscriptions
            // last as long as the event aggregator.
            eventAggregator.GetEvent<ShowNotificationEvent>().Subscribe(Show, ThreadOption.UIThread, true);
            eventAggregator.GetEvent<HideNotificationEvent>().Subscribe(Hide, ThreadOption.UIThread, true);
        }

        private void Show(Notification notification)
        {
            notification.RemoveCommand = new DelegateCommand(() => Hide(notification));
            notifications.Add(notification);
            if (notification.AutoHide)
            {
                // Created inside Show, which runs on the UI thread, so the timer ticks on that
                // dispatcher.
                var timer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(5) };
                timer.Tick += (o, e) =>
                {
                    // Stopped first so the timer fires once.
                    timer.Stop();
                    Hide(notification);
                };
                timer.Start();
            }
        }

        private void Hide(Notification notification)
        {
            // Removing one that is already gone does nothing, so a close by button followed by the
            // timer is harmless.
            notifications.Remove(notification);
        }
    }
}
