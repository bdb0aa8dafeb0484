/*
 * Holds the selection state of a wizard. Derived classes supply the page list, the navigation
 * commands and the apply, revert and dispose logic. This base tracks the selected page, the
 * highest index ever selected, and whether moving forward or back is possible. Setting
 * SelectedPage records that highest index and then runs the notification sequence that pages
 * subscribe to. Enumeration and indexing go straight to Pages and tolerate it being null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace BrineLia
{
    public abstract class BaseViewModelWizardPages : BaseViewModel, IWizardPages
    {
        protected IWizardPage _selectedPage;
        /// <summary>
        /// Highest index ever selected; it only grows, so selecting index 3 and then index 1 leaves
        /// it at 3. It starts at 0 even before any page is selected.
        /// </summary>
        private int _maxIndexSelectedPage=0;

        #region PROPERTIES

        public abstract IEnumerable<IWizardPage> Pages { get; }

        /// <summary>
        /// Возвращает страницу по индексу в коллекции страниц.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public IWizardPage this[int index]
        {
            get
            {
                // Negative or out-of-range indices and a null page list all yield null instead of
                // throwing. Count() and ElementAt enumerate the sequence, so the cost grows with
                // the number of pages.
                if (index >= 0 && Pages != null && Pages.Count() > index)
                    return Pages.ElementAt(index);

                return null;
            }
        }

        /// <summary>
        /// Возвращает общее кол-во страниц.
        /// </summary>
        public int Count => Pages?.Count() ?? 0;

        /// <summary>
        /// Возвращает текущий заголовок.
        /// </summary>
        public virtual String Title
        {
            get
            {
                return SelectedPage?.Title;
            }
        }

        #endregion

        #region MEMBERS

        protected BaseViewModelWizardPages() : base(null) { }

        private void ChangedSelectedPage()
        {
            // Order matters here: the property notification comes first, then the derived hook,
            // then subscribers such as pages refreshing IsSelected. Each handler's exception is
            // caught and dropped, so the later handlers still run; the selection has already changed.
            this.OnPropertyChanged(() => SelectedPage);

            ChangedSelectedPageImpl();

            // With no subscribers the event is null, and the empty-array fallback makes the loop
            // run zero times.
            foreach (ChangeSelectedPageHandler handler in OnSelectedPageChanged?.GetInvocationList() ?? new Delegate[0])
            {
                try
                {
                    handler();
                }
                catch (Exception)
                {
                }
            }
        }

        protected abstract void ChangedSelectedPageImpl();

        public IWizardPage SelectedPage
        {
            get { return _selectedPage; }
            set
            {
                // There is no equality check, so assigning the page that is already selected still
                // raises every notification.
                _selectedPage = value;
                int index = Pages.IndexOf(_selectedPage);

                if (index > _maxIndexSelectedPage)
                    _maxIndexSelectedPage = index;

                ChangedSelectedPage();
            }
        }

        public int MaxIndexSelectedPage
        {
            get { return _maxIndexSelectedPage; }
        }

        public virtual bool IsAvaibleNext
        {
            get
            {
                // Requires the current page to allow moving on and not to be the last page. With
                // three pages and index 2 selected, 2 < 2 fails. If Pages is null, the lifted
                // comparison is false.
                if (SelectedPage?.IsAvaibleNext == true && Pages?.IndexOf(SelectedPage) < Pages?.Count() - 1)
                    return true;

                return false;
            }
        }

        public virtual bool IsAvaiblePrevious
        {
            get
            {
                // True only past the first page; a null Pages makes the comparison null, which
                // gives false.
                if (Pages?.IndexOf(SelectedPage) > 0)
                    return true;

                return false;
            }
        }

        public event ChangeSelectedPageHandler OnSelectedPageChanged;




        public abstract void Revert();

        public abstract void Apply(Object tag);

        public abstract void Dispose(EWizardDisposeMode mode);

        /// <summary>
        /// Falls back to an empty enumerator, so a foreach over the wizard works even when the page
        /// list is null.
        /// </summary>
        public IEnumerator<IWizardPage> GetEnumerator()
        {
            if (Pages != null)
                return Pages.GetEnumerator();

            return Enumerable.Empty<IWizardPage>().GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            if (Pages != null)
                return Pages.GetEnumerator();

            return Enumerable.Empty<IWizardPage>().GetEnumerator();
        }

        public override void Dispose()
        {
            // Routes plain disposal to the abstract mode-based overload with the Dispose mode.
            Dispose(EWizardDisposeMode.Dispose);
        }

        public abstract ICommand NextCommand { get; }
        public abstract ICommand PreviousCommand { get; }

        #endregion

        public abstract bool IsDisposed { get; }
    }

}
