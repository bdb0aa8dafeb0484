/*
 * Wraps a rich text box so its FlowDocument can be supplied through the bindable Document
 * property, pushing each new value into RTB and replacing null with an empty document.
 */
using System.Windows.Controls;
using System.Windows;

namespace VisualLibrary.Controls.RichTextBoxEx
{
    /// <summary>
    /// Bindable rich text box
    /// </summary>
    public partial class RichTextBoxBindableControl : UserControl
    {
        #region Поля

        /// <summary>
        /// Defaults to true, so the control starts read-only unless a value is set.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RichTextBoxBindableControl), new PropertyMetadata(true));
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static readonly DependencyProperty DocumentProperty = DependencyProperty.Register("Document", typeof(System.Windows.Documents.FlowDocument), typeof(RichTextBoxBindableControl), new PropertyMetadata(OnDocumentChanged));
        public System.Windows.Documents.FlowDocument Document
        {
            get { return (System.Windows.Documents.FlowDocument)GetValue(DocumentProperty); }
            set { SetValue(DocumentProperty, value); }
        }

        private static void OnDocumentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RichTextBoxBindableControl rtbb = (d as RichTextBoxBindableControl);
            // Changes arriving while RTB is still null are skipped and not applied later.
            if (rtbb != null && rtbb.RTB != null)
            {
                if (e.NewValue == null)
                {
                    // A cleared binding gives RTB a fresh empty document rather than leaving the
                    // previous one displayed.
                    rtbb.RTB.Document = new System.Windows.Documents.FlowDocument();
                }
                if (rtbb.Document != null)
                {
                    // Reads the property again rather than e.NewValue; after a null value this is
                    // null, so the empty document stays.
                    rtbb.RTB.Document = rtbb.Document;
                }
            }
        }
        #endregion

        public RichTextBoxBindableControl()
        {
            InitializeComponent();
        }
    }
}
