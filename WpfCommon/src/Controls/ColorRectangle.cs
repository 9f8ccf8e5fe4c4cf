/*
 * Shows a color swatch and derives two display hints from its Color. HighlightColor is black or
 * white, chosen by brightness, and NeedBorder is raised when Color lies close to SurroundingColor.
 * Changing Color or SurroundingColor reruns both derivations through one shared callback, while
 * changing Threshold reruns only the border test. The constructor runs them once so the hints
 * match the defaults before any property changes: white on white gives Black and a border.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfCommon.Controls
{
    /// <summary>
    /// 可参考<see href="https://github.com/MahApps/MahApps.Metro/blob/develop/MahApps.Metro/Controls/ColorCanvas.xaml.cs"/>实现。
    /// </summary>
    public class ColorRectangle : UserControl
    {
        public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(nameof(Color), typeof(Color), typeof(ColorRectangle),
            new PropertyMetadata(Colors.White, ColorPropertiesChangedCallback));
        /// <summary>
        /// 用于高亮显示的颜色，实际上是按照Color属性的反相得到的颜色。
        /// </summary>
        public static readonly DependencyProperty HighlightColorProperty = DependencyProperty.Register(nameof(HighlightColor), typeof(Color), typeof(ColorRectangle),
            new FrameworkPropertyMetadata(Colors.Black));
        public static readonly DependencyProperty NeedBorderProperty = DependencyProperty.Register(nameof(NeedBorder), typeof(bool), typeof(ColorRectangle),
            new FrameworkPropertyMetadata(false));
        /// <summary>
        /// 标识颜色环绕的颜色，用于确定控件的边框是否显示出来。
        /// </summary>
        public static readonly DependencyProperty SurroundingColorProperty = DependencyProperty.Register(nameof(SurroundingColor), typeof(Color), typeof(ColorRectangle),
            new FrameworkPropertyMetadata(Colors.White, ColorPropertiesChangedCallback));
        public static readonly DependencyProperty ThresholdProperty = DependencyProperty.Register(nameof(Threshold), typeof(float), typeof(ColorRectangle),
            new FrameworkPropertyMetadata(0.1f, ThresholdPropertyChangedCallback));

        /// <summary>
        /// 获取或设置颜色。
        /// </summary>
        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }
        /// <summary>
        /// 获取或设置高亮颜色。属性值随<seealso cref="Color"/>变更而更新，不应由外部设置。
        /// </summary>
        public Color HighlightColor
        {
            get { return (Color)GetValue(HighlightColorProperty); }
            set { SetValue(HighlightColorProperty, value); }
        }
        /// <summary>
        /// 获取是否需为控件添加边框。属性值随<seealso cref="Color"/>变更而更新，不应由外部设置。
        /// </summary>
        public bool NeedBorder
        {
            get { return (bool)GetValue(NeedBorderProperty); }
            private set { SetValue(NeedBorderProperty, value); }
        }
        /// <summary>
        /// 获取或设置环绕颜色。
        /// </summary>
        public Color SurroundingColor
        {
            get { return (Color)GetValue(SurroundingColorProperty); }
            set { SetValue(SurroundingColorProperty, value); }
        }
        /// <summary>
        /// 标识颜色环绕的阈值，用于确定控件的边框是否显示。
        /// </summary>
        public float Threshold
        {
            get { return (float)GetValue(ThresholdProperty); }
            set { SetValue(ThresholdProperty, value); }
        }


        static ColorRectangle()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorRectangle), new FrameworkPropertyMetadata(typeof(ColorRectangle)));
        }

        public ColorRectangle()
        {
            UpdateHighlightColor();
            UpdateNeedBorder();
        }


        private void UpdateHighlightColor()
        {
            // Averages the three channels and scales the result to 0..1; alpha is ignored.
            // Example: pure red (255,0,0) gives 85/255 ≈ 0.33, which is not above 0.5, so the
            // highlight is White.
            float bright = (Color.R + Color.G + Color.B) / 3f /255f;

            HighlightColor = bright > 0.5f ? Colors.Black : Colors.White;
        }

        private void UpdateNeedBorder()
        {
            // Euclidean RGB distance divided by 765, so it runs from 0 for equal colors to about
            // 0.577 for black against white (441.7 / 765). Example: Color (230,230,230) on white
            // differs by 25 per channel, giving sqrt(1875) ≈ 43.3, then ≈ 0.057.
            double colorDistance = Math.Sqrt(Math.Pow(Color.R - SurroundingColor.R, 2) + Math.Pow(Color.G - SurroundingColor.G, 2) + Math.Pow(Color.B - SurroundingColor.B, 2)) / 3 / 255;

            // With the default Threshold of 0.1, that 0.057 swatch gets a border. Equal colors
            // always do unless Threshold is negative, and a Threshold above about 0.577 puts a
            // border on every color.
            NeedBorder = colorDistance <= Threshold;
        }   

        /// <summary>
        /// Registered on both Color and SurroundingColor; the type check skips any other owner.
        /// </summary>
        private static void ColorPropertiesChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ColorRectangle colorRectangle)
            {
                colorRectangle.UpdateHighlightColor();
                colorRectangle.UpdateNeedBorder();
            }
        }

        /// <summary>
        /// Threshold affects only the border test, so the highlight is left as it is.
        /// </summary>
        private static void ThresholdPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ColorRectangle colorRectangle)
            {
                colorRectangle.UpdateNeedBorder();
            }
        }
    }
}
