/*
 * Code-behind for a user control laid out in XAML; its constructor's InitializeComponent call
 * loads that markup.
 */
#region Using directives


using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

#endregion

namespace VisualLibrary.Controls.TextActiveViewer.ViewElements
{
    public partial class TextActiveViewerControl : UserControl
    {
        public TextActiveViewerControl()
        {
            this.InitializeComponent();
        }
    }
}
