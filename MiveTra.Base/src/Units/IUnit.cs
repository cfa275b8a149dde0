using System;

namespace MiveTra.Base.Units
{
    /// <summary>
    /// IUnit is needed for the definition of physical units.
    /// </summary>
    public interface IUnit : ICloneable, IEquatable<IUnit>
    {
		#region Properties

        /// <summary>
        /// Gets the group of the unit.
        /// </summary>
        UnitGroup Group { get; }

        /// <summary>
        /// Gets the base of the unit.
        /// </summary>
        string Base { get; }

        /// <summary>
        /// Gets the prefix of the unit.
        /// </summary>
        UnitPrefix Prefix { get; }

        /// <summary>
        /// Gets the decimal places.
        /// </summary>
        int? DecimalPlaces { get; }

		/// <summary>
		/// Gets the name of the unit inside the resources.
		/// </summary>
		string Name { get; }

        /// <summary>
        /// Gets or sets the name of the display mapping.
        /// </summary>
        /// <remarks>
        /// Display mappings are configured in Configuration\\Framework\\Units.config.xml.<br/>
        /// Setting this attribute enables you to overwrite the default display mapping.
        /// </remarks>
        /// <value>The name of the display mapping.</value>
        string DisplayMappingName { get; }

        /// <summary>
        /// Gets a value indicating whether [fraction button visible].
        /// </summary>
        /// <value>
        /// 	<c>true</c> if [fraction button visible]; otherwise, <c>false</c>.
        /// </value>
        bool FractionButtonVisible { get; }

		#endregion
        #region Methods

        /// <summary>
        /// Get string for short name of the unit.
        /// </summary>
        /// <param name="provider">Provider for localization.</param>
        /// <returns>Composed string representing the unit.</returns>
        string ToShortName(IFormatProvider provider);

        /// <summary>
        /// Get string for long name of the unit.
        /// </summary>
        /// <param name="provider">Provider for localization.</param>
        /// <returns>Composed string representing the unit.</returns>
        string ToLongName(IFormatProvider provider);

        /// <summary>
        /// Converts the value to string.
        /// </summary>
        /// <param name="value">The value for example a double value.</param>
        /// <param name="provider">Format provider.</param>
        /// <param name="fixedPointPrecision">if set to <c>true</c> the fixedPointPrecision is set.</param>
        /// <returns>The stringified value.</returns>
        string ToValueString(double value, IFormatProvider provider, bool fixedPointPrecision = false);

        /// <summary>
        /// Converts the value to string.
        /// </summary>
        /// <param name="value">The value for example a decimal value.</param>
        /// <param name="provider">Format provider.</param>
        /// <param name="fixedPointPrecision">if set to <c>true</c> the fixedPointPrecision is set.</param>
        /// <returns>The stringified value.</returns>
        string ToValueString(decimal value, IFormatProvider provider, bool fixedPointPrecision = false);

        /// <summary>
        /// Converts the value to string using the IFormattable interface.
        /// </summary>
        /// <param name="value">The value for example a decimal value.</param>
        /// <param name="format">The format.</param>
        /// <param name="provider">Format provider.</param>
        /// <returns>
        /// The stringified value.
        /// </returns>
        string ToValueString(IConvertible value, string format, IFormatProvider provider);

        /// <summary>
        /// Converts a stringified value with unit('10.0 mm' or '10,0 mm') to a double value.<br/>
        /// If locale decimal symbol is '.' then value '10.5 mm' with unit 'mm' will be converted to double '10.5'.<br/>
        /// If locale decimal symbol is ',' then value '10,5 mm' with unit 'mm' will be converted to double '10.5'.
        /// '10.5 mm' will be converted to 'double value of 10'.
        /// </summary>
        /// <param name="text">Stringified value and unit.</param>
        /// <param name="provider">Provider for localization.</param>
        /// <returns>Double value.</returns>
        double ToDouble(string text, IFormatProvider provider);

        /// <summary>
        /// Converts a stringified value with unit('10.0 mm' or '10,0 mm') to a decimal value.<br/>
        /// If locale decimal symbol is '.' then value '10.5 mm' with unit 'mm' will be converted to double '10.5'.<br/>
        /// If locale decimal symbol is ',' then value '10,5 mm' with unit 'mm' will be converted to double '10.5'.
        /// '10.5 mm' will be converted to 'double value of 10'.
        /// </summary>
        /// <param name="text">Stringified value and unit.</param>
        /// <param name="provider">Provider for localization.</param>
        /// <returns>Decimal value.</returns>
        decimal ToDecimal(string text, IFormatProvider provider);

        /// <summary>
        /// Returns if a string is a valid entry.
        /// </summary>
        /// <param name="text">The text to be validated</param>
        /// <param name="provider">Provider for localization.</param>
        /// <returns>True if the string is a valid entry.</returns>
        bool ValidateString(string text, IFormatProvider provider);

        /// <summary>
        /// Creates a new Unit with different decimal places.
        /// </summary>
        /// <param name="decimalPlaces">The new decimal places.</param>
        /// <returns>The new Unit object with new decimal places.</returns>
        IUnit CloneWithDifferentDecimalPlaces(int? decimalPlaces);

        /// <summary>
        /// Converts the given custom value to the specified custom unit
        /// </summary>
        double CustomConvertTo(double fromValue, IUnit toUnit);

        /// <summary>
        /// Converts the given custom value to this custom unit
        /// </summary>
        double CustomConvertFrom(double fromValue, IUnit fromUnit);

        #endregion
    }
}
