/*
 * Defines a colour record with a group number, and an abstract base for a user control that edits
 * one comparable value of type V through several sub-boxes, tracking which sub-box is selected as
 * a part identifier of type T. Subclasses map between boxes and part identifiers through GetPart
 * and GetPartType, and redraw through UpdateText, which the base calls whenever Value or the
 * selected part type changes. Value is kept within Minimum and Maximum in three places: the
 * setter, a coercion callback, and a re-clamp whenever either bound changes. Left and Right arrows
 * move focus between neighbouring boxes when FocusMovable is set, and losing focus to anything
 * outside the control resets the selection to default(T).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WpfCommon.Controls;

/// <summary>
/// Pairs a colour with an integer group number; as a struct it is copied on assignment, so editing
/// a copy leaves the original unchanged.
/// </summary>
public struct ColorItem
{
    public Color Color { get; set; }
    public int GroupId { get; set; }
}

/// <summary>
/// V must implement IComparable&lt;V&gt; because every range check goes through CompareTo; T is
/// unconstrained, and default(T) is the value OnLostKeyboardFocus assigns when focus leaves.
/// </summary>
public abstract class BaseCompositeIntegerBox<V, T> : UserControl 
    where V: IComparable<V>
{
    /// <summary>
    /// Raised from the part-type change callback after UpdateText, so handlers see the redrawn
    /// text; it does not fire when the part type is set to its current value, since the dependency
    /// property then reports no change.
    /// </summary>
    public event EventHandler SelectedPartChanged;
    
    /// <summary>
    /// Registered under the name CurrentSelectedPartType, matching the CLR wrapper rather than the
    /// field, so bindings and styles must use that name.
    /// </summary>
    public static readonly DependencyProperty CurrentPartTypeProperty = DependencyProperty.Register("CurrentSelectedPartType",
        typeof(T), typeof(BaseCompositeIntegerBox<V, T>), new FrameworkPropertyMetadata(CurrentPartTypePropertyChangedCallback));

    public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum",
        typeof(V), typeof(BaseCompositeIntegerBox<V, T>), new FrameworkPropertyMetadata(MaximumPropertyChangedCallback));

    public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum",
        typeof(V), typeof(BaseCompositeIntegerBox<V, T>), new FrameworkPropertyMetadata(MinimumPropertyChangedCallback));

    public static readonly DependencyProperty FocusMovableProperty = DependencyProperty.Register("FocusMovable",
        typeof(bool), typeof(BaseCompositeIntegerBox<V, T>), new FrameworkPropertyMetadata(true));

    /// <summary>
    /// Two-way by default and coerced, so a binding or direct SetValue that bypasses the Value
    /// setter is still clamped by CoerceValueToRange.
    /// </summary>
    public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value",
        typeof(V), typeof(BaseCompositeIntegerBox<V, T>), new FrameworkPropertyMetadata(default(V), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, ValuePropertyChangedCallback, CoerceValueToRange));

    /// <summary>
    /// Backing field shared by both selection properties; each setter writes it alongside the
    /// dependency property so the box and its part type stay paired.
    /// </summary>
    private IntegerBox currentSelectedBox;

    public IntegerBox CurrentSelectedPart
    {
        get => currentSelectedBox;
        // Writes the box first so that UpdateText, run by the change callback, already sees it;
        // the matching part type comes from GetPartType.
        protected set
        {
            currentSelectedBox = value;
            SetValue(CurrentPartTypeProperty, GetPartType(value));
        }
    }

    public T CurrentSelectedPartType
    {
        get => (T)GetValue(CurrentPartTypeProperty);
        // Resolves the box before setting the property, so the change callback's UpdateText runs
        // with currentSelectedBox already holding the new part.
        set
        {
            currentSelectedBox = GetPart(value);
            SetValue(CurrentPartTypeProperty, value);
        }
    }

    protected abstract IntegerBox GetPart(T partType);

    protected abstract T GetPartType(IntegerBox part);

    public V Maximum
    {
        get => (V)GetValue(MaximumProperty);
        set => SetValue(MaximumProperty, value);
    }

    public V Minimum
    {
        get => (V)GetValue(MinimumProperty);
        set => SetValue(MinimumProperty, value);
    }

    public bool FocusMovable
    {
        get => (bool)GetValue(FocusMovableProperty);
        set => SetValue(FocusMovableProperty, value);
    }

    /// <summary>
    /// Clamped here and, for a binding or SetValue that writes past this setter, by
    /// CoerceValueToRange.
    /// </summary>
    public V Value
    {
        get => (V)GetValue(ValueProperty);
        set
        {
            // Maximum is checked first, so if Minimum exceeds Maximum the result is Maximum.
            // Example: Minimum 0 and Maximum 59 turn 75 into 59 and -3 into 0.
            if (value.CompareTo(Maximum) > 0)
            {
                SetValue(ValueProperty, Maximum);
                return;
            }
            if (value.CompareTo(Minimum) < 0)
            {
                SetValue(ValueProperty, Minimum);
                return;
            }
            SetValue(ValueProperty, value);
        }
    }

    protected override void OnLostKeyboardFocus(System.Windows.Input.KeyboardFocusChangedEventArgs e)
    {
        base.OnLostKeyboardFocus(e);
        // Focus moving to an element inside this control, such as another part box, keeps the
        // selection; anything else, including a null new focus, clears it.
        if (e.NewFocus is Visual newFocus && IsAncestorOf(newFocus))
        {
            return;
        }
        // Setting default(T) goes through the setter, so GetPart is asked for the box matching
        // that value and SelectedPartChanged fires if the type actually changes.
        CurrentSelectedPartType = default;
    }

    protected override void OnPreviewKeyDown(System.Windows.Input.KeyEventArgs e)
    {
        base.OnPreviewKeyDown(e);
        // e.Handled is never set, so the key continues its normal routing after any focus move.
        if (CurrentSelectedPart != null && FocusMovable)
        {
            switch (e.Key)
            {
                case System.Windows.Input.Key.Left:
                    // Focus moves only when the element predicted in that direction is an
                    // IntegerBox, so arrows never move focus onto an element of another type.
                    if (CurrentSelectedPart.PredictFocus(System.Windows.Input.FocusNavigationDirection.Left) is IntegerBox left)
                    {
                        CurrentSelectedPart.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Left));
                    }
                    break;
                case System.Windows.Input.Key.Right:
                    if (CurrentSelectedPart.PredictFocus(System.Windows.Input.FocusNavigationDirection.Right) is IntegerBox right)
                    {
                        CurrentSelectedPart.MoveFocus(new System.Windows.Input.TraversalRequest(System.Windows.Input.FocusNavigationDirection.Right));
                    }
                    break;
            }
        }
    }

    private static void CurrentPartTypePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is BaseCompositeIntegerBox<V, T> @this && @this != null)
        {
            @this.UpdateText();
            @this.SelectedPartChanged?.Invoke(@this, new EventArgs());
        }
    }

    private static void MaximumPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is BaseCompositeIntegerBox<V, T> @this && @this != null)
        {
            // Re-assigning through the Value setter stores the new bound, which also raises
            // ValuePropertyChangedCallback and so UpdateText.
            if (@this.Value.CompareTo(@this.Maximum) > 0)
            {
                @this.Value = @this.Maximum;
            }
        }
    }

    private static void MinimumPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is BaseCompositeIntegerBox<V, T> @this && @this != null)
        {
            if (@this.Value.CompareTo(@this.Minimum) < 0)
            {
                @this.Value = @this.Minimum;
            }
        }
    }

    private static object CoerceValueToRange(DependencyObject d, object baseValue)
    {
        // A baseValue that is not a V passes through unchanged; coercion only runs on a Value
        // write, which is why the bound callbacks re-clamp on their own.
        if (d is BaseCompositeIntegerBox<V, T> @this && baseValue is V value)
        {
            if (value.CompareTo(@this.Maximum) > 0)
                return @this.Maximum;
            if (value.CompareTo(@this.Minimum) < 0)
                return @this.Minimum;
        }
        return baseValue;
    }

    private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is BaseCompositeIntegerBox<V, T> @this && @this != null)
        {
            @this.UpdateText();
        }
    }

    /// <summary>
    /// Runs after any Value or part-type change, with currentSelectedBox already holding the new
    /// part.
    /// </summary>
    public abstract void UpdateText();
}
