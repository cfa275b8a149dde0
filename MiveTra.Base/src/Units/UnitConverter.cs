/*
 * Converts numeric values between units of the same physical quantity, and between a stored
 * reference unit and the unit that a unit system picks for display. Enum-based conversion works in
 * two stages. The large switch in ConvertTo first scales the input into one base unit per
 * quantity, such as meter, square meter, cubic meter, kilogram, kelvin, meter per second, bar or
 * second. A per-quantity helper then scales from that base into the target unit. IUnit-based
 * conversion takes that enum path when both sides carry an enum value, and otherwise hands off to
 * the units' own custom conversion methods. The display helpers ask the unit manager's current
 * system for the display unit, then call ConvertTo in one direction or the other, and no member
 * keeps any state between calls.
 */
#define CODE_ANALYSIS

using System;
using System.Globalization;
using System.Linq;
using System.Diagnostics.CodeAnalysis;

namespace MiveTra.Base.Units
{
    public static class UnitConverter
    {
        /// <summary>
        /// Returns true only when both units are non-null and their Group values are equal; a null
        /// on either side gives false instead of an exception. ConvertTo does not call this method,
        /// so a mismatched enum pair passed straight to ConvertTo ends in a per-quantity helper's
        /// NotImplementedException rather than a false result.
        /// </summary>
        public static bool IsConvertible(IUnit from, IUnit to)
        {
            if (from == null)
                return false;

            if (to == null)
                return false;

            // Only the Group values are compared, not the units themselves, so any two distinct
            // units with equal Group count as convertible.
            if (from.Group == to.Group)
                return true;

            return false;
        }

        /// <summary>
        /// Picks one of three routes after rejecting null units with ArgumentNullException. If both
        /// units are UnitInstance objects that carry an enum value, the enum overload does the
        /// arithmetic. Otherwise the conversion is left to the units: fromUnit's CustomConvertTo
        /// when fromUnit is not a UnitInstance, or else toUnit's CustomConvertFrom.
        /// </summary>
        public static double ConvertTo(double fromValue, IUnit fromUnit, IUnit toUnit)
        {
            if (fromUnit == null)
                throw new ArgumentNullException("fromUnit");

            if (toUnit == null)
                throw new ArgumentNullException("toUnit");

            var ui = fromUnit as UnitInstance;
            var tui = toUnit as UnitInstance;
            // Both casts and both HasValue checks must hold; a UnitInstance without an enum value
            // falls through to the custom routes below.
            if ((ui != null) && (tui != null) && ui.UnitEnum.HasValue && tui.UnitEnum.HasValue)
            {
                return ConvertTo(fromValue, ui.UnitEnum.Value, tui.UnitEnum.Value);
            }

            // Checked before toUnit, so when neither side is a UnitInstance the source unit
            // decides the conversion.
            if (ui == null)
                return fromUnit.CustomConvertTo(fromValue, toUnit);

            // At this point fromUnit is a UnitInstance, so the target unit is asked to convert
            // from it.
            if (tui == null)
                return toUnit.CustomConvertFrom(fromValue, fromUnit);

            // Reached only when both units are UnitInstance objects and at least one has no enum
            // value, because neither custom route applies then.
            throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from {0} to {1} is not implemented!", fromUnit.Name, toUnit.Name));
        }


        /// <summary>
        /// The CODE_ANALYSIS symbol defined at the top of the file keeps these SuppressMessage
        /// attributes in the build, since that attribute is conditional on the symbol; they silence
        /// the maintainability and complexity warnings that a switch this large raises. Example of
        /// the two stages: 5 feet is divided by 3.2808399 to give 1.524 meters, and ConvertLength
        /// for LengthInch divides that by 0.0254 to give 60.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode", Justification = "Kann nichts dafür das es ein Enum mit so vielen Werten ist :)")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Kann nichts dafür das es ein Enum mit so vielen Werten ist :)")]
        public static double ConvertTo(double fromValue, Unit fromUnit, Unit toUnit)
        {
            // Equal units return the input untouched, with no rounding from a there-and-back
            // scaling, and this holds even for a unit the switch does not list.
            if (fromUnit == toUnit)
                return fromValue;

            // Each case scales into the base unit of its quantity, then hands off to that
            // quantity's helper. When toUnit belongs to a different quantity, the helper's default
            // branch throws, so mixing quantities ends in NotImplementedException rather than a
            // number.
            switch (fromUnit)
            {
                case Unit.LengthMicrometer: fromValue /= 1E+06; return ConvertLength(fromValue, toUnit);
                case Unit.LengthCentimeter: fromValue /= 100; return ConvertLength(fromValue, toUnit);
                case Unit.LengthDecimeter: fromValue /= 10; return ConvertLength(fromValue, toUnit);
                case Unit.LengthMeter: return ConvertLength(fromValue, toUnit);
                // The yard and feet factors are units per meter, hence division here and
                // multiplication in ConvertLength. The inch, mile and milliinch factors are meters
                // per unit, hence multiplication here.
                case Unit.LengthYard: fromValue /= 1.0936133; return ConvertLength(fromValue, toUnit);
                case Unit.LengthFeet: fromValue /= 3.2808399; return ConvertLength(fromValue, toUnit);
                // LengthInch and LengthFractionInch share one factor, so converting between the
                // two leaves the number unchanged: 2 inches becomes 0.0508 m and then 2 again.
                case Unit.LengthInch:
                case Unit.LengthFractionInch: fromValue *= 0.0254; return ConvertLength(fromValue, toUnit);
                case Unit.LengthKilometer: fromValue *= 1000; return ConvertLength(fromValue, toUnit);
                case Unit.LengthMile: fromValue *= 1609.344; return ConvertLength(fromValue, toUnit);
                case Unit.LengthMilliinch: fromValue *= 2.54E-05; return ConvertLength(fromValue, toUnit);
                case Unit.LengthMillimeter: fromValue /= 1000; return ConvertLength(fromValue, toUnit);

                // Square yards use a square-meters-per-unit factor and are multiplied, while
                // square feet and square inches use units-per-square-meter factors and are
                // divided. ConvertArea applies the inverse operation in each case.
                case Unit.AreaSquareMillimeter: fromValue /= 1E+06; return ConvertArea(fromValue, toUnit);
                case Unit.AreaSquareMeter: return ConvertArea(fromValue, toUnit);
                case Unit.AreaSquareYards: fromValue *= 0.83612736; return ConvertArea(fromValue, toUnit);
                case Unit.AreaSquareFeet: fromValue /= 10.7639; return ConvertArea(fromValue, toUnit);
                case Unit.AreaSquareInch: fromValue /= 1550.0031; return ConvertArea(fromValue, toUnit);

                // The cubic meter is the base: one milliliter is 1E-06 m³ and one liter is 1E-03
                // m³. The gallon, quart and pint factors are units per cubic meter, so
                // 264.17205235815 gallons divide down to 1 m³.
                case Unit.VolumeMilliliter: fromValue /= 1E+06; return ConvertVolume(fromValue, toUnit);
                case Unit.VolumeCubicmillimeter: fromValue /= 1E+09; return ConvertVolume(fromValue, toUnit);
                case Unit.VolumeCubicmeter: return ConvertVolume(fromValue, toUnit);
                case Unit.VolumeGallon: fromValue /= 264.17205235815; return ConvertVolume(fromValue, toUnit);
                case Unit.VolumeQuart: fromValue /= 1056.6882094326; return ConvertVolume(fromValue, toUnit);
                case Unit.VolumePint: fromValue /= 2113.3764188652; return ConvertVolume(fromValue, toUnit);
                case Unit.VolumeLiter: fromValue /= 1000; return ConvertVolume(fromValue, toUnit);
                case Unit.VolumePicoliter: fromValue /= 1E+15; return ConvertVolume(fromValue, toUnit);
                case Unit.VolumeCubicfeet: fromValue /= 35.314666721489; return ConvertVolume(fromValue, toUnit);

                // Kilogram is the base. Pounds divide by pounds per kilogram, while short tons and
                // tons multiply by kilograms per unit.
                case Unit.MassMilligram: fromValue /= 1E+06; return CalculateMass(fromValue, toUnit);
                case Unit.MassKilogram: return CalculateMass(fromValue, toUnit);
                case Unit.MassPound: fromValue /= 2.20459; return CalculateMass(fromValue, toUnit);
                case Unit.MassShortTon: fromValue *= 907.18474; return CalculateMass(fromValue, toUnit);
                case Unit.MassGram: fromValue /= 1000; return CalculateMass(fromValue, toUnit);
                case Unit.MassTon: fromValue *= 1000; return CalculateMass(fromValue, toUnit);

                // Kelvin is the base, so Celsius and Fahrenheit need an offset as well as a scale.
                // For Fahrenheit the order matters: 459.67 is added before scaling by 5/9.
                // Example: 212 °F gives 671.67 × 5 / 9 = 373.15 K, and ConvertTemperature for
                // Celsius subtracts 273.15 to return 100.
                case Unit.TemperatureKelvin: return ConvertTemperature(fromValue, toUnit);
                case Unit.TemperatureCelcius: fromValue += 273.15; return ConvertTemperature(fromValue, toUnit);
                case Unit.TemperatureFahrenheit: fromValue = (fromValue + 459.67) * 5.0 / 9.0; return ConvertTemperature(fromValue, toUnit);

                // Meter per second is the base. Millimeter per minute divides by 60000, which is
                // 1000 mm times 60 s. The inch-per-second, feet-per-minute and mile-per-hour
                // factors are meters per second per unit, so they multiply.
                case Unit.SpeedMeterPerSecond: return ConvertSpeed(fromValue, toUnit);
                case Unit.SpeedMillimeterPerMinute: fromValue /= 60000; return ConvertSpeed(fromValue, toUnit);
                case Unit.SpeedMillimeterPerSecond: fromValue /= 1000; return ConvertSpeed(fromValue, toUnit);
                case Unit.SpeedMeterPerMinute: fromValue /= 60; return ConvertSpeed(fromValue, toUnit);
                case Unit.SpeedKilometerPerHour: fromValue /= 3.6; return ConvertSpeed(fromValue, toUnit);
                case Unit.SpeedInchPerSecond: fromValue *= 0.0254; return ConvertSpeed(fromValue, toUnit);
                case Unit.SpeedFeetPerMinute: fromValue *= 0.00508; return ConvertSpeed(fromValue, toUnit);
                case Unit.SpeedMilePerHour: fromValue *= 0.44704; return ConvertSpeed(fromValue, toUnit);

                // This quantity uses millimeter per rotation as its base, not a meter-based unit.
                // Dividing by 0.0393700787 inches per millimeter turns 1 inch per rotation into
                // about 25.4 mm per rotation.
                case Unit.SpeedsAndFeedsMillimeterPerRotation: return ConvertSpeedsAndFeeds(fromValue, toUnit);
                case Unit.SpeedsAndFeedsInchPerRotation: fromValue /= 0.0393700787; return ConvertSpeedsAndFeeds(fromValue, toUnit);

                // Bar is the base: 100000 pascal or 1000 millibar make one bar, and psi divides by
                // psi per bar.
                case Unit.PressureBar: return ConvertPressure(fromValue, toUnit);
                case Unit.PressurePascal: fromValue /= 100000; return ConvertPressure(fromValue, toUnit);
                case Unit.PressureMillibar: fromValue /= 1000; return ConvertPressure(fromValue, toUnit);
                case Unit.PressurePsi: fromValue /= 14.5037738; return ConvertPressure(fromValue, toUnit);

                // Second is the base. Example: 90 minutes become 5400 s, and ConvertTime for
                // TimeHour divides by 3600 to give 1.5.
                case Unit.TimeSecond: return ConvertTime(fromValue, toUnit);
                case Unit.TimeMillisecond: fromValue /= 1000.0; return ConvertTime(fromValue, toUnit);
                case Unit.TimeMinute: fromValue *= 60; return ConvertTime(fromValue, toUnit);
                case Unit.TimeHour: fromValue *= 3600; return ConvertTime(fromValue, toUnit);
                case Unit.TimeDay: fromValue *= 86400; return ConvertTime(fromValue, toUnit);

                // Frequency, voltage, current and power below each use the plain unit as the base
                // and scale the milli, micro and kilo units by powers of ten.
                case Unit.FrequencyHertz: return ConvertFrequency(fromValue, toUnit);
                case Unit.FrequencyMillihertz: fromValue /= 1000; return ConvertFrequency(fromValue, toUnit);

                case Unit.VoltageVolt: return ConvertVoltage(fromValue, toUnit);
                case Unit.VoltageMillivolt: fromValue /= 1000; return ConvertVoltage(fromValue, toUnit);

                case Unit.CurrentAmpere: return ConvertCurrent(fromValue, toUnit);
                case Unit.CurrentMicroampere: fromValue /= 1E+06; return ConvertCurrent(fromValue, toUnit);
                case Unit.CurrentMilliampere: fromValue /= 1000; return ConvertCurrent(fromValue, toUnit);

                // Percent is the base for relations, so per mille divides by 10: 25 per mille is
                // 2.5 percent, and converting back multiplies by 10.
                case Unit.RelationPercent: return ConvertRelation(fromValue, toUnit);
                case Unit.RelationPerMille: fromValue /= 10; return ConvertRelation(fromValue, toUnit);

                case Unit.PowerWatt: return ConvertPower(fromValue, toUnit);
                case Unit.PowerMilliwatt: fromValue /= 1000; return ConvertPower(fromValue, toUnit);
                case Unit.PowerKilowatt: fromValue *= 1000; return ConvertPower(fromValue, toUnit);

                case Unit.EnergyJoule: return ConvertEnergy(fromValue, toUnit);
                // Newton meter is handled as identical to joule, with a factor of 1 in both
                // directions.
                case Unit.EnergyNewtonmeter: return ConvertEnergy(fromValue, toUnit);
                case Unit.EnergyMillinewtonmeter: fromValue /= 1000; return ConvertEnergy(fromValue, toUnit);

                case Unit.ForceNewton: return ConvertForce(fromValue, toUnit);
                case Unit.ForceMillinewton: fromValue /= 1000; return ConvertForce(fromValue, toUnit);
                // Pound-force multiplies by newtons per pound-force. ConvertForce divides by the
                // same factor, so a round trip returns the input apart from floating-point
                // rounding.
                case Unit.ForcePoundForce: fromValue *= 4.4482216152605; return ConvertForce(fromValue, toUnit);
                case Unit.ForceKilonewton: fromValue *= 1000; return ConvertForce(fromValue, toUnit);

                case Unit.AccelerationMeterPerSquareSecond: return ConvertAcceleration(fromValue, toUnit);
                case Unit.AccelerationMillimeterPerSquareSecond: fromValue /= 1000; return ConvertAcceleration(fromValue, toUnit);
                // Uses the same feet-per-meter factor as length, so 3.2808399 ft/s² becomes 1
                // m/s².
                case Unit.AccelerationFeetPerSquareSecond: fromValue /= 3.2808399; return ConvertAcceleration(fromValue, toUnit);

                case Unit.AngularAcceleration1PerSquareSecond: return ConvertAngularAcceleration(fromValue, toUnit);

                // Kilogram per cubic meter is the base for density.
                case Unit.DensityKilogramPerCubicmeter: return ConvertDensity(fromValue, toUnit);
                // 1 g/cm³ is 1000 kg/m³, and 1 mg/cm³ equals 1 kg/m³. ConvertDensity applies the
                // inverse factors on the way out, so each round trip returns the input.
                case Unit.DensityGramPerCubicCentimeter: fromValue *= 1000; return ConvertDensity(fromValue, toUnit);
                case Unit.DensityMilligramPerCubicCentimeter: return ConvertDensity(fromValue, toUnit);

                // Kilogram per square meter is the base; grams per square meter divide by 1000.
                case Unit.AreaDensityKilogramPerSquareMeter: return ConvertAreaDensity(fromValue, toUnit);
                case Unit.AreaDensityGramPerSquareMeter: fromValue /= 1000; return ConvertAreaDensity(fromValue, toUnit);

                // Any enum value without a case here throws NotImplementedException naming both
                // units.
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from {0} to {1} is not implemented!", fromUnit, toUnit));
            }
        }

        /// <summary>
        /// Takes a value already in meters and applies the inverse of the factor ConvertTo used for
        /// each unit, so every listed length unit round-trips. A toUnit from another quantity lands
        /// in the default branch, and that is where cross-quantity requests fail.
        /// </summary>
        private static double ConvertLength(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.LengthMillimeter: return fromValue * 1E03;
                case Unit.LengthMeter: return fromValue;
                case Unit.LengthKilometer: return fromValue / 1E3;
                case Unit.LengthMicrometer: return fromValue * 1E06;
                case Unit.LengthCentimeter: return fromValue * 1E02;
                case Unit.LengthDecimeter: return fromValue * 1E01;
                case Unit.LengthYard: return fromValue * 1.0936133;
                case Unit.LengthFeet: return fromValue * 3.2808399;
                case Unit.LengthInch:
                // Example: 1.524 m divided by 0.0254 gives 60 inches, and the fractional inch
                // variant produces the same number.
                case Unit.LengthFractionInch: return fromValue / 0.0254;
                case Unit.LengthMile: return fromValue / 1609.344;
                case Unit.LengthMilliinch: return fromValue / 2.54E-05;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from length to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in square meters. Square feet and square inches multiply by units per square
        /// meter, and square yards divide by square meters per unit.
        /// </summary>
        private static double ConvertArea(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.AreaSquareMillimeter: return fromValue * 1E+06;
                case Unit.AreaSquareMeter: return fromValue;
                case Unit.AreaSquareYards: return fromValue / 0.83612736;
                case Unit.AreaSquareFeet: return fromValue * 10.7639;
                case Unit.AreaSquareInch: return fromValue * 1550.0031;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from area to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in cubic meters. Example: 0.0037854 m³ times 264.17205235815 is about 1 gallon.
        /// </summary>
        private static double ConvertVolume(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.VolumeMilliliter: return fromValue * 1E+06;
                case Unit.VolumeCubicmillimeter: return fromValue * 1E+09;
                case Unit.VolumeCubicmeter: return fromValue;
                case Unit.VolumeGallon: return fromValue * 264.17205235815;
                case Unit.VolumeQuart: return fromValue * 1056.6882094326;
                case Unit.VolumePint: return fromValue * 2113.3764188652;
                case Unit.VolumeLiter: return fromValue * 1E+03;
                case Unit.VolumePicoliter: return fromValue * 1E+15;
                case Unit.VolumeCubicfeet: return fromValue * 35.314666721489;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from volume to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in kilograms. Example: 907.18474 kg divided by 907.18474 is 1 short ton, and
        /// multiplied by 2.20459 it is about 2000 pounds.
        /// </summary>
        private static double CalculateMass(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.MassMilligram: return fromValue * 1E+06;
                case Unit.MassKilogram: return fromValue;
                case Unit.MassPound: return fromValue * 2.20459;
                case Unit.MassShortTon: return fromValue / 907.18474;
                case Unit.MassGram: return fromValue * 1E+03;
                case Unit.MassTon: return fromValue / 1E3;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from mass to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in kelvin, and each branch undoes the offset that ConvertTo applied.
        /// </summary>
        private static double ConvertTemperature(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.TemperatureKelvin: return fromValue;
                case Unit.TemperatureCelcius: return fromValue - 273.15;
                // Multiplying by 1.8 before subtracting 459.67 is the inverse of the Fahrenheit
                // case in ConvertTo: 373.15 K gives 671.67 − 459.67 = 212.
                case Unit.TemperatureFahrenheit: return fromValue * 1.8 - 459.67;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from temperature to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in meters per second. Example: 10 m/s times 3.6 is 36 km/h, and 10 divided by
        /// 0.44704 is about 22.37 mph.
        /// </summary>
        private static double ConvertSpeed(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.SpeedMeterPerSecond: return fromValue;
                case Unit.SpeedMillimeterPerMinute: return fromValue * 60000;
                case Unit.SpeedMillimeterPerSecond: return fromValue * 1000;
                case Unit.SpeedMeterPerMinute: return fromValue * 60;
                case Unit.SpeedKilometerPerHour: return fromValue * 3.6;
                case Unit.SpeedInchPerSecond: return fromValue / 0.0254;
                case Unit.SpeedFeetPerMinute: return fromValue / 0.00508;
                case Unit.SpeedMilePerHour: return fromValue / 0.44704;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from speed to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in millimeters per rotation; the default message reuses the speed wording.
        /// </summary>
        private static double ConvertSpeedsAndFeeds(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.SpeedsAndFeedsMillimeterPerRotation: return fromValue;
                case Unit.SpeedsAndFeedsInchPerRotation: return fromValue * 0.0393700787;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from speed to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in bar. Example: 2 bar times 14.5037738 is about 29.01 psi.
        /// </summary>
        private static double ConvertPressure(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.PressureBar: return fromValue;
                case Unit.PressurePascal: return fromValue * 100000;
                case Unit.PressureMillibar: return fromValue * 1000;
                case Unit.PressurePsi: return fromValue * 14.5037738;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from pressure to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in seconds. The larger units divide and the millisecond multiplies.
        /// </summary>
        private static double ConvertTime(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.TimeSecond: return fromValue;
                case Unit.TimeMillisecond: return fromValue * 1000;
                case Unit.TimeMinute: return fromValue / 60;
                case Unit.TimeHour: return fromValue / 3600;
                case Unit.TimeDay: return fromValue / 86400;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from time to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertFrequency(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.FrequencyHertz: return fromValue;
                case Unit.FrequencyMillihertz: return fromValue * 1000;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from frequency to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertVoltage(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.VoltageVolt: return fromValue;
                case Unit.VoltageMillivolt: return fromValue * 1000;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from voltage to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in amperes. Example: 0.002 A gives 2000 microamperes or 2 milliamperes.
        /// </summary>
        private static double ConvertCurrent(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.CurrentAmpere: return fromValue;
                case Unit.CurrentMicroampere: return fromValue * 1E+06;
                case Unit.CurrentMilliampere: return fromValue * 1000;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from current to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertRelation(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.RelationPercent: return fromValue;
                case Unit.RelationPerMille: return fromValue * 10;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from relation to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in watts. Kilowatts divide by 1000, so 2500 W gives 2.5 kW.
        /// </summary>
        private static double ConvertPower(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.PowerWatt: return fromValue;
                case Unit.PowerMilliwatt: return fromValue * 1000;
                case Unit.PowerKilowatt: return fromValue / 1000;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from power to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertEnergy(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.EnergyJoule: return fromValue;
                case Unit.EnergyNewtonmeter: return fromValue;
                case Unit.EnergyMillinewtonmeter: return fromValue * 1000;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from energy to {0} is not implemented!", toUnit));
            }
        }

        /// <summary>
        /// Input is in newtons. Example: 1000 N divided by 4.4482216152605 is about 224.8
        /// pound-force.
        /// </summary>
        private static double ConvertForce(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.ForceNewton: return fromValue;
                case Unit.ForceMillinewton: return fromValue * 1000;
                case Unit.ForcePoundForce: return fromValue / 4.4482216152605;
                case Unit.ForceKilonewton: return fromValue / 1000;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from force to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertAcceleration(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.AccelerationMeterPerSquareSecond: return fromValue;
                case Unit.AccelerationMillimeterPerSquareSecond: return fromValue * 1000;
                case Unit.AccelerationFeetPerSquareSecond: return fromValue * 3.2808399;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from acceleration to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertAngularAcceleration(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.AngularAcceleration1PerSquareSecond: return fromValue;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from angular acceleration to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertDensity(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.DensityKilogramPerCubicmeter: return fromValue;
                case Unit.DensityGramPerCubicCentimeter: return fromValue / 1000;
                case Unit.DensityMilligramPerCubicCentimeter: return fromValue;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from density to {0} is not implemented!", toUnit));
            }
        }

        private static double ConvertAreaDensity(double fromValue, Unit toUnit)
        {
            switch (toUnit)
            {
                case Unit.AreaDensityKilogramPerSquareMeter: return fromValue;
                case Unit.AreaDensityGramPerSquareMeter: return fromValue * 1000;
                default: throw new NotImplementedException(string.Format(CultureInfo.InvariantCulture, "Conversion from area density to {0} is not implemented!", toUnit));
            }
        }


        /// <summary>
        /// Gets a display value of the given reference unit and value.
        /// Unit type of reference unit value has to be a Unit enumeration value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="referenceUnit">The reference unit for the value.</param>
        /// <param name="unitManager">Unit manager object to estimate the display unit from the selected system.</param>
        public static double ConvertToDisplayValue(double value, Unit referenceUnit, IUnitManager unitManager)
        {
            // UnitEnumHelper turns the enum into an IUnit, so the shared IUnit path handles both
            // the display-unit lookup and the conversion.
            var refUnit = UnitEnumHelper.ToIUnit(referenceUnit);
            return ConvertValueInternal(value, unitManager, refUnit, false);
        }

        /// <summary>
        /// Gets a reference value for the given value in the current selected display unit.
        /// Unit type of reference unit value has to be a Unit enumeration value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="referenceUnit">The reference unit for the value.</param>
        /// <param name="unitManager">Unit manager object to estimate the display unit from the selected system.</param>
        public static double ConvertFromDisplayValue(double value, Unit referenceUnit, IUnitManager unitManager)
        {
            // Same as the enum overload above, but with back set: the value is read as being in
            // the display unit and converted into the reference unit.
            var refUnit = UnitEnumHelper.ToIUnit(referenceUnit);
            return ConvertValueInternal(value, unitManager, refUnit, true);
        }

        /// <summary>
        /// Gets a display value of the given reference unit and value.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="referenceUnit">The reference unit for the value.</param>
        /// <param name="unitManager">Unit manager object to estimate the display unit from the selected system.</param>
        public static double ConvertToDisplayValue(double value, IUnit referenceUnit, IUnitManager unitManager)
        {
            return ConvertValueInternal(value, unitManager, referenceUnit, false);
        }

        /// <summary>
        /// Gets a reference value for the given value in the current selected display unit.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <param name="referenceUnit">The reference unit for the value.</param>
        /// <param name="unitManager">Unit manager object to estimate the display unit from the selected system.</param>
        public static double ConvertFromDisplayValue(double value, IUnit referenceUnit, IUnitManager unitManager)
        {
            return ConvertValueInternal(value, unitManager, referenceUnit, true);
        }

        /// <summary>
        /// Shared body of the four display overloads. The back flag picks the direction: false
        /// converts from reference to display, and true converts from display to reference. A null
        /// unitManager throws ArgumentNullException, while the unit arguments are left to ConvertTo
        /// to check.
        /// </summary>
        private static double ConvertValueInternal(double value, IUnitManager unitManager, IUnit referenceUnit, bool back)
        {
            if (unitManager == null)
                throw new ArgumentNullException("unitManager");

            var dun = unitManager.CurrentSystem.GetDisplayUnit(referenceUnit);

            // The static object.Equals is used, so two null units also count as equal and the
            // value comes back as is. A null display unit next to a non-null reference unit goes
            // on to ConvertTo, which throws ArgumentNullException.
            if (Equals(dun, referenceUnit))
                return value;

            // Example with back set: if both units resolve to the enum values LengthMeter for
            // reference and LengthFeet for display, 10 ft becomes 10 / 3.2808399 ≈ 3.048 m.
            if (back)
                return ConvertTo(value, dun, referenceUnit);

            return ConvertTo(value, referenceUnit, dun);
        }
    }
}
