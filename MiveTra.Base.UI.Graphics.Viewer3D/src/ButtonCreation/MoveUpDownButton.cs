/*
 * Button holding a number that steps between a minimum and a maximum. Each constructor sets
 * ButtonType to MoveUpDown after the base constructor runs, picks its own default range and step,
 * and starts the value at 0.
 */
using MiveTra.Base.UI.Graphics.Viewer3D.Enums;
using System.Windows;

namespace MiveTra.Base.UI.Graphics.Viewer3D.ButtonCreation
{
    public class MoveUpDownButton : DefaultButton
    {
        public MoveUpDownButton(string name, string toolTip) :
            base(name, toolTip)
        {
            ButtonType = ButtonType.MoveUpDown;
            Visibility = Visibility.Visible;
            MinValue = 0;
            MaxValue = 100;
            Increment = 10;
            NumericalValue = 0;
        }

        /// <summary>
        /// Unlike the two-argument form, this one defaults to a range of 0 to 10 with step 1, and
        /// takes visibility from the caller.
        /// </summary>
        public MoveUpDownButton(string name, string toolTip, Visibility visibility) :
            base(name, toolTip, visibility)
        {
            ButtonType = ButtonType.MoveUpDown;
            MinValue = 0;
            MaxValue = 10;
            Increment = 1;
            NumericalValue = 0;
        }

        public MoveUpDownButton(string name, string toolTip, double minValue, double maxValue, double increment) :
            base(name, toolTip)
        {
            ButtonType = ButtonType.MoveUpDown;
            Visibility = Visibility.Visible;
            MinValue = minValue;
            MaxValue = maxValue;
            Increment = increment;
            NumericalValue = 0;
        }

        /// <summary>
        /// Plain values with no notification. NumericalValue is not held within MinValue..MaxValue
        /// by this class.
        /// </summary>
        public double MinValue { get; set; }

        public double MaxValue { get; set; }

        public double Increment { get; set; }

        public double NumericalValue { get; set; }
    }
}
