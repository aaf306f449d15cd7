/*
 * A colour picker that holds one colour in three linked forms: SelectedColor, the Red, Green and
 * Blue bytes, and Hue, Saturation and Value. Each form's change callback converts to the others
 * through ColorSpace. The _lock flag lets only the outermost callback do the sync, so the writes
 * it makes do not sync back. A hue strip sets Hue from a click, and a saturation-value grid sets
 * the other two by dragging and shows a marker adorner. Swatch buttons set SelectedColor from
 * their background and get a frame when hovered or matching.
 */
using Velvivel.Renteria.UI.Controls.Utils;
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Velvivel.Renteria.UI.Controls
{
    /// <summary>
    /// Interaction logic for ColorControl.xaml
    /// </summary>
    public partial class ColorControl : UserControl
    {
        #region Properties

        /// <summary>
        /// The registered name is Highlight, matching the wrapper property below rather than the
        /// field name.
        /// </summary>
        public static readonly DependencyProperty HighlightBrushProperty =
            DependencyProperty.Register("Highlight", typeof(Brush), typeof(ColorControl),
                new FrameworkPropertyMetadata(Brushes.Yellow));

        /// <summary>
        /// The defaults agree across forms: White is 255, 255, 255, which is hue 0, saturation 0
        /// and value 1.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty =
            DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ColorControl),
                new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectedColorChanged));

        public static readonly DependencyProperty RedProperty =
            DependencyProperty.Register("Red", typeof(byte), typeof(ColorControl),
                new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRgbChanged));

        public static readonly DependencyProperty GreenProperty =
            DependencyProperty.Register("Green", typeof(byte), typeof(ColorControl),
                new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRgbChanged));

        public static readonly DependencyProperty BlueProperty =
            DependencyProperty.Register("Blue", typeof(byte), typeof(ColorControl),
                new FrameworkPropertyMetadata((byte)255, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnRgbChanged));

        public static readonly DependencyProperty HueProperty =
            DependencyProperty.Register("Hue", typeof(double), typeof(ColorControl),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHsvChanged));

        public static readonly DependencyProperty SaturationProperty =
            DependencyProperty.Register("Saturation", typeof(double), typeof(ColorControl),
                new FrameworkPropertyMetadata(0d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHsvChanged));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(ColorControl),
                new FrameworkPropertyMetadata(1d, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnHsvChanged));

        [Category("Brush")]
        public Brush Highlight
        {
            get { return (Brush)GetValue(HighlightBrushProperty); }
            set { SetValue(HighlightBrushProperty, value); }
        }

        [Category("Color")]
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        [Category("Color")]
        public byte Red
        {
            get { return (byte)GetValue(RedProperty); }
            set { SetValue(RedProperty, value); }
        }

        [Category("Color")]
        public byte Green
        {
            get { return (byte)GetValue(GreenProperty); }
            set { SetValue(GreenProperty, value); }
        }

        [Category("Color")]
        public byte Blue
        {
            get { return (byte)GetValue(BlueProperty); }
            set { SetValue(BlueProperty, value); }
        }

        [Category("Color")]
        public double Hue
        {
            get { return (double)GetValue(HueProperty); }
            set { SetValue(HueProperty, value); }
        }

        [Category("Color")]
        public double Saturation
        {
            get { return (double)GetValue(SaturationProperty); }
            set { SetValue(SaturationProperty, value); }
        }

        [Category("Color")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        #endregion

        #region Events

        void ColorButton_Click(object sender, RoutedEventArgs e)
        {
            // Each swatch Button is expected to have a SolidColorBrush background, because the
            // cast requires it.
            var button = (Button)sender;
            SolidColorBrush brush = (SolidColorBrush)button.Background;
            SelectedColor = brush.Color;
        }

        void ColorButton_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateHighlight((Button)sender);
        }

        void ColorButton_MouseEnter(object sender, MouseEventArgs e)
        {
            UpdateHighlight((Button)sender);
        }

        void ColorButton_MouseLeave(object sender, MouseEventArgs e)
        {
            UpdateHighlight((Button)sender);
        }

        void HueGrid_MouseUp(object sender, MouseButtonEventArgs e)
        {
            var point = e.GetPosition(HueGrid);
            // Maps the click's Y onto 0 to 360 from top to bottom; on a strip 200 high, a click at
            // Y 50 sets Hue to 90.
            Hue = 360 * point.Y / HueGrid.ActualHeight;
        }

        void SvGrid_Loaded(object sender, RoutedEventArgs e)
        {
            // GetAdornerLayer returns null when no adorner layer is found above the grid, and in
            // that case no marker is added.
            var layer = AdornerLayer.GetAdornerLayer(SvGrid);
            if (layer != null)
                layer.Add(new SaturationValueAdorner(SvGrid, this));
        }

        void SvGrid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse keeps move events arriving while the drag leaves the grid, until
            // the button is released.
            SvGrid.CaptureMouse();
        }

        void SvGrid_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (SvGrid.IsMouseCaptured)
            {
                var point = e.GetPosition(SvGrid);
                // Clamping to 0..1 pins a drag beyond the edges to the edges. On a 200 by 100
                // grid, point (50, 25) gives saturation 0.25 and value 0.75, because Y is inverted
                // so the top is full value.
                Saturation = Math.Max(0, Math.Min(1, point.X / SvGrid.ActualWidth));
                Value = Math.Max(0, Math.Min(1, 1 - point.Y / SvGrid.ActualHeight));
            }
        }

        void SvGrid_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            SvGrid.ReleaseMouseCapture();
        }

        static void OnHsvChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorControl = (ColorControl)d;
            colorControl.OnHsvChanged();
        }

        void OnHsvChanged()
        {
            byte red, green, blue;
            // Exchange returns the previous flag, so 0 means this call took the flag; nested
            // callbacks raised by the setters below see 1 and skip their own sync.
            if (Interlocked.Exchange(ref _lock, 1) == 0)
            {
                ColorSpace.HsvToRgb(Hue, Saturation, Value, out red, out green, out blue);
                Red = red;
                Green = green;
                Blue = blue;
                // Setting SelectedColor runs OnSelectedColorChanged, which skips its sync under
                // the lock but still refreshes the swatch frames.
                SelectedColor = Color.FromRgb(red, green, blue);
                Interlocked.Exchange(ref _lock, 0);
            }

            // This runs even when the lock was held, so a saturation or value set during an RGB
            // sync still repaints. The grid background is the pure hue at full saturation and
            // value, and the marker adorner redraws.
            ColorSpace.HsvToRgb(Hue, 1, 1, out red, out green, out blue);
            SvGrid.Background = new SolidColorBrush(Color.FromRgb(red, green, blue));
            var layer = AdornerLayer.GetAdornerLayer(SvGrid);
            if (layer == null)
                return;

            Adorner[] adorners = layer.GetAdorners(SvGrid);
            if (adorners == null)
                return;

            adorners.ToList().ForEach(adorner => adorner.InvalidateVisual());
        }

        static void OnRgbChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorControl = (ColorControl)d;
            colorControl.OnRgbChanged();
        }

        void OnRgbChanged()
        {
            if (Interlocked.Exchange(ref _lock, 1) == 0)
            {
                // SelectedColor is set inside the lock, so its callback only refreshes highlights,
                // and the HSV setters below only repaint the grid.
                SelectedColor = Color.FromRgb(Red, Green, Blue);
                double hue, saturation, value;
                ColorSpace.RgbToHsv(Red, Green, Blue, out hue, out saturation, out value);
                // When RgbToHsv gives NaN for hue, Hue keeps its previous value instead of taking
                // NaN.
                if (!Double.IsNaN(hue))
                    Hue = hue;

                Saturation = saturation;
                Value = value;
                Interlocked.Exchange(ref _lock, 0);
            }
        }

        static void OnSelectedColorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var colorControl = (ColorControl)d;
            colorControl.OnSelectedColorChanged();
        }

        void OnSelectedColorChanged()
        {
            if (Interlocked.Exchange(ref _lock, 1) == 0)
            {
                // The bytes are copied first so that RgbToHsv reads the new colour through the
                // Red, Green and Blue getters.
                Red = SelectedColor.R;
                Green = SelectedColor.G;
                Blue = SelectedColor.B;
                double hue, saturation, value;
                ColorSpace.RgbToHsv(Red, Green, Blue, out hue, out saturation, out value);
                if (!Double.IsNaN(hue))
                    Hue = hue;

                Saturation = saturation;
                Value = value;
                Interlocked.Exchange(ref _lock, 0);
            }
            // This runs outside the lock so the swatch frames follow SelectedColor however it
            // changed, including through an HSV or RGB sync.
            UpdateHighlights();
        }

        #endregion

        public ColorControl()
        {
            InitializeComponent();
        }

        void UpdateHighlights()
        {
            // Visits only Buttons that are direct children of StackPanels sitting directly inside
            // ColorButtons.
            foreach (var button in ColorButtons.Children.OfType<StackPanel>()
                                                .SelectMany(panel => panel.Children.OfType<Button>()))
            {
                UpdateHighlight(button);
            }
        }

        void UpdateHighlight(Button button)
        {
            // Before an adorner layer exists this returns without drawing; each swatch's Loaded
            // and mouse handlers call it again later.
            var layer = AdornerLayer.GetAdornerLayer(this);
            if (layer == null)
                return;

            // A parent Popup element uncouples visual states, 
            // so the buttons do not get a MouseLeave event
            if (button.IsMouseOver || ((SolidColorBrush)button.Background).Color == SelectedColor)
            {
                // One frame is enough; each call would otherwise add another.
                if (layer.GetAdorners(button) == null)
                    layer.Add(new ColorButtonAdorner(button, Highlight));
            }
            else
            {
                // Removes every adorner on the button, not only the frames this method added.
                Adorner[] adorners = layer.GetAdorners(button);
                if (adorners == null)
                    return;

                adorners.ToList().ForEach(adorner => layer.Remove(adorner));
            }
        }

        /// <summary>
        /// 0 when no sync is running, and 1 while a change handler is copying values between the
        /// colour forms.
        /// </summary>
        int _lock;
    }
}
