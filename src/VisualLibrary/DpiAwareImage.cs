/*
 * Displays a bitmap looked up in a ResourceManager by a code name or a system icon type. It picks
 * a DPI-specific resource when one exists, and a grayscale rendering when the control is disabled
 * or IsGrayScale is set. ImageCodePropertyChanged performs all loading; property callbacks, the
 * IsEnabledChanged handler and StartAnimation all route into it. It skips reloading while the same
 * code is loaded and the gray state is unchanged. Multi-frame bitmaps are decoded as GIF and
 * animated by driving FrameIndex with an Int32Animation that runs while the control is visible.
 * When IsForceDestroy is set, a window hook releases the image once the hosting window receives
 * WM_DESTROY.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Drawing.Imaging;
using System.Resources;
using System.Windows.Media;
using BrineLia;
using System.Windows.Interop;

namespace VisualLibrary
{
	public class DpiAwareImage : System.Windows.Controls.Image
	{
		/// <summary>
		/// The animation drives this from 0 to the frame count minus 1; each change swaps Source to
		/// that decoded frame.
		/// </summary>
		public static readonly DependencyProperty FrameIndexProperty =
				DependencyProperty.Register("FrameIndex", typeof(int), typeof(DpiAwareImage),
				new UIPropertyMetadata(0, new PropertyChangedCallback(ChangingFrameIndex)));

		//Индекс текущего отображаемого кадра.

		private const int WM_DESTROY = 0x0002;

		/// <summary>
		/// Shared by all instances; its ScaleX supplies the scale suffix used in resource keys.
		/// </summary>
		static DawHelper dawHelper = new DawHelper();

		protected bool _isImgInitialized;

		/// <summary>
		/// Snapshots of IsEnabled and IsGrayScale taken at the last load. Comparing the derived
		/// gray states lets IsImgInitialized report false once the visual state has changed.
		/// </summary>
		bool _lastIsEnabled;
		bool _lastIsGrayScale;
		bool _isCurrentStateGray => !IsEnabled || IsGrayScale;
		bool _isLastStateGray => !_lastIsEnabled || _lastIsGrayScale;

		/// <summary>
		/// Example: an image loaded while enabled is then disabled, so its gray state goes from
		/// false to true. The getter now returns false, and the next load runs again in grayscale
		/// even though the code is the same. Setting true records the current state.
		/// </summary>
		protected bool IsImgInitialized
		{
			get { return _isImgInitialized && _isLastStateGray == _isCurrentStateGray; }
			set
			{
				_isImgInitialized = value;

				if (value)
				{
					_lastIsEnabled = IsEnabled;
					_lastIsGrayScale = IsGrayScale;
				}
			}
		}

		protected GifBitmapDecoder GifDecoder { get; set; }

		protected Int32Animation Animation { get; set; }

		/// <summary>
		/// Margin seen at the first load. The padding below is always recomputed from it, so
		/// repeated reloads do not keep adding to it.
		/// </summary>
		Thickness? _initMargin = null;
		/// <summary>
		/// Window whose messages are hooked; it is kept so WndProc can match the handle and remove
		/// the hook.
		/// </summary>
		HwndSource _imgHwndSource;

		public DpiAwareImage()
		{
			SnapsToDevicePixels = true;

			// Both lines set the same attached property; the second one wins, so NearestNeighbor
			// is the mode in effect.
			RenderOptions.SetBitmapScalingMode(this, BitmapScalingMode.HighQuality);
			SetValue(RenderOptions.BitmapScalingModeProperty, BitmapScalingMode.NearestNeighbor);

			Loaded += new RoutedEventHandler(DpiAwareImage_Loaded);
			IsEnabledChanged += new DependencyPropertyChangedEventHandler(DpiAwareImage_IsEnabledChanged);
			IsVisibleChanged += new DependencyPropertyChangedEventHandler(DpiAwareImage_IsVisibleChanged);
		}

		/// <summary>
		/// Reloads first if the state is stale and a code is set, so Animation matches the current
		/// bitmap. For a still image Animation is null, and BeginAnimation with null just removes
		/// any running animation.
		/// </summary>
		public void StartAnimation()
		{
			if (!IsImgInitialized && !string.IsNullOrWhiteSpace(ImageCode))
				ImageCodePropertyChanged(this, new DependencyPropertyChangedEventArgs(ImageCodeProperty, ImageCode, ImageCode));

			BeginAnimation(FrameIndexProperty, Animation);
		}

		public void StopAnimation()
		{
			BeginAnimation(FrameIndexProperty, null);
		}

		/// <summary>
		/// The resolved code last loaded. It can differ from ImageCode when the code came from
		/// SystemIconCode.
		/// </summary>
		string _imageCode = string.Empty;

		public static DpiAwareImage ImageByImageCode(string imageCode)
		{
			return new DpiAwareImage
			{
				ImageCode = imageCode
			};
		}

		/// <summary>
		/// Bitmap kept for the current picture, normal or grayscale. It is disposed when replaced
		/// and when the window is destroyed.
		/// </summary>
		public System.Drawing.Bitmap BitmapSrc { get; set; }

		//Номер кадра, в зависимости от его номера, он загружается в Source.

		public int FrameIndex
		{
			get { return (int)GetValue(FrameIndexProperty); }
			set { SetValue(FrameIndexProperty, value); }
		}

		//Функция вызываемая автоматически при изменении кадра.

		private static void ChangingFrameIndex(DependencyObject obj, DependencyPropertyChangedEventArgs ev)
		{
			DpiAwareImage img = obj as DpiAwareImage;

			// Without a decoder (a still image), frame changes are ignored.
			if (img.GifDecoder == null) return;
			img.Source = img.GifDecoder.Frames[(int)ev.NewValue];
		}

		public static readonly DependencyProperty ResManagerProperty =
			DependencyProperty.Register("ResManager", typeof(ResourceManager), typeof(DpiAwareImage),
			new UIPropertyMetadata(ProductPathInfo.ProductPathInfo.ProductName.ToLowerInvariant().Contains("net") ? Properties.ResourcesNET.ResourceManager : Properties.Resources.ResourceManager,
				new PropertyChangedCallback(ImageCodePropertyChanged))); // в зависимости от вида проекта подгружаю необходимый ресурс

		public static readonly DependencyProperty ImageCodeProperty =
			DependencyProperty.Register("ImageCode", typeof(string), typeof(DpiAwareImage),
				new UIPropertyMetadata(string.Empty,
					new PropertyChangedCallback(ImageCodePropertyChanged)));

		public static readonly DependencyProperty IsManualSizeProperty =
			DependencyProperty.Register("IsManualSize", typeof(bool), typeof(DpiAwareImage),
				new UIPropertyMetadata(false,
					new PropertyChangedCallback(ImageCodePropertyChanged)));

		/// <summary>
		/// Routed through the IsEnabledChanged handler because both properties feed the same gray
		/// state.
		/// </summary>
		public static readonly DependencyProperty IsGrayScaleProperty =
			DependencyProperty.Register("IsGrayScale", typeof(bool), typeof(DpiAwareImage),
				new UIPropertyMetadata(false,
					new PropertyChangedCallback(delegate (DependencyObject o, DependencyPropertyChangedEventArgs e) { (o as DpiAwareImage).DpiAwareImage_IsEnabledChanged(o, new DependencyPropertyChangedEventArgs()); })));

		/// <summary>
		/// Read only in the first Loaded handler, so changing it after load has no effect.
		/// </summary>
		public static readonly DependencyProperty IsForceDestroyProperty =
			DependencyProperty.Register("IsForceDestroy", typeof(bool), typeof(DpiAwareImage),
				new UIPropertyMetadata(true));

		public static readonly DependencyProperty SystemIconCodeProperty =
			DependencyProperty.Register("SystemIconCode", typeof(SystemIconType), typeof(DpiAwareImage),
				new UIPropertyMetadata(SystemIconType.None,
					new PropertyChangedCallback(ImageCodePropertyChanged)));

		public ResourceManager ResManager
		{
			get { return (ResourceManager)GetValue(ResManagerProperty); }
			set { SetValue(ResManagerProperty, value); }
		}

		public string ImageCode
		{
			get { return (string)GetValue(ImageCodeProperty); }
			set { SetValue(ImageCodeProperty, value); }
		}

		public bool IsManualSize
		{
			get { return (bool)GetValue(IsManualSizeProperty); }
			set { SetValue(IsManualSizeProperty, value); }
		}

		public bool IsGrayScale
		{
			get { return (bool)GetValue(IsGrayScaleProperty); }
			set { SetValue(IsGrayScaleProperty, value); }
		}

		public bool IsForceDestroy
		{
			get { return (bool)GetValue(IsForceDestroyProperty); }
			set { SetValue(IsForceDestroyProperty, value); }
		}

		public SystemIconType SystemIconCode
		{
			get { return (SystemIconType)GetValue(SystemIconCodeProperty); }
			set { SetValue(SystemIconCodeProperty, value); }
		}

		static PropertyChangedCallback dg;

		static void ImageCodePropertyChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			DpiAwareImage image = o as DpiAwareImage;

			if (image == null)
				return;
			if (image.ResManager == null)
				return;
			// Loading needs a resource manager and either an ImageCode or a SystemIconCode. An
			// explicit ImageCode takes priority over the icon type.
			if (string.IsNullOrWhiteSpace(image.ImageCode) && image.SystemIconCode == SystemIconType.None)
				return;

			string imageCode = image.ImageCode;
			if (string.IsNullOrWhiteSpace(imageCode))
				switch (image.SystemIconCode)
				{
					case SystemIconType.Informations:
						imageCode = "Information_32";
						break;
					case SystemIconType.Warning:
						imageCode = "Warning_32";
						break;
					case SystemIconType.Error:
						imageCode = "Error_32";
						break;
					case SystemIconType.Question:
						imageCode = "Question_32";
						break;
					default:
						imageCode = string.Empty;
						break;
				}

			// Reloads when nothing is loaded, when the gray state has changed, or when the
			// resolved code differs.
			if (!image.IsImgInitialized || image._imageCode != imageCode)
			{
				image._imageCode = imageCode;

				// The base bitmap is looked up as "{code}_100" first, then as the plain code. Its
				// pixel size sets Width and Height unless IsManualSize is set.
				Bitmap bitmap =
					image.ResManager.GetObject(string.Format("{0}_100", imageCode)) as Bitmap ??
					image.ResManager.GetObject($"{imageCode}") as Bitmap;

				if (bitmap != null && !image.IsManualSize)
				{
					image.Width = bitmap.Width;
					image.Height = bitmap.Height;
				}

				// If the scale call returns 150 and the code is Warning_32, the key is
				// "Warning_32_150"; when that key is missing, the base bitmap is used instead.
				string key = imageCode + "_" + dawHelper.ScaleX.GetDPIStandartScale().ToString();

				Bitmap bitmapFramework = image.ResManager.GetObject(key) as Bitmap ?? bitmap;

				if (bitmapFramework != null)
				{
					if (image.BitmapSrc != null)
						image.BitmapSrc.Dispose();

					image.BitmapSrc = (image.IsEnabled && !image.IsGrayScale) ? bitmapFramework.CloneKernel() : bitmapFramework.ToGrayscaleManaged();
					// The frame count is read through the first frame dimension; more than one
					// frame takes the animated path.
					if (bitmapFramework.GetFrameCount(new FrameDimension(bitmapFramework.FrameDimensionsList[0])) > 1)
					{
						MemoryStream stream = new MemoryStream();
						bitmapFramework.Save(stream, ImageFormat.Gif);
						image.GifDecoder = new GifBitmapDecoder(stream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);
						// Duration is count/10 seconds, split into whole seconds and milliseconds.
						// For example, 25 frames give 2 s plus 500 ms, which is 2.5 s or 100 ms
						// per frame. It repeats forever but is started only by StartAnimation.
						image.Animation = new Int32Animation(0, image.GifDecoder.Frames.Count - 1,
																								 new Duration(new TimeSpan(0, 0, 0, image.GifDecoder.Frames.Count / 10, (int)((image.GifDecoder.Frames.Count / 10d - image.GifDecoder.Frames.Count / 10) * 1000))));
						image.Animation.RepeatBehavior = RepeatBehavior.Forever;

						image.Source = image.GifDecoder.Frames[0];
					}
					else
					{
						// A still image ends the animation of an earlier multi-frame one.
						image.StopAnimation();
						image.GifDecoder = null;
						image.Animation = null;
						image.Source = ImageUtils.ToBitmapSourceFromStream(image.BitmapSrc, ImageFormat.Png);
					}
				}

				// The check keeps the base bitmap from being disposed twice when no DPI variant
				// was found and both variables hold it.
				if (bitmapFramework != bitmap && bitmap != null)
				{
					bitmap.Dispose();
				}
				bitmap = null;

				if (bitmapFramework != null)
				{
					bitmapFramework.Dispose();
					bitmapFramework = null;
				}

				image.IsImgInitialized = true;

				// Each side below 0.5 gets 0.5 added: 0 becomes 0.5, -1 becomes -0.5, and 3 is
				// unchanged.
				if (!image._initMargin.HasValue)
					image._initMargin = image.Margin;

				Thickness tmpMargin = image._initMargin.Value;
				if (tmpMargin.Bottom < 0.5) tmpMargin.Bottom += 0.5;
				if (tmpMargin.Top < 0.5) tmpMargin.Top += 0.5;
				if (tmpMargin.Left < 0.5) tmpMargin.Left += 0.5;
				if (tmpMargin.Right < 0.5) tmpMargin.Right += 0.5;
				image.Margin = tmpMargin;
			}
		}

		void DpiAwareImage_Loaded(object sender, RoutedEventArgs e)
		{
			// Unsubscribing here means the hook is added only once, even if the control is loaded
			// again.
			Loaded -= DpiAwareImage_Loaded;

			if (IsForceDestroy)
			{
				PresentationSource source = PresentationSource.FromDependencyObject(this);
				if (null != source)
				{
					// обработка неуничтожаемых картинок
					HwndSource hwndSource = (source as HwndSource);
					// If the presentation source is not itself an HwndSource, the lookup retries
					// through its root visual.
					if (hwndSource == null && source.RootVisual != null)
					{
						hwndSource = PresentationSource.FromVisual(source.RootVisual) as HwndSource;
					}

					if (null != hwndSource)
					{
						_imgHwndSource = hwndSource;
						_imgHwndSource.AddHook(WndProc);
					}
				}
			}
		}

		/// <summary>
		/// Acts only on WM_DESTROY for the hooked window. Clearing both codes makes the property
		/// callbacks return early, and the handlers, hook, bitmap, decoder and Source are then
		/// released. It returns zero and leaves handled untouched, so the message keeps going.
		/// </summary>
		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref Boolean handled)
		{
			if (msg == WM_DESTROY && _imgHwndSource.Handle == hwnd)
			{
				ImageCode = null;
				SystemIconCode = SystemIconType.None;

				IsEnabledChanged -= new DependencyPropertyChangedEventHandler(DpiAwareImage_IsEnabledChanged);
				IsVisibleChanged -= DpiAwareImage_IsVisibleChanged;

				_imgHwndSource.RemoveHook(WndProc);
				_imgHwndSource = null;

				if (BitmapSrc != null)
					BitmapSrc.Dispose();
				BitmapSrc = null;

				if (Animation != null)
					Animation = null;
				if (GifDecoder != null)
					GifDecoder = null;

				StopAnimation();

				Source = null;
			}
			return IntPtr.Zero;
		}

		/// <summary>
		/// Reads the control's own Visibility property; when Visible, StartAnimation may reload
		/// before animating.
		/// </summary>
		private void DpiAwareImage_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (((DpiAwareImage)sender).Visibility == Visibility.Visible)
				((DpiAwareImage)sender).StartAnimation();
			else
				((DpiAwareImage)sender).StopAnimation();
		}

		/// <summary>
		/// Reruns loading with the unchanged code. The reload happens because IsImgInitialized
		/// turns false after the gray state changes.
		/// </summary>
		private void DpiAwareImage_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			ImageCodePropertyChanged(this, new DependencyPropertyChangedEventArgs(ImageCodeProperty, ImageCode, ImageCode));
		}
	}
}
