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
        /// <param name="owner">The object that owns the view model; the wizard models pass null.</param>
        protected BaseViewModel(object owner)
        {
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
