/*
 * Declares a templated color-selection control that holds two dependency properties: a chosen
 * color and an untyped collection meant as its palette. Its look comes entirely from a default
 * style keyed to this type.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfCommon.Controls
{
    public class ColorPicker : UserControl
    {
        /// <summary>
        /// Starts as white and binds two-way unless a binding says otherwise, so a picked color
        /// flows back to the bound source.
        /// </summary>
        public static readonly DependencyProperty SelectedColorProperty = DependencyProperty.Register(nameof(SelectedColor), typeof(Color), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Colors.White, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));
        public static readonly DependencyProperty PaletteProperty = DependencyProperty.Register(nameof(Palette), typeof(IEnumerable), typeof(ColorPicker),
            new FrameworkPropertyMetadata());


        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        public IEnumerable Palette
        {
            get { return (IEnumerable)GetValue(PaletteProperty); }
            set { SetValue(PaletteProperty, value); }
        }

        static ColorPicker()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ColorPicker), new FrameworkPropertyMetadata(typeof(ColorPicker)));
        }
    }
}
