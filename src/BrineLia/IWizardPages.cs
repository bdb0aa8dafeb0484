using System;
using System.Collections.Generic;

namespace BrineLia
{
    /// <summary>
    /// How a wizard or page ends. In BaseViewModelWizardPage, Apply and Revert call the matching
    /// method after detaching from the owner, while Dispose calls neither.
    /// </summary>
    public enum EWizardDisposeMode
    {
        Dispose,
        Apply,
        Revert,
    }

    /// <summary>
    /// Takes no arguments; handlers read the new selection from SelectedPage.
    /// </summary>
    public delegate void ChangeSelectedPageHandler();

    public interface IWizardPage : IWizardDisposable
    {
        #region Шаг страницы

        /// <summary>
        /// BaseViewModelWizardPage returns null here after it has been disposed.
        /// </summary>
        IWizardPages Pages { get; }

        /// <summary>
        /// Возвращает заголовок страницы.
        /// </summary>
        String Title { get; }

        /// <summary>
        /// Возвращает или устанавливает признак того, что текущая страница является первой.
        /// </summary>
        bool IsFirst { get; }

        /// <summary>
        /// Возвращает или устанавливает признак того, что текущая страница является последней.
        /// </summary>
        bool IsLast { get; }

        /// <summary>
        /// Возвращает или устанавливает признак того, что текущая страница является выбранной.
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// Возвращает или устанавливает признак того, что текущая страница к которой прошел визард.
        /// </summary>
        bool IsPassed { get; }

        /// <summary>
        /// Возвращает или устанавливает признак того, что текущая страница относится к прошедшим или информация о данный страницы отображается
        /// и она доступна пользователю.
        /// </summary>
        bool IsPassedOrSelected { get; }

        /// <summary>
        /// Признак того, что страница корректно инициализирована.
        /// </summary>
        bool IsInit { get; }

        /// <summary>
        /// Признак того, страница о которой содержит ошибку.
        /// </summary>
        bool HasError { get; }

        /// <summary>
        /// Признак того, что можно перейти к следующей странице.
        /// </summary>
        bool IsAvaibleNext { get; }

        /// <summary>
        /// Признак того, что визард был разрушен.
        /// </summary>
        bool IsWizardDisposed { get; }

        /// <summary>
        /// Переключает управление на данную страницу.
        /// </summary>
        bool BackPageMode();

        /// <summary>
        /// Переключает управление на данную страницу.
        /// </summary>
        void FirstPageMode();

        /// <summary>
        /// Переключает управление на данную страницу.
        /// </summary>
        bool NextPageMode();

        /// <summary>
        /// Подтвержает изменения на странице.
        /// </summary>
        bool Apply(out String error);

        /// <summary>
        /// Откат изменений.
        /// </summary>
        void Revert();
        #endregion
    }

    /// <summary>
    /// Определяет интерфейс для диспетчера страниц визримых на экран.
    /// </summary>
    public interface IWizardPages : IWizardDisposable, IEnumerable<IWizardPage>
    {
        #region Страницы

        /// <summary>
        /// Возвращает коллекцию страниц.
        /// </summary>
        IEnumerable<IWizardPage> Pages { get; }

        /// <summary>
        /// Возвращает страницу по индексу.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        IWizardPage this[int index] { get; }

        /// <summary>
        /// Возвращает кол-во страниц.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Возвращает текущий заголовок.
        /// </summary>
        String Title { get; }

        #endregion

        #region Состояние

        /// <summary>
        /// Возвращает или устанавливает выбранную страницу.
        /// </summary>
        IWizardPage SelectedPage { get; set; }

        /// <summary>
        /// Highest index SelectedPage has reached. In BaseViewModelWizardPages it starts at 0 and
        /// never decreases.
        /// </summary>
        int MaxIndexSelectedPage { get; }

        /// <summary>
        /// Возвращает признак того, что страницу можно перклбчить в прямом направлении.
        /// </summary>
        [DomainSignature(Values = new String[] { "yes", "no" })]
        bool IsAvaibleNext { get; }

        /// <summary>
        /// Возвращает признак того, что страницу можно перключить в обратном направлении.
        /// </summary>
        [DomainSignature(Values = new String[] { "yes", "no" })]
        bool IsAvaiblePrevious { get; }
        #endregion

        #region События
        /// <summary>
        /// Raised after SelectedPage changes. BaseViewModelWizardPages catches exceptions thrown by
        /// handlers, and pages subscribe in their constructor and unsubscribe on Dispose.
        /// </summary>
        event ChangeSelectedPageHandler OnSelectedPageChanged;
        #endregion

        #region Методы
        /// <summary>
        /// Подтвержает изменения всех страниц.
        /// </summary>
        void Apply(Object tag);

        /// <summary>
        /// Откат изменений всех страниц.
        /// </summary>
        void Revert();
        #endregion 
    }
}
