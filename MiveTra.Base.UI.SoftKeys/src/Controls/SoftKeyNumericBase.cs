/*
 * Abstract base for numeric soft keys that only declares range, precision, display and value
 * dependency properties on top of SoftKeyButtonBase. None of these properties has a change
 * callback or coercion, so each stores exactly what is set. Nothing in this class checks
 * NumericValue against MinValue and MaxValue or rebuilds NumericValueString from DecimalPlaces.
 */
using System.ComponentModel;
using System.Windows;

namespace MiveTra.Base.UI.SoftKeys.Controls
{
    ///<summary>
    /// Base SoftKeyButton
    ///</summary>
    public abstract class SoftKeyNumericBase : SoftKeyButtonBase
    {
        #region Public members

        #region Public fields

        /// <summary>
        /// Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsNumberDisplayedProperty =
            DependencyProperty.Register("IsNumberDisplayed",
                                        typeof(bool),
                                        typeof(SoftKeyNumericBase),
                                        new UIPropertyMetadata(false));

        /// <summary>
        /// Integer count that defaults to 0. No validation is attached, so any int, including a
        /// negative one, is accepted.
        /// </summary>
        public static readonly DependencyProperty DecimalPlacesProperty =
            DependencyProperty.Register("DecimalPlaces",
                                        typeof(int),
                                        typeof(SoftKeyNumericBase),
                                        new UIPropertyMetadata(0));

        /// <summary>
        /// Defaults to 0.0 and uses plain PropertyMetadata. Nothing here enforces MinValue not
        /// exceeding MaxValue.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue",
                                        typeof(double),
                                        typeof(SoftKeyNumericBase),
                                        new PropertyMetadata(0.0));

        /// <summary>
        /// Defaults to 100.0, giving the range 0 to 100 when neither bound is set.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue",
                                        typeof(double),
                                        typeof(SoftKeyNumericBase),
                                        new PropertyMetadata(100.0));

        /// <summary>
        /// Registered without metadata, so it defaults to 0.0. It is a double property owned by
        /// this type, separate from the int NumericValue that N-fold switches share.
        /// </summary>
        public static readonly DependencyProperty NumericValueProperty =
            DependencyProperty.Register("NumericValue",
                                        typeof(double),
                                        typeof(SoftKeyNumericBase));

        /// <summary>
        /// Internal and defaulting to the text "0". No callback links it to NumericValue here, so
        /// after setting NumericValue to 5 it still reads "0" until it is set itself.
        /// </summary>
        internal static readonly DependencyProperty NumericValueStringProperty =
            DependencyProperty.Register("NumericValueString",
                                        typeof(string),
                                        typeof(SoftKeyNumericBase),
                                        new UIPropertyMetadata(("0")));

        #endregion Public fields

        #region Public propertys

        #region IsNumberDisplayed

        [Category("MiveTra")]
        [Description("defines display number.")]
        public bool IsNumberDisplayed
        {
            get
            {
                return (bool)GetValue(IsNumberDisplayedProperty);
            }
            set
            {
                SetValue(IsNumberDisplayedProperty, value);
            }
        }

        #endregion IsNumberDisplayed

        #region DecimalPlaces

        [Category("MiveTra")]
        [Description("ToolTip for property editor")]
        public int DecimalPlaces
        {
            get
            {
                return (int)GetValue(DecimalPlacesProperty);
            }
            set
            {
                SetValue(DecimalPlacesProperty, value);
            }
        }

        #endregion DecimalPlaces

        #region MinValue

        [Category("MiveTra")]
        [Description("defines the minimum value.")]
        public double MinValue
        {
            get
            {
                return (double)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        #endregion MinValue

        #region MaxValue

        [Category("MiveTra")]
        [Description("defines the maximum value.")]
        public double MaxValue
        {
            get
            {
                return (double)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        #endregion MaxValue

        #region NumericValue

        [Category("MiveTra")]
        [Description("contains the numeric value.")]
        public double NumericValue
        {
            get
            {
                return (double)GetValue(NumericValueProperty);
            }
            set
            {
                SetValue(NumericValueProperty, value);
            }
        }

        #endregion NumericValue

        #region NumericValueText

        [Category("MiveTra")]
        [Description("contains the value as a formatted string, depending on decimal places")]
        internal string NumericValueString
        {
            get
            {
                return (string)GetValue(NumericValueStringProperty);
            }
            set
            {
                SetValue(NumericValueStringProperty, value);
            }
        }

        #endregion NumericValueText

        #endregion Public propertys

        #endregion Public members
    }
}
