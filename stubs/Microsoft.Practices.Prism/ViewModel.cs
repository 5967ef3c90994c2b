// Stand-in for Microsoft.Practices.Prism 4's NotificationObject (Microsoft.Practices.Prism.ViewModel),
// written from the project's calls.
using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Microsoft.Practices.Prism.ViewModel
{
    public abstract class NotificationObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            if (!(propertyExpression?.Body is MemberExpression member))
                throw new ArgumentException("The expression must name a property.", nameof(propertyExpression));
            RaisePropertyChanged(member.Member.Name);
        }
    }
}
