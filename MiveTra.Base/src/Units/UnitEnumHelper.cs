/*
 * Maps members of the Unit enum to their short symbols, and maps short symbols back to Unit
 * values. Builds a descriptive IUnit object for a given Unit. The static dictionary serves lookups
 * in both directions: UnitTypeToShortUnit indexes it by key, and ShortUnitToUnitType scans its
 * values. ToIUnit is a separate switch that repeats each symbol and adds a group, base name,
 * prefix and display names. The warning at the end of the dictionary asks that new units be added
 * in both places. No instance state exists, so any method can be called at any time, in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MiveTra.Base.Units
{
    /// <summary>
    /// Static class, so the dictionary is built once per application domain, on first use of any
    /// member, and is only read afterwards.
    /// </summary>
    public static class UnitEnumHelper
    {
        /// <summary>
        /// Each key may appear only once: a repeated key would make the collection initializer
        /// throw when the type is initialized, and every later call into the class would then fail.
        /// Values may repeat, as LengthInch and LengthFractionInch both map to "inch". Reverse
        /// lookup then returns only one of those keys. Symbols are written with their Unicode
        /// characters (µ, ², ³, °, ‰), so any text passed to ShortUnitToUnitType must use the same
        /// characters to match.
        /// </summary>
        private static readonly Dictionary<Unit, string> _UnitToShortUnitMapping = new Dictionary<Unit, string>
        {
            { Unit.None, String.Empty },
            { Unit.LengthMeter, "m" },
            { Unit.LengthMillimeter, "mm" },
            { Unit.LengthKilometer, "km" },
            { Unit.LengthCentimeter, "cm" },
            { Unit.LengthDecimeter, "dm" },
            { Unit.LengthMicrometer, "µm" },
            { Unit.LengthInch, "inch" },
            { Unit.LengthMilliinch, "minch" },
            { Unit.LengthFractionInch, "inch" },
            { Unit.LengthFeet, "ft" },
            { Unit.LengthYard, "yd" },
            { Unit.LengthMile, "mi" },
            { Unit.AreaSquareMeter, "m²" },
            { Unit.AreaSquareMillimeter, "mm²" },
            { Unit.AreaSquareInch, "sqin" },
            { Unit.AreaSquareFeet, "ft²" },
            { Unit.AreaSquareYards, "yd²" },
            { Unit.VolumeMilliliter, "ml" },
            { Unit.VolumeLiter, "l" },
            { Unit.VolumeCubicmeter, "m³" },
            { Unit.VolumeCubicmillimeter, "mm³" },
            { Unit.VolumePicoliter, "pl" },
            { Unit.VolumeCubicfeet, "ft³" },
            { Unit.VolumePint, "pt" },
            { Unit.VolumeQuart, "qt" },
            { Unit.VolumeGallon, "gal" },
            { Unit.MassGram, "g" },
            { Unit.MassKilogram, "kg" },
            { Unit.MassMilligram, "mg" },
            { Unit.MassTon, "t" },
            { Unit.MassPound, "lbs" },
            { Unit.MassShortTon, "tn. sh." },
            { Unit.TemperatureCelcius, "°C" },
            { Unit.TemperatureFahrenheit, "°F" },
            { Unit.TemperatureKelvin, "K" },
            { Unit.SpeedMeterPerMinute, "m/min" },
            { Unit.SpeedMeterPerSecond, "m/s" },
            { Unit.SpeedMillimeterPerSecond, "mm/s" },
            { Unit.SpeedMillimeterPerMinute, "mm/min" },
            { Unit.SpeedInchPerSecond, "inch/s" },
            { Unit.SpeedFeetPerMinute, "ft/min" },
            { Unit.SpeedMilePerHour, "mph" },
            { Unit.SpeedKilometerPerHour, "km/h" },
            { Unit.PressurePascal, "Pa" },
            { Unit.PressureBar, "bar" },
            { Unit.PressureMillibar, "mbar" },
            { Unit.PressurePsi, "psi" },
            { Unit.TimeMillisecond, "ms" },
            { Unit.TimeSecond, "s" },
            { Unit.TimeMinute, "min" },
            { Unit.TimeHour, "h" },
            { Unit.TimeDay, "d" },
            { Unit.FrequencyHertz, "Hz" },
            { Unit.FrequencyMillihertz, "mHz" },
            { Unit.Rotation1PerMinute, "1/min" },
            { Unit.AngleGrad, "°" },
            { Unit.CurrentAmpere, "A" },
            { Unit.CurrentMilliampere, "mA" },
            { Unit.CurrentMicroampere, "µA" },
            { Unit.VoltageVolt, "V" },
            { Unit.VoltageMillivolt, "mV" },
            { Unit.RelationPercent, "%" },
            { Unit.RelationPerMille, "‰" },
            { Unit.PowerWatt, "W" },
            { Unit.PowerMilliwatt, "mW" },
            { Unit.PowerKilowatt, "kW" },
            { Unit.EnergyJoule, "J" },
            { Unit.EnergyNewtonmeter, "N m" },
            { Unit.EnergyMillinewtonmeter, "mN m" },
            { Unit.ForceNewton, "N" },
            { Unit.ForceMillinewton, "mN" },
            { Unit.ForceKilonewton, "kN" },
            { Unit.ForcePoundForce, "lbf" },
            { Unit.AccelerationMeterPerSquareSecond, "m/s²" },
            { Unit.AccelerationMillimeterPerSquareSecond, "mm/s²" },
            { Unit.AccelerationFeetPerSquareSecond, "ft/s²" },
            { Unit.AngularAcceleration1PerSquareSecond, "1/s²" },
            { Unit.SpeedsAndFeedsMillimeterPerRotation, "mm/U"},
            { Unit.SpeedsAndFeedsInchPerRotation, "inch/U"},
            { Unit.JerkOnePerCubicSecond, "1/s³"},
            { Unit.DensityKilogramPerCubicmeter, "kg/m³"},
            { Unit.DensityGramPerCubicCentimeter, "g/cm³"},
            { Unit.DensityMilligramPerCubicCentimeter, "mg/cm³"},
            { Unit.AreaDensityKilogramPerSquareMeter, "kg/m²"},
            { Unit.AreaDensityGramPerSquareMeter, "g/m²"},

            // !!!! WARNING !!!!!
            // Don't forget to extend = edit "ToIUnit" below if you add new unit stuff...
            // ...!!!
        };

        /// <summary>
        /// The two suppressions cover the analyser warnings about complexity and maintainability,
        /// which this switch triggers simply by having one case per enum member.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Kann nichts dafür das es ein Enum mit so vielen Werten ist :)")]
        [SuppressMessage("Microsoft.Maintainability", "CA1505:AvoidUnmaintainableCode", Justification = "Kann nichts dafür das es ein Enum mit so vielen Werten ist :)")]
        public static IUnit ToIUnit(Unit unit, int? decimalPlaces = null, string displayMappingName = null)
        {
            // Every case creates a new object, so callers never share instances between calls.
            // decimalPlaces and displayMappingName pass through unchanged to the constructor, and
            // the original unit is always the last argument. Constructor arguments in order:
            // group, base name, prefix, decimalPlaces, a key-like name, the short symbol, a
            // readable name, displayMappingName, unit. The short symbol in each case matches the
            // dictionary value for the same member, so the two can drift apart if only one of them
            // is edited.
            switch (unit)
            {
                // For Unit.None, the group and prefix are None, the base and key names are the
                // text "None", and both symbol and readable name are empty.
                case Unit.None:
                    {
                        return new UnitInstance(UnitGroup.None, "None", UnitPrefix.None,  decimalPlaces, "None", String.Empty, String.Empty, displayMappingName, unit);
                    }

                // Metric lengths all share the base name "Meter" and differ only in prefix (Milli,
                // Kilo, Centi, Deci, Micro). For example, LengthKilometer is "Meter" with
                // UnitPrefix.Kilo and the symbol "km".
                case Unit.LengthMeter:
                    {
                        return new UnitInstance(UnitGroup.Length, "Meter", UnitPrefix.None, decimalPlaces, "LengthMeter", "m", "Meter", displayMappingName, unit);
                    }
                case Unit.LengthMillimeter:
                    {
                        return new UnitInstance(UnitGroup.Length, "Meter", UnitPrefix.Milli,  decimalPlaces, "LengthMilliMeter", "mm", "Millimeter", displayMappingName, unit);
                    }
                case Unit.LengthKilometer:
                    {
                        return new UnitInstance(UnitGroup.Length, "Meter", UnitPrefix.Kilo,  decimalPlaces, "LengthKiloMeter", "km", "Kilometer", displayMappingName, unit);

                    }
                case Unit.LengthCentimeter:
                    {
                        return new UnitInstance(UnitGroup.Length, "Meter", UnitPrefix.Centi,  decimalPlaces, "LengthCentiMeter", "cm", "Centimeter", displayMappingName, unit);

                    }
                case Unit.LengthDecimeter:
                    {
  							return new UnitInstance(UnitGroup.Length, "Meter", UnitPrefix.Deci,  decimalPlaces, "LengthDeciMeter", "dm", "Decimeter", displayMappingName, unit);

                    }
                case Unit.LengthMicrometer:
                    {
                        return new UnitInstance(UnitGroup.Length, "Meter", UnitPrefix.Micro,  decimalPlaces, "LengthMicroMeter", "µm", "Micrometer", displayMappingName, unit);
                    }
                // Imperial lengths each have their own base name with no prefix. Milliinch is the
                // exception: it is "Inch" with UnitPrefix.Milli.
                case Unit.LengthInch:
                    {
                        return new UnitInstance(UnitGroup.Length, "Inch", UnitPrefix.None, decimalPlaces, "LengthInch", "inch", "Inch", displayMappingName, unit);
                    }
                case Unit.LengthMilliinch:
                    {
                        return new UnitInstance(UnitGroup.Length, "Inch", UnitPrefix.Milli, decimalPlaces, "LengthMilliInch", "minch", "Milliinch", displayMappingName, unit);
                    }
                // Only this case builds a UnitInstanceWithFraction instead of a UnitInstance. Its
                // other arguments match LengthInch apart from the key-like name
                // "LengthFractionInch", and it uses the same "inch" symbol.
                case Unit.LengthFractionInch:
                    {
                        return new UnitInstanceWithFraction(UnitGroup.Length, "Inch", UnitPrefix.None, decimalPlaces, "LengthFractionInch", "inch", "Inch", displayMappingName, unit);
                    }
                case Unit.LengthFeet:
                    {
                        return new UnitInstance(UnitGroup.Length, "Feet", UnitPrefix.None, decimalPlaces, "LengthFeet", "ft", "Feet", displayMappingName, unit);
                    }
                case Unit.LengthYard:
                    {
                        return new UnitInstance(UnitGroup.Length, "Yard", UnitPrefix.None, decimalPlaces, "LengthYard", "yd", "Yard", displayMappingName, unit);
                    }
                case Unit.LengthMile:
                    {
                        return new UnitInstance(UnitGroup.Length, "Mile", UnitPrefix.None, decimalPlaces, "LengthMile", "mi", "Mile", displayMappingName, unit);
                    }

                // Area units: square meter and square millimeter share the base "SquareMeter", the
                // second with Milli. The imperial areas each use their own base name with no
                // prefix.
                case Unit.AreaSquareMeter:
                    {
                        return new UnitInstance(UnitGroup.Area, "SquareMeter", UnitPrefix.None, decimalPlaces, "AreaSquareMeter", "m²", "SquareMeter", displayMappingName, unit);
                    }

                case Unit.AreaSquareMillimeter:
                    {
                        return new UnitInstance(UnitGroup.Area, "SquareMeter", UnitPrefix.Milli, decimalPlaces, "AreaSquareMillimeter", "mm²", "AreaSquareMillimeter", displayMappingName, unit);
                    }

                case Unit.AreaSquareInch:
                    {
                        return new UnitInstance(UnitGroup.Area, "SquareInch", UnitPrefix.None, decimalPlaces, "AreaSquareInch", "sqin", "SquareInch", displayMappingName, unit);
                    }

                case Unit.AreaSquareFeet:
                    {
                        return new UnitInstance(UnitGroup.Area, "SquareFeet", UnitPrefix.None, decimalPlaces, "AreaSquareFeet", "ft²", "SquareFeet", displayMappingName, unit);
                    }

                case Unit.AreaSquareYards:
                    {
                        return new UnitInstance(UnitGroup.Area, "SquareYards", UnitPrefix.None, decimalPlaces, "AreaSquareYards", "yd²", "SquareYards", displayMappingName, unit);
                    }

                // Volume units each carry their own base name, so the prefix value here is not
                // shared across a family the way it is for lengths.
                case Unit.VolumeMilliliter:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Milliliter", UnitPrefix.Centi,  decimalPlaces, "VolumeMilliliter", "ml", "Milliliter", displayMappingName, unit);
                    }
                case Unit.VolumeLiter:
                    {
                          return new UnitInstance(UnitGroup.Volume, "Liter", UnitPrefix.Deci, decimalPlaces, "VolumeLiter", "l", "Liter", displayMappingName, unit);
                    }
                case Unit.VolumeCubicmeter:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Cubicmeter", UnitPrefix.None, decimalPlaces, "VolumeCubicmeter", "m³", "Cubicmeter", displayMappingName, unit);
                    }

                case Unit.VolumeCubicmillimeter:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Cubicmillimeter", UnitPrefix.Milli, decimalPlaces, "VolumeCubicmillimeter", "mm³", "Cubicmillimeter", displayMappingName, unit);
                    }

                case Unit.VolumePicoliter:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Picoliter", UnitPrefix.Pico, decimalPlaces, "VolumePicoliter", "pl", "Picoliter", displayMappingName, unit);
                    }

                case Unit.VolumeCubicfeet:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Cubicfeet", UnitPrefix.None, decimalPlaces, "VolumeCubicfeet", "ft³", "Cubicfeet", displayMappingName, unit);
                    }

                case Unit.VolumePint:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Pint", UnitPrefix.None, decimalPlaces, "VolumePint", "pt", "Pint", displayMappingName, unit);
                    }
                    
                case Unit.VolumeQuart:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Quart", UnitPrefix.None, decimalPlaces, "VolumeQuart", "qt", "Quart", displayMappingName, unit);
                    }

                case Unit.VolumeGallon:
                    {
                        return new UnitInstance(UnitGroup.Volume, "Gallon", UnitPrefix.None, decimalPlaces, "VolumeGallon", "gal", "Gallon", displayMappingName, unit);
                    }

                // Mass uses "Kilogram" as base name but gram as the unprefixed member. Kilogram,
                // milligram and ton are then Kilo, Milli and Mega relative to gram. For example,
                // MassTon is "Kilogram" with UnitPrefix.Mega and the symbol "t".
                case Unit.MassGram:
                    {
                        return new UnitInstance(UnitGroup.Mass, "Kilogram", UnitPrefix.None, decimalPlaces, "MassGram", "g", "Gram", displayMappingName, unit);
                    }
                case Unit.MassKilogram:
                    {
                        return new UnitInstance(UnitGroup.Mass, "Kilogram", UnitPrefix.Kilo, decimalPlaces, "MassKilogram", "kg", "Kilogram", displayMappingName, unit);
                    }
                case Unit.MassMilligram:
                    {
                        return new UnitInstance(UnitGroup.Mass, "Kilogram", UnitPrefix.Milli, decimalPlaces, "MassMilligram", "mg", "Milligram", displayMappingName, unit);
                    }
                case Unit.MassTon:
                    {
                        return new UnitInstance(UnitGroup.Mass, "Kilogram", UnitPrefix.Mega, decimalPlaces, "MassTon", "t", "Ton", displayMappingName, unit);
                    }
                // Pound and short ton have their own base names and no prefix. The short ton
                // symbol contains spaces and dots ("tn. sh."), and reverse lookup must match that
                // text exactly, apart from letter case.
                case Unit.MassPound:
                    {
                        return new UnitInstance(UnitGroup.Mass, "MassPound", UnitPrefix.None, decimalPlaces, "MassPound", "lbs", "Pound", displayMappingName, unit);
                    }
                case Unit.MassShortTon:
                    {
                        return new UnitInstance(UnitGroup.Mass, "ShortTon", UnitPrefix.None, decimalPlaces, "MassShortTon", "tn. sh.", "Short ton", displayMappingName, unit);
                    }
                // The three temperature units each have their own base name and no prefix. Nothing
                // here describes the offset between these scales, so converting between them is
                // left to other code.
                case Unit.TemperatureCelcius:
                    {
                        return new UnitInstance(UnitGroup.Temperature, "Celcius", UnitPrefix.None, decimalPlaces, "TemperatureCelcius", "°C", "Celcius", displayMappingName, unit);
                    }
                case Unit.TemperatureFahrenheit:
                    {
                        return new UnitInstance(UnitGroup.Temperature, "Fahrenheit", UnitPrefix.None, decimalPlaces, "TemperatureFahrenheit", "°F", "Fahrenheit", displayMappingName, unit);
                    }
                case Unit.TemperatureKelvin:
                    {
                        return new UnitInstance(UnitGroup.Temperature, "Kelvin", UnitPrefix.None, decimalPlaces, "TemperatureKelvin", "K", "Kelvin", displayMappingName, unit);
                    }
                // Speed units are treated as separate bases, not prefixed forms of one another:
                // millimeter per second has base "MillimeterPerSecond" with UnitPrefix.None rather
                // than a Milli prefix on "MeterPerSecond".
                case Unit.SpeedMeterPerMinute:
                    {
                        return new UnitInstance(UnitGroup.Speed, "MeterPerMinute", UnitPrefix.None, decimalPlaces, "SpeedMeterPerMinute", "m/min", "Meter per minute", displayMappingName, unit);
                    }
                case Unit.SpeedMeterPerSecond:
                    {
                        return new UnitInstance(UnitGroup.Speed, "MeterPerSecond", UnitPrefix.None, decimalPlaces, "SpeedMeterPerSecond", "m/s", "Meter per second", displayMappingName, unit);
                    }
                case Unit.SpeedMillimeterPerSecond:
                    {
                        return new UnitInstance(UnitGroup.Speed, "MillimeterPerSecond", UnitPrefix.None, decimalPlaces, "SpeedMillimeterPerSecond", "mm/s", "Millimeter per second", displayMappingName, unit);
                    }
                case Unit.SpeedMillimeterPerMinute:
                    {
                        return new UnitInstance(UnitGroup.Speed, "MillimeterPerMinute", UnitPrefix.None, decimalPlaces, "SpeedMillimeterPerMinute", "mm/min", "Millimeter per minute", displayMappingName, unit);
                    }
                case Unit.SpeedInchPerSecond:
                    {
                        return new UnitInstance(UnitGroup.Speed, "InchPerSecond", UnitPrefix.None, decimalPlaces, "SpeedInchPerSecond", "inch/s", "Inch per second", displayMappingName, unit);
                    }
                case Unit.SpeedFeetPerMinute:
                    {
                        return new UnitInstance(UnitGroup.Speed, "FeetPerMinute", UnitPrefix.None, decimalPlaces, "SpeedFeetPerMinute", "ft/min", "Feet per minute", displayMappingName, unit);
                    }                    
                case Unit.SpeedMilePerHour:
                    {
                        return new UnitInstance(UnitGroup.Speed, "MilePerHour", UnitPrefix.None, decimalPlaces, "SpeedMilePerHour", "mph", "Mile per hour", displayMappingName, unit);
                    }
                case Unit.SpeedKilometerPerHour:
                    {
                        return new UnitInstance(UnitGroup.Speed, "KilometerPerHour", UnitPrefix.None, decimalPlaces, "SpeedKilometerPerHour", "km/h", "Kilometer per hour", displayMappingName, unit);
                    }
                // Pressure: bar and millibar share the base "Bar", and millibar adds Milli. Pascal
                // and psi each stand alone.
                case Unit.PressurePascal:
                    {
                        return new UnitInstance(UnitGroup.Pressure, "Pascal", UnitPrefix.None, decimalPlaces, "PressurePascal", "Pa", "Pascal", displayMappingName, unit);
                    }
                case Unit.PressureBar:
                    {
                        return new UnitInstance(UnitGroup.Pressure, "Bar", UnitPrefix.None, decimalPlaces, "PressureBar", "bar", "Bar", displayMappingName, unit);
                    }
                case Unit.PressureMillibar:
                    {
                        return new UnitInstance(UnitGroup.Pressure, "Bar", UnitPrefix.Milli, decimalPlaces, "PressureMillibar", "mbar", "Millibar", displayMappingName, unit);
                    }
                case Unit.PressurePsi:
                    {
                        return new UnitInstance(UnitGroup.Pressure, "Psi", UnitPrefix.None, decimalPlaces, "PressurePsi", "psi", "Pound-force per square inch", displayMappingName, unit);
                    }
                // Every time unit uses the base "Second". Only milliseconds carries a prefix
                // (Milli). Minute, hour and day all use UnitPrefix.None, so among those three,
                // only the symbol, the names and the unit argument tell them apart.
                case Unit.TimeMillisecond:
                    {
                        return new UnitInstance(UnitGroup.Time, "Second", UnitPrefix.Milli, decimalPlaces, "TimeMillisecond", "ms", "Milliseconds", displayMappingName, unit);
                    }
                case Unit.TimeSecond:
                    {
                        return new UnitInstance(UnitGroup.Time, "Second", UnitPrefix.None, decimalPlaces, "TimeSecond", "s", "Seconds", displayMappingName, unit);
                    }
                case Unit.TimeMinute:
                    {
                        return new UnitInstance(UnitGroup.Time, "Second", UnitPrefix.None, decimalPlaces, "TimeMinute", "min", "Minutes", displayMappingName, unit);
                    }
                case Unit.TimeHour:
                    {
                        return new UnitInstance(UnitGroup.Time, "Second", UnitPrefix.None, decimalPlaces, "TimeHour", "h", "Hours", displayMappingName, unit);
                    }
                case Unit.TimeDay:
                    {
                        return new UnitInstance(UnitGroup.Time, "Second", UnitPrefix.None, decimalPlaces, "TimeDay", "d", "Days", displayMappingName, unit);
                    }
                // Frequency follows the prefix pattern: millihertz is "Hertz" with Milli, and the
                // symbol is "mHz".
                case Unit.FrequencyHertz:
                    {
                        return new UnitInstance(UnitGroup.Frequency, "Hertz", UnitPrefix.None, decimalPlaces, "FrequencyHertz", "Hz", "Hertz", displayMappingName, unit);
                    }
                case Unit.FrequencyMillihertz:
                    {
                        return new UnitInstance(UnitGroup.Frequency, "Hertz", UnitPrefix.Milli, decimalPlaces, "FrequencyMillihertz", "mHz", "Millihertz", displayMappingName, unit);
                    }
                // The base name starts with a digit ("1PerMinute"), and the readable name is
                // "Revolutions per minute", not the symbol text.
                case Unit.Rotation1PerMinute:
                    {
                        return new UnitInstance(UnitGroup.Rotation, "1PerMinute", UnitPrefix.None, decimalPlaces, "Rotation1PerMinute", "1/min", "Revolutions per minute", displayMappingName, unit);
                    }
                // The angle symbol is the bare degree sign. The temperature symbols "°C" and "°F"
                // begin with the same character, but reverse lookup compares whole strings, so "°"
                // matches only this entry.
                case Unit.AngleGrad:
                    {
                        return new UnitInstance(UnitGroup.Angle, "Grad", UnitPrefix.None, decimalPlaces, "AngleGrad", "°", "Angle", displayMappingName, unit);
                    }
                // Current, voltage, power, energy and force each keep one base name per family and
                // express the smaller or larger members through Milli, Micro or Kilo prefixes.
                case Unit.CurrentAmpere:
                    {
                        return new UnitInstance(UnitGroup.Current, "Ampere", UnitPrefix.None, decimalPlaces, "CurrentAmpere", "A", "Ampere", displayMappingName, unit);
                    }
                case Unit.CurrentMilliampere:
                    {
                        return new UnitInstance(UnitGroup.Current, "Ampere", UnitPrefix.Milli, decimalPlaces, "CurrentMilliampere", "mA", "Milliampere", displayMappingName, unit);
                    }
                case Unit.CurrentMicroampere:
                    {
                        return new UnitInstance(UnitGroup.Current, "Ampere", UnitPrefix.Micro, decimalPlaces, "CurrentMicroampere", "µA", "Microampere", displayMappingName, unit);
                    }
                case Unit.VoltageVolt:
                    {
                        return new UnitInstance(UnitGroup.Voltage, "Volt", UnitPrefix.None, decimalPlaces, "VoltageVolt", "V", "Volt", displayMappingName, unit);
                    }
                case Unit.VoltageMillivolt:
                    {
                        // Unlike its neighbours, the key-like name here is "Millivolt", without
                        // the group word in front.
                        return new UnitInstance(UnitGroup.Voltage, "Volt", UnitPrefix.Milli, decimalPlaces, "Millivolt", "mV", "Millivolt", displayMappingName, unit);
                    }
                // Percent and per mille share the base "Percent" and are separated by their prefix
                // and symbol.
                case Unit.RelationPercent:
                    {
                        return new UnitInstance(UnitGroup.Relation, "Percent", UnitPrefix.None, decimalPlaces, "RelationPercent", "%", "Percent", displayMappingName, unit);
                    }
                case Unit.RelationPerMille:
                    {
                        return new UnitInstance(UnitGroup.Relation, "Percent", UnitPrefix.Deci, decimalPlaces, "RelationPerMille", "‰", "PerMille", displayMappingName, unit);
                    }
                case Unit.PowerWatt:
                    {
                        return new UnitInstance(UnitGroup.Power, "Watt", UnitPrefix.None, decimalPlaces, "PowerWatt", "W", "Watt", displayMappingName, unit);
                    }
                case Unit.PowerMilliwatt:
                    {
                        return new UnitInstance(UnitGroup.Power, "Watt", UnitPrefix.Milli, decimalPlaces, "PowerMilliwatt", "mW", "Milliwatt", displayMappingName, unit);
                    }
                case Unit.PowerKilowatt:
                    {
                        return new UnitInstance(UnitGroup.Power, "Watt", UnitPrefix.Kilo, decimalPlaces, "PowerKilowatt", "kW", "Kilowatt", displayMappingName, unit);
                    }
                case Unit.EnergyJoule:
                    {
                        return new UnitInstance(UnitGroup.Energy, "Joule", UnitPrefix.None, decimalPlaces, "EnergyJoule", "J", "Joule", displayMappingName, unit);
                    }
                // Newton meter shares the base "Joule" with joule and has no prefix, so only the
                // key-like name, symbol and readable name distinguish it from EnergyJoule. Its
                // symbol contains a space ("N m").
                case Unit.EnergyNewtonmeter:
                    {
                        return new UnitInstance(UnitGroup.Energy, "Joule", UnitPrefix.None, decimalPlaces, "EnergyNewtonmeter", "N m", "Newtonmeter", displayMappingName, unit);
                    }
                case Unit.EnergyMillinewtonmeter:
                    {
                        return new UnitInstance(UnitGroup.Energy, "Joule", UnitPrefix.Milli, decimalPlaces, "EnergyMillinewtonmeter", "mN m", "Millinewtonmeter", displayMappingName, unit);
                    }
                case Unit.ForceNewton:
                    {
                        return new UnitInstance(UnitGroup.Force, "Newton", UnitPrefix.None, decimalPlaces, "ForceNewton", "N", "Newton", displayMappingName, unit);
                    }
                case Unit.ForceMillinewton:
                    {
                        return new UnitInstance(UnitGroup.Force, "Newton", UnitPrefix.Milli, decimalPlaces, "ForceMillinewton", "mN", "Millinewton", displayMappingName, unit);
                    }
                case Unit.ForceKilonewton:
                    {
                        return new UnitInstance(UnitGroup.Force, "Newton", UnitPrefix.Kilo, decimalPlaces, "ForceKilonewton", "kN", "Kilonewton", displayMappingName, unit);
                    }
                // Pound-force stands alone with base "PoundForce" and no prefix, unlike the metric
                // force units above.
                case Unit.ForcePoundForce:
                    {
                        return new UnitInstance(UnitGroup.Force, "PoundForce", UnitPrefix.None, decimalPlaces, "ForcePoundForce", "lbf", "PoundForce", displayMappingName, unit);
                    }
                // The metric accelerations share the base "MeterPerSquareSecond", and the
                // millimeter form adds Milli. Feet per square second has its own base.
                case Unit.AccelerationMeterPerSquareSecond:
                    {
                        return new UnitInstance(UnitGroup.Acceleration, "MeterPerSquareSecond",  UnitPrefix.None, decimalPlaces, "AccelerationMeterPerSquareSecond", "m/s²", "m/seconds²", displayMappingName, unit);
                    }
                case Unit.AccelerationMillimeterPerSquareSecond:
                    {
                        return new UnitInstance(UnitGroup.Acceleration, "MeterPerSquareSecond", UnitPrefix.Milli, decimalPlaces, "AccelerationMeterPerSquareSecond", "mm/s²", "mm/seconds²", displayMappingName, unit);
                    }
                case Unit.AccelerationFeetPerSquareSecond:
                    {
                        return new UnitInstance(UnitGroup.Acceleration, "FeetPerSquareSecond", UnitPrefix.None, decimalPlaces, "AccelerationFeetPerSquareSecond", "ft/s²", "feet/seconds²", displayMappingName, unit);
                    }
                // Angular acceleration, speeds and feeds, and jerk each use their own group with
                // no prefix. The speeds-and-feeds symbols use "U" in the denominator ("mm/U",
                // "inch/U").
                case Unit.AngularAcceleration1PerSquareSecond:
                    {
                        return new UnitInstance(UnitGroup.AngularAcceleration, "1PerSquareSecond", UnitPrefix.None, decimalPlaces, "AngularAcceleration1PerSquareSecond", "1/s²", "1/seconds²", displayMappingName, unit);
                    }
                case Unit.SpeedsAndFeedsMillimeterPerRotation:
                    {
                        return new UnitInstance(UnitGroup.SpeedsAndFeeds, "MillimeterPerRotation", UnitPrefix.None, decimalPlaces, "SpeedsAndFeedsMillimeterPerRotation", "mm/U", "Millimeter per rotation", displayMappingName, unit);
                    }
                case Unit.SpeedsAndFeedsInchPerRotation:
                    {
                        return new UnitInstance(UnitGroup.SpeedsAndFeeds, "InchPerRotation", UnitPrefix.None, decimalPlaces, "SpeedsAndFeedsInchPerRotation", "inch/U", "Inch per rotation", displayMappingName, unit);
                    }
                case Unit.JerkOnePerCubicSecond:
                    {
                        return new UnitInstance(UnitGroup.Jerk, "OnePerCubicSecond", UnitPrefix.None, decimalPlaces, "JerkOnePerCubicSecond", "1/s³", "One per second³", displayMappingName, unit);
                    }
                // All three density units share the base "KilogramPerCubicMeter" and differ in
                // prefix: Micro, Milli and None. The case order here differs from the
                // dictionary's, which has no effect on a switch.
                case Unit.DensityMilligramPerCubicCentimeter:
                    {
                        return new UnitInstance(UnitGroup.Density, "KilogramPerCubicMeter", UnitPrefix.Micro, decimalPlaces, "DensityMilligramPerCubicCentimeter", "mg/cm³", "Milligram per meter³", displayMappingName, unit);
                    }
                case Unit.DensityGramPerCubicCentimeter:
                    {
                        return new UnitInstance(UnitGroup.Density, "KilogramPerCubicMeter", UnitPrefix.Milli, decimalPlaces, "DensityGramPerCubicCentimeter", "g/cm³", "Gram per meter³", displayMappingName, unit);
                    }
                case Unit.DensityKilogramPerCubicmeter:
                    {
                        return new UnitInstance(UnitGroup.Density, "KilogramPerCubicMeter", UnitPrefix.None, decimalPlaces, "DensityKilogramPerCubicmeter", "kg/m³", "Kilogram per meter³", displayMappingName, unit);
                    }
                // The two area-density units share the base "KilogramPerSquareMeter". The kilogram
                // form has Kilo and the gram form has no prefix.
                case Unit.AreaDensityKilogramPerSquareMeter:
                    {
                        return new UnitInstance(UnitGroup.AreaDensity, "KilogramPerSquareMeter", UnitPrefix.Kilo, decimalPlaces, "AreaDensityKilogramPerSquareMeter", "kg/m²", "Kilogram per meter²", displayMappingName, unit);
                    }
                case Unit.AreaDensityGramPerSquareMeter:
                    {
                        return new UnitInstance(UnitGroup.AreaDensity, "KilogramPerSquareMeter", UnitPrefix.None, decimalPlaces, "AreaDensityKilogramPerSquareMeter", "g/m²", "Gram per meter²", displayMappingName, unit);
                    }

                // Reached for any Unit value without a case, including a member added to the enum
                // but not here, or an integer cast to Unit that names no member.
                default:
                    {
                        // The message is formatted with the invariant culture, so it reads the
                        // same on every machine. It contains the enum name, or the raw number when
                        // the value has no name.
                        throw new NotImplementedException(String.Format(CultureInfo.InvariantCulture, "The mapping from unit enum '{0}' to a unit instance is not implemented!", unit));
                    }
            }
        }

        /// <summary>
        /// Linear search over the dictionary, returning the key of the first entry whose symbol
        /// matches. For example, "MM" and "mm" both return LengthMillimeter, because the comparison
        /// is ordinal and ignores case.
        /// </summary>
        public static Unit ShortUnitToUnitType(string shortUnit)
        {
            // When two entries share a symbol, as the two inch units do, the entry reached first
            // in the enumeration is returned, and the other can never be produced by this method.
            foreach (var entry in _UnitToShortUnitMapping)
            {
                // The instance Equals is called on the stored symbol, which is never null, so a
                // null argument just compares unequal and the loop continues.
                if (entry.Value.Equals(shortUnit, StringComparison.OrdinalIgnoreCase))
                {
                    return entry.Key;
                }
            }

            // Text that matches no symbol, including null, gives Unit.None. A caller cannot tell
            // an unknown symbol from one that maps to Unit.None.
            return Unit.None;
        }

        /// <summary>
        /// Forward lookup by key. For example, Unit.PressureMillibar gives "mbar", and Unit.None
        /// gives the empty string stored for it.
        /// </summary>
        public static string UnitTypeToShortUnit(Unit unit)
        {
            // The indexer throws KeyNotFoundException for a Unit value that is not a key, such as
            // a new enum member not added to the dictionary. It does not fall back the way
            // ShortUnitToUnitType does.
            return _UnitToShortUnitMapping[unit];
        }
    }
}
