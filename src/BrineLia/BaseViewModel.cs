using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace BrineLia
{
    /// <summary>
    /// Base of the view models: raises PropertyChanged with the name taken from a property expression.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged, IDisposable
    {
        protected readonly object _owner;

        protected BaseViewModel(object owner)
        {
            _owner = owner;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(((MemberExpression)property.Body).Member.Name));
        }

        public virtual void Dispose()
        {
        }
    }
}
