/// <summary>
/// Hoop colours; only None is defined.
/// </summary>
public enum ColoredHoopColor
{
  None
}
