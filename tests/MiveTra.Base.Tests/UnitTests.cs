/*
 * Tests unit conversion and formatting. UnitConverter converts between Unit enum values or IUnit
 * objects of the same group, and display conversion asks an IUnitManager for the display unit of
 * its current system. InchSystem is a minimal manager whose single system shows every length in
 * inches and leaves other units as they are. UnitFormatter reads format strings of the form
 * unit!decimals:format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using MiveTra.Base.Units;
using Xunit;

namespace MiveTra.Base.Tests
{
    public class UnitTests
    {
        private sealed class InchSystem : IUnitSystem, IUnitManager
        {
            public string Name { get { return "Inch"; } }
            public string DisplayName(CultureInfo culture) { return Name; }
            public IUnit GetDisplayUnit(IUnit unit, string mappingName = null)
            {
                // The caller's decimal places are kept, so formatting in inches still uses them.
                return unit.Group == UnitGroup.Length ? UnitEnumHelper.ToIUnit(Unit.LengthInch, unit.DecimalPlaces) : unit;
            }
            public IUnitSystem CurrentSystem { get { return this; } }
            public IEnumerable<IUnitSystem> AvailableSystems { get { return new IUnitSystem[] { this }; } }
            public void SwitchUnitSystem(IUnitSystem unitSystem) { }
            public event EventHandler<UnitSystemChangedEventArgs> SystemChanged { add { } remove { } }
        }

        // conversion by enum and by IUnit, display values through a unit manager, format strings
        [Fact]
        public void ConvertAndFormat()
        {
            // 25.4 mm is one inch; the last argument is the number of decimal digits compared.
            Assert.Equal(1.0, UnitConverter.ConvertTo(25.4, Unit.LengthMillimeter, Unit.LengthInch), 9);
            Assert.Equal(1000.0, UnitConverter.ConvertTo(1, Unit.DensityGramPerCubicCentimeter, Unit.DensityKilogramPerCubicmeter), 9);
            // 1 kg/m³ is 1000 g per 1,000,000 cm³, i.e. 1 mg/cm³, so 5 stays 5.
            Assert.Equal(5.0, UnitConverter.ConvertTo(5, Unit.DensityKilogramPerCubicmeter, Unit.DensityMilligramPerCubicCentimeter), 9);
            IUnit mm = UnitEnumHelper.ToIUnit(Unit.LengthMillimeter);
            IUnit inch = UnitEnumHelper.ToIUnit(Unit.LengthInch);
            Assert.Equal(2.0, UnitConverter.ConvertTo(50.8, mm, inch), 9);
            Assert.True(UnitConverter.IsConvertible(mm, inch));
            Assert.False(UnitConverter.IsConvertible(mm, UnitEnumHelper.ToIUnit(Unit.MassGram)));
            Assert.Equal(Unit.LengthMillimeter, UnitEnumHelper.ShortUnitToUnitType("MM"));
            Assert.Equal("mm", UnitEnumHelper.UnitTypeToShortUnit(Unit.LengthMillimeter));
            Assert.Equal("mm", mm.ToShortName(CultureInfo.InvariantCulture));
            // ToIUnit gives equal objects with equal hash codes for the same unit, while a
            // different number of decimal places makes them unequal.
            Assert.Equal(mm, UnitEnumHelper.ToIUnit(Unit.LengthMillimeter));
            Assert.Equal(mm.GetHashCode(), UnitEnumHelper.ToIUnit(Unit.LengthMillimeter).GetHashCode());
            Assert.NotEqual(mm, mm.CloneWithDifferentDecimalPlaces(2));

            var manager = new InchSystem();
            // Shown in InchSystem, 25.4 mm is 1.0 inch; the reverse turns 1 inch back into 25.4
            // mm.
            Assert.Equal(1.0, UnitConverter.ConvertToDisplayValue(25.4, Unit.LengthMillimeter, manager), 9);
            Assert.Equal(25.4, UnitConverter.ConvertFromDisplayValue(1.0, mm, manager), 9);
            Assert.Throws<ArgumentNullException>(() => UnitConverter.ConvertToDisplayValue(1, mm, null));

            var german = new CultureInfo("de-DE");
            // With 'LengthMillimeter!2:F', 12.345 at two decimals in German format gives 12,35;
            // with the inch manager, 25.4 mm is shown as 1,00.
            Assert.Equal("12,35", new UnitFormatter(12.345).ToString("LengthMillimeter!2:F", german));
            Assert.Equal("1,00", new UnitFormatter(25.4, manager).ToString("LengthMillimeter!2:F", german));
            Assert.Equal(1.5, mm.ToDouble("1,5", german));
            Assert.False(mm.ValidateString("x", german));

            // CustomUnit converts with its own function, here v * 10, so 3 becomes 30 whatever the
            // target unit.
            var custom = new CustomUnit((v, from, to) => v * 10) { Name = "Custom", Group = UnitGroup.Length };
            Assert.Equal(30.0, UnitConverter.ConvertTo(3, custom, mm));
        }

        // inch fractions are shown in 1/64 and parsed back
        [Fact]
        public void FractionInch()
        {
            // Fraction inches are shown as whole inches plus a fraction in 1/64 steps: 1.75 is 1
            // 3/4, -0.375 is -3/8, and 2.001 becomes 2 because 0.001 is less than half of 1/64
            // (0.0078).
            IUnit fraction = UnitEnumHelper.ToIUnit(Unit.LengthFractionInch);
            Assert.True(fraction.FractionButtonVisible);
            Assert.Equal("1 3/4", fraction.ToValueString(1.75, CultureInfo.InvariantCulture));
            Assert.Equal("-3/8", fraction.ToValueString(-0.375, CultureInfo.InvariantCulture));
            Assert.Equal("2", fraction.ToValueString(2.001, CultureInfo.InvariantCulture));
            // Parsing accepts mixed fractions, signed fractions and plain decimals, while a zero
            // denominator fails validation.
            Assert.Equal(1.75, fraction.ToDouble("1 3/4", CultureInfo.InvariantCulture));
            Assert.Equal(-0.5, fraction.ToDouble("-1/2", CultureInfo.InvariantCulture));
            Assert.Equal(0.25, fraction.ToDouble("0.25", CultureInfo.InvariantCulture));
            Assert.False(fraction.ValidateString("1/0", CultureInfo.InvariantCulture));
            // One fraction inch converts to 25.4 mm like an ordinary inch.
            Assert.Equal(25.4, UnitConverter.ConvertTo(1, fraction, UnitEnumHelper.ToIUnit(Unit.LengthMillimeter)), 9);
        }
    }
}
