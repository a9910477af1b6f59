using System;

namespace Autodesk.Revit.DB.Infrastructure
{
  /// <summary>
  /// A representation of the beginning or the ending of a horizontal curve within an alignment.
  /// </summary>
  public class HorizontalCurveEndpoint
  {
    /// <summary>
    /// The station value of the endpoint.
    /// </summary>
    public double Station
    {
      get;
      internal set;
    }

    /// <summary>
    /// Type of the horizontal curve before the endpoint.
    /// </summary>
    public HorizontalCurveType PreviousCurveType
    {
      get;
      internal set;
    }

    /// <summary>
    /// Type of the horizontal curve after the endpoint.
    /// </summary>
    public HorizontalCurveType NextCurveType
    {
      get;
      internal set;
    }

    // Convert Aec.AlignmentCLR.HCurveType to HorizontalCurveType
    internal static HorizontalCurveType ToHorizontalCurveType(Aec.AlignmentCLR.HCurveType hCurveType)
    {
      switch (hCurveType)
      {
        case Aec.AlignmentCLR.HCurveType.kArc:
          return HorizontalCurveType.Arc;
        case Aec.AlignmentCLR.HCurveType.kLine:
          return HorizontalCurveType.Line;
        case Aec.AlignmentCLR.HCurveType.kSpiral:
          return HorizontalCurveType.Spiral;
        // kNull is accepted and becomes Unknown, for example at an alignment end where no segment
        // exists on one side.
        case Aec.AlignmentCLR.HCurveType.kNull:
          return HorizontalCurveType.Unknown;
        default:
          // Any engine curve kind outside these four throws rather than mapping to Unknown, so a
          // new kind added to HCurveType fails loudly here until a case is written for it.
          throw new Autodesk.Revit.Exceptions.InvalidOperationException("Curve type not supported.");
      }
    }

    /// <summary>
    /// Internal only, so endpoints are built inside this assembly and their properties filled
    /// through the internal setters.
    /// </summary>
    internal HorizontalCurveEndpoint()
    {
    }
  }
}
