/*
 * Produces GUIDs that are random in their first ten bytes and carry the current UTC day count and
 * scaled time of day in their last six bytes.
 */
namespace MiveTra.Base
{
  using System;
  using MiveTra.Base.Interfaces;

  public class DateTimeSequentialGuidGenerator : IGuidGenerator
  {
    public Guid NewGuid()
    {
      byte[] guidArray = Guid.NewGuid().ToByteArray();

      DateTime now = DateTime.UtcNow;

      var baseDate = new DateTime(1900, 1, 1);
      byte[] daysArray = BitConverter.GetBytes(new TimeSpan(now.Ticks - baseDate.Ticks).Days);
      byte[] msecsArray = BitConverter.GetBytes((long) (now.TimeOfDay.TotalMilliseconds/3.333333));

      // Reversing puts the most significant byte first on little-endian hosts. The copies then
      // take the two low bytes of the day count and the four low bytes of the scaled time.
      Array.Reverse(daysArray);
      Array.Reverse(msecsArray);

      Array.Copy(daysArray, 2, guidArray, 10, 2);
      Array.Copy(msecsArray, 4, guidArray, 12, 4);

      var guid = new Guid(guidArray);
      return guid;
    }
  }
}
