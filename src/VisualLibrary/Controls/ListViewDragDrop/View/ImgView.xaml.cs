/*
 * A WPF window with two bindable dependency properties: an opacity that defaults to 0.5 and a
 * background brush that defaults to transparent.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace VisualLibrary.Controls.ListViewDragDrop.View
{
    public partial class ImgView : Window
    {
        public ImgView()
        {
            InitializeComponent();
        }

        public double OpacityView
        {
            get { return (double)GetValue(OpacityViewProperty); }
            set { SetValue(OpacityViewProperty, value); }
        }

        public SolidColorBrush BackgroundView
        {
            get { return (SolidColorBrush)GetValue(BackgroundViewProperty); }
            set { SetValue(BackgroundViewProperty, value); }
        }

        /// <summary>
        /// Registered on ImgView so the OpacityView wrapper reads and writes the dependency
        /// property system, and a window that never sets it reports 0.5.
        /// </summary>
        public static readonly DependencyProperty OpacityViewProperty = DependencyProperty.Register("OpacityView", typeof(double), typeof(ImgView), new UIPropertyMetadata(0.5));

        public static readonly DependencyProperty BackgroundViewProperty = DependencyProperty.Register("BackgroundView",
            typeof(SolidColorBrush), typeof(ImgView), new UIPropertyMetadata(Brushes.Transparent));
    }
}
