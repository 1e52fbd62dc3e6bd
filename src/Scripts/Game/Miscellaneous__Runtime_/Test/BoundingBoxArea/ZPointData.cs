using System;

/// <summary>
/// A group of zpoint data used in led to evaluting the square of x (distance)
/// </summary>
[Serializable]
public class ZPointDataGroup
{
  /// <summary>
  /// Each endpoint holds a zPoint and a scale.
  /// </summary>
  public ZPointData Nearest;
  public ZPointData Farthest;
}
