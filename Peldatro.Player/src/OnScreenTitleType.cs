namespace Peldatro.Player
{
  /// <summary>
  /// Тип титра, выводимого поверх изображения
  /// </summary>
  public enum OnScreenTitleType
  {
    /// <summary>
    /// The declaration order sets the stacking order of titles that share an alignment, since the
    /// renderer sorts by this value.
    /// </summary>
    DeviceName,
    FpsBitrate,
    Time,
    Date,
    Scale,
    PeopleCountingIn,
    PeopleCountingOut,
    PeopleCountingSum,
    PeopleCountingCapacity,
    PersonName,
    Temperature
  }
}
