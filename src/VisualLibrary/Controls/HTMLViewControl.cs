/*
 * Shows HTML in a templated WebBrowser, taking either an address or raw markup from the
 * HTMLContent property. Each change of HTMLContent, and each template application, clears
 * _isNavigationProcess and calls CheckLoadHTML, which picks Navigate, NavigateToString or an error
 * page. The Navigating handler lets the navigation that follows a load through and then sets the
 * flag. Later navigations with a URI are cancelled, and http, https or mailto targets are started
 * as a new process. After every completed navigation SetSilent reaches the underlying browser over
 * COM and turns its Silent property on.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Reflection;
using VisualLibrary.Properties;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace VisualLibrary.Controls
{
    /// <summary>
    /// Элемент нужен для отображения HTML страниц, 
    /// при отключенном режиме скрипт-ошибок можно использовать для заладывания как HTML текстов, 
    /// так и ссылки
    /// </summary>
    [TemplatePart(Name = NameWebBrowser, Type = typeof(WebBrowser))]
    public class HTMLViewControl : ContentControl
    {
        #region Перерегистрация контрола
        /// <summary>
        /// Controller for redesign WebBrowser (example: set option silent)
        /// </summary>
        [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"),
            InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IOleServiceProvider
        {
            /// <summary>
            /// PreserveSig keeps the HRESULT as the int return value instead of turning failures
            /// into exceptions; SetSilent ignores it and checks the out object instead.
            /// </summary>
            [PreserveSig]
            int QueryService(
                [In] ref Guid guidService,
                [In] ref Guid riid,
                [MarshalAs(UnmanagedType.IDispatch)] out object ppvObject);
        }
        #endregion

        #region Константы для шаблона контрола

        /// <summary>
        /// Must match the name of the WebBrowser in the control template, otherwise OnApplyTemplate
        /// finds nothing and no content is shown.
        /// </summary>
        private const string NameWebBrowser = "PART_WebBrowser";

        #endregion

        #region Поля элемента

        /// <summary>
        /// Null until a template containing the named part is applied; CheckLoadHTML does nothing
        /// while it is null.
        /// </summary>
        private WebBrowser _webBrowser;

        #endregion

        #region Свойства элемента

        /// <summary>
        /// Идентификатор свойства, на которую настроено зависимое свойство <see cref="HTMLContentProperty"/>
        /// </summary>
        public static readonly DependencyProperty HTMLContentProperty = DependencyProperty.Register("HTMLContent", 
            typeof(string), typeof(HTMLViewControl), new UIPropertyMetadata("", OnHTMLContentPropertyChanged));
        /// <summary>
        /// HTML страница для просмотра
        /// </summary>
        public string HTMLContent
        {
            get { return (string)GetValue(HTMLContentProperty); }
            set { SetValue(HTMLContentProperty, value); }
        }

        #endregion

        #region События и методы

        /// <summary>
        /// Method notification change HTMLContentProperty object
        /// </summary>
        /// <param name="d">Object</param>
        /// <param name="e">Arguments</param>
        private static void OnHTMLContentPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HTMLViewControl item = d as HTMLViewControl;
            if (item != null)
            {
                // Clearing the flag first lets the navigation started by CheckLoadHTML pass the
                // Navigating handler instead of being cancelled.
                item._isNavigationProcess = false;
                item.CheckLoadHTML();
            }
        }

        #endregion

        #region Конструкторы


        /// <summary>
        /// True means the next navigation with a URI is intercepted; every load path clears it
        /// before navigating.
        /// </summary>
        private bool _isNavigationProcess = true;

        /// <summary>
        /// Конструктор с параметрами по умолчанию
        /// </summary>
        public HTMLViewControl() : this("", true) { }
        /// <summary>
        /// Конструктор устанавливающий HTML страницу
        /// </summary>
        public HTMLViewControl(string htmlContent) : this(htmlContent, true) { }
        /// <summary>
        /// Конструктор ялвяется основным
        /// </summary>
        /// <param name="htmlContent">HTML контент</param>
        /// <param name="isInitBase">Признак последующей конфигурации класса <see cref="HTMLViewControl"/></param>
        public HTMLViewControl(string htmlContent, bool isInitBase)
        {
            if (isInitBase)
            {
                PropertyMetadata meta = DefaultStyleKeyProperty.GetMetadata(typeof(HTMLViewControl));
                // Metadata can be overridden only once per type, so later instances first check
                // whether the default style key already names this type.
                if (meta.DefaultValue == null || !meta.DefaultValue.Equals(typeof(HTMLViewControl)))
                {
                    DefaultStyleKeyProperty.OverrideMetadata(typeof(HTMLViewControl), new FrameworkPropertyMetadata(typeof(HTMLViewControl)));
                }
            }
            // SetCurrentValue changes the value without replacing a binding on the property; no
            // template is applied yet, so any load triggered here finds no browser and the real
            // load happens in OnApplyTemplate.
            SetCurrentValue(HTMLContentProperty, htmlContent);
        }

        #endregion

        #region Методы элемента
        /// <summary>
        /// Проверка загрузки HTML контента в браузер
        /// </summary>
        private void CheckLoadHTML()
        {
            if (_webBrowser != null)
            {
                if (!String.IsNullOrEmpty(HTMLContent) && HTMLContent.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
                {
                    _webBrowser.Navigate(HTMLContent);
                }
                else if (!String.IsNullOrWhiteSpace(HTMLContent))
                {
                    _webBrowser.NavigateToString(HTMLContent);
                }
                else
                {
                    // Empty or whitespace-only content shows the unknown-error resource text as a
                    // heading, with UTF-8 declared so non-ASCII text renders.
                    _webBrowser.NavigateToString(String.Format("<html><head><meta http-equiv='Content-Type' content='text/html;charset=UTF-8'></head><body><h3>{0}</h3></body></html>", ResourcesOverall.Error_Unknown));
                }
            }
        }

        #endregion

        #region Работа с шаблоном
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _webBrowser = Template.
                FindName(NameWebBrowser, this) as WebBrowser;
            if (_webBrowser != null)
            {
                // Subscribed on the browser found in each applied template.
                _webBrowser.Navigating += _webBrowser_Navigating;
                _webBrowser.Navigated += _webBrowser_Navigated;
            }
            // The load CheckLoadHTML starts for a new template passes Navigating too.
            _isNavigationProcess = false;
            CheckLoadHTML();
        }

        /// <summary>
        /// Метод устанавливающий тихий режим браузера после навигации
        /// </summary>
        private void _webBrowser_Navigated(object sender, NavigationEventArgs e)
        {
            // Done after navigation because SetSilent works through the loaded Document and does
            // nothing while it is null.
            SetSilent(_webBrowser, true);
        }

        private void _webBrowser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Navigations without a URI, or while the flag is cleared, proceed unchanged.
            if (e.Uri != null && _isNavigationProcess)
            {
                e.Cancel = true;
                try
                {
                    if (IsExternalLink(e.Uri))
                    {
                        Process newProcess = new Process { StartInfo = new ProcessStartInfo(e.Uri.AbsoluteUri) };
                        newProcess.Start();
                    }
                    else
                    {
                        Trace.TraceWarning(String.Format("Link not opened \"{0}\"", e.Uri));
                    }
                }
                catch (Exception ex)
                {
                    // Failures to start the process, such as no handler for the scheme, are only
                    // traced.
                    Trace.TraceError(String.Format("Error start process argument \"{0}\"", ex.Message));
                }
            }
            // Set in every case, so only the single navigation following a load is allowed; a
            // second one, such as a link clicked in the loaded page, is intercepted.
            _isNavigationProcess = true;
        }

        private static bool IsExternalLink(Uri uri)
        {
            // Relative URIs and other schemes such as file return false and are only logged.
            return uri.IsAbsoluteUri &&
                   (uri.Scheme == Uri.UriSchemeHttp ||
                    uri.Scheme == Uri.UriSchemeHttps ||
                    uri.Scheme == Uri.UriSchemeMailto);
        }
        #endregion

        /// <summary>
        /// The document is cast to the service provider, asked for the hosting browser's
        /// IWebBrowser2, and Silent is set through IDispatch; if Document is null or no object
        /// comes back, nothing happens.
        /// </summary>
        public static void SetSilent(WebBrowser browser, bool silent)
        {
            if (browser == null)
                throw new ArgumentNullException("browser");

            //get an IWebBrowser2 from the document
            IOleServiceProvider sp = browser.Document as IOleServiceProvider;
            if (sp != null)
            {
                Guid IID_IWebBrowserApp = new Guid("0002DF05-0000-0000-C000-000000000046");
                Guid IID_IWebBrowser2 = new Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E");

                object webBrowser;
                sp.QueryService(ref IID_IWebBrowserApp, ref IID_IWebBrowser2, out webBrowser);
                if (webBrowser != null)
                {
                    // PutDispProperty assigns the dispatch property by name, so no typed interop
                    // interface for the browser is needed.
                    webBrowser.GetType().InvokeMember("Silent", BindingFlags.Instance | BindingFlags.Public | BindingFlags.PutDispProperty, null, webBrowser, new object[] { silent });
                }
            }
        }

        #region WebBrowser

        [DllImport("wininet.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true)]
        private static extern long DeleteUrlCacheEntry(string lpszUrlName);

        #endregion
    }
}
