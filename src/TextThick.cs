using UnityEngine.UI;

/// <summary>
/// A Text drawn with a thick outline.
/// </summary>
public class TextThick : Text
{
}
