namespace MiveTra.Base.Units
{
  /// <summary>
  /// Decimal prefixes, with each member's power of ten given in its summary. The enum integer is
  /// only the declaration position (Mega is 1, Kilo is 2), not the exponent. For example, Milli is
  /// 5 while its factor is 10^-3. A scale factor must come from the member itself, not from
  /// arithmetic on its value.
  /// </summary>
  public enum UnitPrefix
  {
    /// <summary>
    /// Default (0), meaning no prefix, a factor of 10^0 = 1.
    /// </summary>
    None,

    /// <summary>
    /// 10^6
    /// </summary>
    Mega,

    /// <summary>
    /// 10^3
    /// </summary>
    Kilo,

    /// <summary>
    /// 10^-1
    /// </summary>
    Deci,

    /// <summary>
    /// 10^-2
    /// </summary>
    Centi,

    /// <summary>
    /// 10^-3
    /// </summary>
    Milli,

    /// <summary>
    /// 10^-6
    /// </summary>
    Micro,

    /// <summary>
    /// 10^-9
    /// </summary>
    Nano,

    /// <summary>
    /// 10^-12
    /// </summary>
    Pico,
  }
}
