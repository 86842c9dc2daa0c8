using System;

/// <summary>
/// The curve a Path2D holds; the game only makes it.
/// </summary>
[Serializable]
public class Spline2D
{
}
