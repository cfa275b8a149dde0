namespace MiveTra.Base.Units
{
  /// <summary>
  /// Families of units, used to tell which units can be converted into one another. Values are
  /// implicit and follow declaration order, so inserting or reordering members changes the integer
  /// of every later family. The family names match the name prefixes of the Unit members.
  /// </summary>
  public enum UnitGroup
  {
    /// <summary>
    /// Default (0). It is the family of Unit.None and of any unset value.
    /// </summary>
    None,

    /// <summary>
    /// e.g. meter
    /// </summary>
    Length,

    /// <summary>
    /// e.g. square meter
    /// </summary>
    Area,

    /// <summary>
    /// e.g. litre (milliliter, liter, cubicmeter)
    /// </summary>
    Volume,

    /// <summary>
    /// e.g. gram
    /// </summary>
    Mass,

    /// <summary>
    /// e.g. celcius, fahrenheit, kelvin
    /// </summary>
    Temperature,

    /// <summary>
    /// e.g. meter per second
    /// </summary>
    Speed,

    /// <summary>
    /// e.g. pascal
    /// </summary>
    Pressure,

    /// <summary>
    /// e.g. second
    /// </summary>
    Time,

    /// <summary>
    /// e.g. hertz
    /// </summary>
    Frequency,

    /// <summary>
    /// e.g. rotation 1 per minute
    /// </summary>
    Rotation,

    /// <summary>
    /// e.g. grad
    /// </summary>
    Angle,

    /// <summary>
    /// e.g. ampere
    /// </summary>
    Current,

    /// <summary>
    /// e.g. volt
    /// </summary>
    Voltage,

    /// <summary>
    /// e.g. percent (%)
    /// </summary>
    Relation,

    /// <summary>
    /// e.g. watt
    /// </summary>
    Power,

    /// <summary>
    /// e.g. newtonmetre
    /// </summary>
    Energy,

    /// <summary>
    /// e.g. newton
    /// </summary>
    Force,

    /// <summary>
    /// e.g. metre per square second
    /// </summary>
    Acceleration,

    /// <summary>
    /// e.g. 1 per square second
    /// </summary>
    AngularAcceleration,

    /// <summary>
    /// e.g. millimeter per rotation
    /// </summary>
    SpeedsAndFeeds,

    /// <summary>
    /// e.g. 1 per cubic second
    /// </summary>
    Jerk,

    /// <summary>
    /// e.g. kilogram per cubic meter
    /// </summary>
    Density,

    /// <summary>
    /// e.g. kilogram per square meter
    /// </summary>
    AreaDensity,
  }
}
