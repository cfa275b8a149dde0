namespace MiveTra.Base.Units
{
  public enum Unit
  {
    /// <summary>
    /// Default value (0) of the enum, which an unset field or a zeroed struct will hold. It stands
    /// for a value without a unit and belongs to no family.
    /// </summary>
    None,

    /// <summary>
    /// Length meter (basic unit)
    /// </summary>
    LengthMeter,

    /// <summary>
    /// Length millimeter
    /// </summary>
    LengthMillimeter,

    /// <summary>
    /// Length kilometer
    /// </summary>
    LengthKilometer,

    /// <summary>
    /// Length centimeter
    /// </summary>
    LengthCentimeter,

    /// <summary>
    /// Length decimeter
    /// </summary>
    LengthDecimeter,

    /// <summary>
    /// Length micrometer
    /// </summary>
    LengthMicrometer,

    /// <summary>
    /// Length inch
    /// </summary>
    LengthInch,

    /// <summary>
    /// Length milliinch
    /// </summary>
    LengthMilliinch,

    /// <summary>
    /// Length fraction inch
    /// </summary>
    LengthFractionInch,

    /// <summary>
    /// Length feet
    /// </summary>
    LengthFeet,

    /// <summary>
    /// Length yard
    /// </summary>
    LengthYard,

    /// <summary>
    /// Length mile
    /// </summary>
    LengthMile,

    /// <summary>
    /// Area square meter (basic unit)
    /// </summary>
    AreaSquareMeter,

    /// <summary>
    /// Area sqare millimeter
    /// </summary>
    AreaSquareMillimeter,

    /// <summary>
    /// Area square inch
    /// </summary>
    AreaSquareInch,

    /// <summary>
    /// Area square feet
    /// </summary>
    AreaSquareFeet,

    /// <summary>
    /// Area square yards
    /// </summary>
    AreaSquareYards,

    /// <summary>
    /// Volume milliliter
    /// </summary>
    VolumeMilliliter,

    /// <summary>
    /// Volume liter
    /// </summary>
    VolumeLiter,

    /// <summary>
    /// Volume cubicmeter
    /// </summary>
    VolumeCubicmeter,

    /// <summary>
    /// Volume cubicmillimeter
    /// </summary>
    VolumeCubicmillimeter,

    /// <summary>
    /// Volume picoliter
    /// </summary>
    VolumePicoliter,

    /// <summary>
    /// Volume cubicfeet
    /// </summary>
    VolumeCubicfeet,

    /// <summary>
    /// Volume pint
    /// </summary>
    VolumePint,

    /// <summary>
    /// Volume quart
    /// </summary>
    VolumeQuart,

    /// <summary>
    /// Volume gallon
    /// </summary>
    VolumeGallon,

    /// <summary>
    /// Mass gram
    /// </summary>
    MassGram,

    /// <summary>
    /// Mass kilogram
    /// </summary>
    MassKilogram,

    /// <summary>
    /// Mass milligram
    /// </summary>
    MassMilligram,

    /// <summary>
    /// Mass ton
    /// </summary>
    MassTon,

    /// <summary>
    /// Mass pound
    /// </summary>
    MassPound,

    /// <summary>
    /// Mass short ton
    /// </summary>
    MassShortTon,

    /// <summary>
    /// Temperature celcius
    /// </summary>
    TemperatureCelcius,

    /// <summary>
    /// Temperature fahrenheit
    /// </summary>
    TemperatureFahrenheit,

    /// <summary>
    /// Temperature kelvin
    /// </summary>
    TemperatureKelvin,

    /// <summary>
    /// Speed (velocity) meter per minute
    /// </summary>
    SpeedMeterPerMinute,

    /// <summary>
    /// Speed (velocity) meter per second
    /// </summary>
    SpeedMeterPerSecond,

    /// <summary>
    /// Speed (velocity) millimeter per second
    /// </summary>
    SpeedMillimeterPerSecond,

    /// <summary>
    /// Speed (velocity) millimeter per minute
    /// </summary>
    SpeedMillimeterPerMinute,

    /// <summary>
    /// Speed (velocity) inch per second
    /// </summary>
    SpeedInchPerSecond,

    /// <summary>
    /// Speed (velocity) feet per minute
    /// </summary>
    SpeedFeetPerMinute,

    /// <summary>
    /// Speed (velocity) mile per hour
    /// </summary>
    SpeedMilePerHour,

    /// <summary>
    /// Speed (velocity) kilometer per hour
    /// </summary>
    SpeedKilometerPerHour,

    /// <summary>
    /// Pressure pascal (basic unit)
    /// </summary>
    PressurePascal,

    /// <summary>
    /// Pressure millibar
    /// </summary>
    PressureMillibar,

    /// <summary>
    /// Pressure bar
    /// </summary>
    PressureBar,

    /// <summary>
    /// Pressure PSI (pound force per square inch)
    /// </summary>
    PressurePsi,

    /// <summary>
    /// Time millisecond
    /// </summary>
    TimeMillisecond,

    /// <summary>
    /// Time second (basic unit)
    /// </summary>
    TimeSecond,

    /// <summary>
    /// Time minute (basic unit)
    /// </summary>
    TimeMinute,

    /// <summary>
    /// Time hour (basic unit)
    /// </summary>
    TimeHour,

    /// <summary>
    /// Time day (basic unit)
    /// </summary>
    TimeDay,

    /// <summary>
    /// Frequency hertz (basic unit)
    /// </summary>
    FrequencyHertz,

    /// <summary>
    /// Frequency millihertz
    /// </summary>
    FrequencyMillihertz,

    /// <summary>
    /// Rotation 1 per minute (basic unit)
    /// </summary>
    Rotation1PerMinute,

    /// <summary>
    /// Angle grad
    /// </summary>
    AngleGrad,

    /// <summary>
    /// Current ampere (basic unit)
    /// </summary>
    CurrentAmpere,

    /// <summary>
    /// Current milliampere
    /// </summary>
    CurrentMilliampere,

    /// <summary>
    /// Current microampere
    /// </summary>
    CurrentMicroampere,

    /// <summary>
    /// Voltage volt (basic unit)
    /// </summary>
    VoltageVolt,

    /// <summary>
    /// Voltage millivolt
    /// </summary>
    VoltageMillivolt,

    /// <summary>
    /// Relation percent (basic unit)
    /// </summary>
    RelationPercent,

    /// <summary>
    /// Relation percent per mille
    /// </summary>
    RelationPerMille,

    /// <summary>
    /// Power watt (basic unit)
    /// </summary>
    PowerWatt,

    /// <summary>
    /// Power milliwatt
    /// </summary>
    PowerMilliwatt,

    /// <summary>
    /// Power kilowatt
    /// </summary>
    PowerKilowatt,

    /// <summary>
    /// Energy joule
    /// </summary>
    EnergyJoule,

    /// <summary>
    /// Energy newtonmeter
    /// </summary>
    EnergyNewtonmeter,

    /// <summary>
    /// Energy millinewtonmeter
    /// </summary>
    EnergyMillinewtonmeter,

    /// <summary>
    /// Force newton (basic unit)
    /// </summary>
    ForceNewton,

    /// <summary>
    /// Force millinewton
    /// </summary>
    ForceMillinewton,

    /// <summary>
    /// Force kilonewton
    /// </summary>
    ForceKilonewton,

    /// <summary>
    /// Force pound-force
    /// </summary>
    ForcePoundForce,

    /// <summary>
    /// Acceleration meter per square second (basic unit)
    /// </summary>
    AccelerationMeterPerSquareSecond,

    /// <summary>
    /// Acceleration millimeter per square second
    /// </summary>
    AccelerationMillimeterPerSquareSecond,

    /// <summary>
    /// Acceleration feet per square second
    /// </summary>
    AccelerationFeetPerSquareSecond,

    /// <summary>
    /// AngularAcceleration 1 per square second (basic unit)
    /// </summary>
    AngularAcceleration1PerSquareSecond,

    /// <summary>
    /// Speeds and feeds millimeter per rotation (basic unit)
    /// </summary>
    SpeedsAndFeedsMillimeterPerRotation,

    /// <summary>
    /// Speeds and feeds inch per rotation
    /// </summary>
    SpeedsAndFeedsInchPerRotation,

    /// <summary>
    /// Jerk 1 per cubic second (basic unit)
    /// </summary>
    JerkOnePerCubicSecond,

    /// <summary>
    /// Density kilogram per cubic meter (basic unit)
    /// </summary>
    DensityKilogramPerCubicmeter,

    /// <summary>
    /// Density gram per cubic centimeter
    /// </summary>
    DensityGramPerCubicCentimeter,

    /// <summary>
    /// Density milligram per cubic centimeter
    /// </summary>
    DensityMilligramPerCubicCentimeter,

    /// <summary>
    /// Area density kilogram per square meter (basic unit)
    /// </summary>
    AreaDensityKilogramPerSquareMeter,

    /// <summary>
    /// AreaDensity gram per square meter
    /// </summary>
    AreaDensityGramPerSquareMeter,
  }
}
