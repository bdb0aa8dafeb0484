/*
 * Implements the shared behaviour of one wizard step. It keeps a reference to the owning page
 * collection and subscribes to that collection's selection-change event in the constructor. On
 * each change it raises property notifications for its selection-based flags, then calls the
 * derived hook. The position flags are worked out on demand from the collection and its selected
 * page rather than stored. Disposal detaches from the collection once, then commits or rolls back
 * the step depending on the mode passed.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BrineLia
{
    public abstract class BaseViewModelWizardPage : BaseViewModel, IWizardPage
    {
        #region MEBERS

        private IWizardPages _pages;

        /// <summary>
        /// Set once by Dispose and never cleared, so any later Dispose call returns early.
        /// </summary>
        private volatile bool _isDisposed = false;

        #endregion

        #region PROPERTIES

        public abstract String Title { get;}
        public abstract object SelectedPageMode { get; }

        public IWizardPages Pages => _pages;

        public virtual bool IsFirst => Pages?.Pages?.FirstOrDefault() == this;

        public virtual bool IsLast => Pages?.Pages?.LastOrDefault() == this;

        public bool IsSelected => Pages?.SelectedPage == this;

        /// <summary>
        /// Compares this page's position with the selected page's position. When the collection is
        /// gone, both sides fall back to -1 and the result is false. For pages A, B, C with C
        /// selected, B gives 1 &lt; 2, which is true.
        /// </summary>
        public bool IsPassed => (Pages?.Pages?.IndexOf(this) ?? -1) < (Pages?.Pages?.IndexOf(Pages?.SelectedPage) ?? -1);

        public bool IsPassedOrSelected => IsSelected || IsPassed;

        public abstract bool IsInit { get; protected set; }

        public abstract bool HasError { get; protected set; }

        public virtual bool IsAvaibleNext => IsInit && !HasError;

        /// <summary>
        /// True when the collection reference is missing, which Dispose causes by clearing it, or
        /// when this page itself has been disposed.
        /// </summary>
        public bool IsWizardDisposed => (_pages?.IsDisposed ?? true) || _isDisposed;

        #endregion

        #region Создание/инициализация

        public BaseViewModelWizardPage(IWizardPages pages) : base(null)
        {
            _pages = pages;
            // The collection must not be null here, because subscribing to an event through a null
            // reference throws.
            _pages.OnSelectedPageChanged += _pages_OnSelectedPageChanged;
        }

        #endregion


        private void _pages_OnSelectedPageChanged()
        {
            this.OnPropertyChanged(() => IsSelected);
            this.OnPropertyChanged(() => IsPassed);
            this.OnPropertyChanged(() => IsPassedOrSelected);

            OnSelectedPageChangedImpl();
        }

        
        /// <summary>
        /// Each read builds a new command. Executing it resets the page through FirstPageMode
        /// before selecting it, so the selection handlers see the reset state.
        /// </summary>
        public ICommand SelectPageCommand => new BaseCommand(() =>
                                             {
                                                 FirstPageMode();
                                                 Pages.SelectedPage = this;
                                             });

        public abstract bool BackPageMode();

        public abstract void FirstPageMode();

        public abstract bool NextPageMode();

        public abstract bool Apply(out string error);

        public abstract void Revert();

        public abstract void OnSelectedPageChangedImpl();

        public override void Dispose()
        {
            Dispose(EWizardDisposeMode.Dispose);
        }

        public virtual void Dispose(EWizardDisposeMode mode)
        {
            if (_isDisposed) return;
            _isDisposed=true;

            // Unsubscribing first stops the collection from calling back into a page that is being
            // disposed while Revert or Apply runs.
            if (_pages != null)
            {
                _pages.OnSelectedPageChanged -= _pages_OnSelectedPageChanged;
                _pages = null;
            }
            
            
            switch (mode)
            {
                case EWizardDisposeMode.Revert:
                    Revert();
                    break;
                case EWizardDisposeMode.Apply:
                    string errorMsgIsValid;
                    // The success flag and error text from Apply are not passed on to the caller.
                    Apply(out errorMsgIsValid);
                    break;
                default:
                    break;
            }
        }
        public virtual bool IsDisposed => _isDisposed;

    }

}
