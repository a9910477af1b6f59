using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autodesk.Revit.DB;
using Aec.AlignmentCLR;
using Autodesk.Revit.Utility;
using Autodesk.Revit.DB.Infrastructure;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.Exceptions;
using AecAlignment = Aec.AlignmentCLR.Alignment3d;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// ExtensibleStorage data necessary to reconstruct a Revit Alignment element on demand.
    /// </summary>
    internal class AlignmentData
    {
        internal string JSON { get; set; } = string.Empty;
        internal double DisplayedStartDistance { get; set; }
        internal double DisplayedEndDistance { get; set; }
        internal double? MaxDisplayedStartOffset { get; set; }
        internal double? MaxDisplayedEndOffset { get; set; }

        /// <summary>
        /// Returns true if "this" AlignmentData and "data" are identical (to an acceptable degree of precision).
        /// </summary>
        /// <param name="data">The AlignmentData to compare with "this".</param>
        /// <returns>True if this == data.</returns>
        internal bool Equals(AlignmentData data)
        {
            // Distances are compared with tolerance rather than exact equality.
            if (!MathComparisonUtils.IsAlmostEqual(data.DisplayedStartDistance, DisplayedStartDistance))
            {
                return false;
            }
            if (!MathComparisonUtils.IsAlmostEqual(data.DisplayedEndDistance, DisplayedEndDistance))
            {
                return false;
            }
            // JSON is compared without regard to case. The offsets are not compared, so data that
            // differs only in MaxDisplayedStartOffset or MaxDisplayedEndOffset counts as equal.
            if (!JSON.Equals(data.JSON, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// The calculated geometric representation of an AlignmentData.
    /// </summary>
    internal class RevitAlignmentData
    {
        private const double MajorStationDistanceIncrement = 100.0;
        private const double DefaultTessellationDistanceIncrement_Feet = 6.0;
        private const double MinimumTessellationDistanceIncrement_Feet = 0.005;
        private const double MaxOffsetIncrement = 10.0;
        private const int DisplayedStartEndPointSize = 15;
        private const int HorizontalCurveEndPointSize = 10;
        private const int MajorStationPointSize = 6;

        /// <summary>
        /// .NET aecDB objects are ephemeral (temporary) so they're stored in the AlignmentData 
        /// and intermediate final results are created from the AlignmentData. These RevitAlignmentData 
        /// objects in turn are used to create ephemeral Revit DB element results for Revit properties.
        /// </summary>

        internal string JSON { get; set; } = string.Empty;
        internal List<Point> Points2d { get; set; } = new List<Autodesk.Revit.DB.Point>();
        internal List<Point> Points3d { get; set; } = new List<Autodesk.Revit.DB.Point>();
        internal List<Curve> TypeCurves2d { get; set; } = new List<Autodesk.Revit.DB.Curve>();
        internal List<Curve> TypeCurves3d { get; set; } = new List<Autodesk.Revit.DB.Curve>();
        internal Transform InstanceTrf { get; set; } = Transform.Identity;
        internal string Name { get; set; }
        internal string Description { get; set; }
        internal string GUID { get; set; }
        internal double DisplayedStartDistance { get; set; }
        internal double DisplayedEndDistance { get; set; }

        /// <summary>
        /// Get the horizontal curve end points, for displaying some point markers for the majorStationIntervals.
        /// </summary>
        /// <param name="alignment">The Alignment3d to extract a curve end point if one is within startDistance &lt;= actualStation &lt;= endDistance.</param>
        /// <param name="startDistance">The linear distance interval start</param>
        /// <param name="endDistance">The linear distance interval end</param>
        /// <returns>A list of curve end distance tuples.  Item1 is the horizontal curve's start/end distance, 
        /// Item2 is the curve start/end point, 
        /// and Item3 and Item4 are the curve type.</returns>
        internal static IList<Tuple<double, Vec3d, HCurveType, HCurveType>>
            GetDisplayedHorizontalCurveEndsData(Aec.AlignmentCLR.Alignment3d alignment, double startDistance, double endDistance)
        {
            // Entries come out in curve order: each curve's start point, then the last curve's end
            // point. Any failed lookup or null curve throws instead of skipping the entry.
            IList<Tuple<double, Vec3d, HCurveType, HCurveType>> ret
                = new List<Tuple<double, Vec3d, HCurveType, HCurveType>>();

            // Get the horizontal curve end points, for displaying with some point markers.
            // Include a displayed curve end point itself only if it is within the displayed station interval.

            // Get the defined horizontal curve end points.
            List<HCurve> horizontalCurves = alignment.Horizontal.GetCurves(startDistance, endDistance);
            int curvesCount = horizontalCurves.Count;
            for (int index = 0; index < curvesCount; index++)
            {
                HCurve horizontalCurve = horizontalCurves[index];
                if (horizontalCurve == null)
                {
                    throw new InvalidOperationException("Internal error getting alignment curves.");
                }
                // The type is read before GetDistanceAtPoint is called, as the existing note warns
                // that later calls can change the current curve.
                HCurveType horizontalCurveType = horizontalCurve.HCurveType; // record it for output before these calls mess up the current curve
                Vec2d startPoint = horizontalCurve.StartPoint;
                double curveStartStation = 0.0;
                Vec3d curveStartPoint = new Vec3d();
                StatusCode sc = alignment.GetDistanceAtPoint(
                    startPoint, // a start plan point
                    out curveStartStation, // we calculate "x..." (the linear station)
                    curveStartPoint, // and "z...", convert to XYZ (units???)
                    null // skip "out bool curveFound" and 'fill points' parameters
                    );
                if (!Utilities.Succeeded(sc, "GetDisplayedHorizontalCurveEndsData(startpoint)"))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }

                // The range test is inclusive with tolerance. GetCurves may return curves that
                // start before the requested start distance, and this check drops those start
                // points.
                if ((MathComparisonUtils.IsGreaterThanOrAlmostEqual(curveStartStation, startDistance))
                    && (MathComparisonUtils.IsLessThanOrAlmostEqual(curveStartStation, endDistance)))
                {
                    // This horizontal curve end point has a linear distance within the plan region interval displayed.
                    // Include it in the return collection.
                    HCurveType prevHorizontalCurveType = index == 0 ? HCurveType.Invalid : horizontalCurves[index - 1].HCurveType; // the tuple item [2 & 3]
                    ret.Add(
                        Tuple.Create(
                            curveStartStation, // The linear station of the curve end point
                            curveStartPoint, // The plan curve start point
                            prevHorizontalCurveType, // the curve we arrived on
                            horizontalCurveType // the curve we departed on
                        )
                    );
                }
                // Only the last curve also contributes its end point. Earlier end points coincide
                // with the next curve's start, so adding them would duplicate entries.
                if (index == curvesCount - 1)
                {
                    Vec2d endPoint = horizontalCurve.EndPoint;
                    double curveEndStation = 0.0;
                    Vec3d curveEndPoint = new Vec3d();
                    sc = alignment.GetDistanceAtPoint(
                        endPoint, // an end plan point
                        out curveEndStation, // we calculate "x..." (the linear station)
                        curveEndPoint, // and "z...", convert to XYZ (units???)
                        null
                        );
                    if (!Utilities.Succeeded(sc, "GetDisplayedHorizontalCurveEndsData(endpoint)"))
                    {
                        throw new InvalidOperationException("Internal error getting alignment data.");
                    }

                    if ((MathComparisonUtils.IsGreaterThanOrAlmostEqual(curveEndStation, startDistance))
                        && (MathComparisonUtils.IsLessThanOrAlmostEqual(curveEndStation, endDistance)))
                    {
                        // This horizontal curve end point has a linear distance within the plan region interval displayed.
                        // Include the last curve's end point in the return collection.
                        ret.Add(
                            Tuple.Create(
                                curveEndStation, // The linear station of the curve end point
                                curveEndPoint, // The plan curve end
                                horizontalCurveType, // the curve we arrived on
                                HCurveType.Invalid // the curve we're done processing so no departure type
                            )
                        );
                    }

                }
            }

            return ret;
        }

        internal RevitAlignmentData(Document document, AlignmentData data)
        {
            JSON = data.JSON;
            // The alignment object is disposed when this block ends, so nothing derived from it
            // may be kept beyond it except plain copied values.
            using (AecAlignment alignment = GetScaledAlignment(JSON))
            {
                if (alignment == null)
                {
                    throw new InvalidOperationException("Internal error getting alignment.");
                }
                Name = alignment.Name;
                Description = alignment.Description;
                GUID = alignment.GUID;
                DisplayedStartDistance = data.DisplayedStartDistance;
                DisplayedEndDistance = data.DisplayedEndDistance;
                double totalLinearLength = alignment.Length;
                // The stored range is checked before the offsets are applied. Offsets may push the
                // limits outside it, and the loop below then pulls them back in.
                if ((MathComparisonUtils.IsLessThan(DisplayedStartDistance, 0.0))
                    || (MathComparisonUtils.IsGreaterThan(DisplayedEndDistance, totalLinearLength)))
                {
                    throw new InvalidOperationException("Internal error: invalid alignment values.");
                }

                // Adjust the linear start/end limits of the alignment geometry with user offset parameters.

                DisplayedStartDistance += data.MaxDisplayedStartOffset.GetValueOrDefault();
                DisplayedEndDistance += data.MaxDisplayedEndOffset.GetValueOrDefault();
                // Start must not pass end after the offsets are applied; equal values are allowed.
                if (MathComparisonUtils.IsGreaterThan(DisplayedStartDistance, DisplayedEndDistance))
                {
                    throw new InvalidOperationException("Internal error: invalid alignment values.");
                }
                // Snapping near-equal values to exactly 0 and to the total length keeps the later
                // strict range checks from acting on rounding noise.
                if (MathComparisonUtils.IsAlmostEqual(DisplayedStartDistance, 0.0))
                {
                    DisplayedStartDistance = 0.0; // for cosmetics
                }
                if (MathComparisonUtils.IsAlmostEqual(DisplayedEndDistance, totalLinearLength))
                {
                    DisplayedEndDistance = totalLinearLength; // for cosmetics
                }

                // Adjust the linear start/end limits of the alignment geometry if necessary.
                while ((MathComparisonUtils.IsLessThan(DisplayedStartDistance, 0.0))
                    || (MathComparisonUtils.IsGreaterThan(DisplayedStartDistance, totalLinearLength))
                    || (MathComparisonUtils.IsLessThan(DisplayedEndDistance, 0.0))
                    || (MathComparisonUtils.IsGreaterThan(DisplayedEndDistance, totalLinearLength))
                    )
                {
                    if (MathComparisonUtils.IsLessThan(DisplayedStartDistance, 0.0))
                    {
                        DisplayedStartDistance = Math.Min(DisplayedStartDistance + MaxOffsetIncrement, totalLinearLength);
                    }
                    if (MathComparisonUtils.IsGreaterThan(DisplayedStartDistance, totalLinearLength))
                    {
                        DisplayedStartDistance = Math.Max(DisplayedStartDistance - MaxOffsetIncrement, 0.0);
                    }
                    if (MathComparisonUtils.IsLessThan(DisplayedEndDistance, 0.0))
                    {
                        DisplayedEndDistance = Math.Min(DisplayedEndDistance + MaxOffsetIncrement, totalLinearLength);
                    }
                    if (MathComparisonUtils.IsGreaterThan(DisplayedEndDistance, totalLinearLength))
                    {
                        DisplayedEndDistance = Math.Max(DisplayedEndDistance - MaxOffsetIncrement, 0.0);
                    }
                }

                // Note that when displaying an alignment, Revit seems to use a maximum distance increment for 
                // "tessellation" where real alignment geometry points are not otherwise available.

                List<double> tessellationDistances = new List<double>();

                // points 2d path data by distance along the alignment solution
                Dictionary<XYZ, int> markerSizeByPoint = new Dictionary<XYZ, int>(); // (point and size)

                Vec3d startPlanPoint = new Vec3d();
                Vec3d endPlanPoint = new Vec3d();

                // Start and end points are read before any marker is inserted, so an invalid
                // displayed distance fails here.
                StatusCode sc = alignment.GetPointAtDistance(DisplayedStartDistance, startPlanPoint, null);
                if (!Utilities.Succeeded(sc, "RevitAlignmentData(get start point)"))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }
                sc = alignment.GetPointAtDistance(DisplayedEndDistance, endPlanPoint, null);
                if (!Utilities.Succeeded(sc, "RevitAlignmentData(get end point)"))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }

                // We want to display start/end points of distance-specific points as end points, so add these "positions" to insert into the path geometry below.
                sc = TessellationOptions.InsertDistance(DisplayedStartDistance, MinimumTessellationDistanceIncrement_Feet, tessellationDistances);
                // A marker is recorded only when the distance insert reports success. A failed
                // insert skips the marker and does not stop the build.
                if (Utilities.Succeeded(sc, "RevitAlignmentData(insert start point)"))
                {
                    markerSizeByPoint.Add(new XYZ(startPlanPoint.X, startPlanPoint.Y, startPlanPoint.Z), DisplayedStartEndPointSize);
                }
                sc = TessellationOptions.InsertDistance(DisplayedEndDistance, MinimumTessellationDistanceIncrement_Feet, tessellationDistances);
                if (Utilities.Succeeded(sc, "RevitAlignmentData(insert end point)"))
                {
                    markerSizeByPoint.Add(new XYZ(endPlanPoint.X, endPlanPoint.Y, endPlanPoint.Z), DisplayedStartEndPointSize);
                }

                Dictionary<double, double> majorStations = new Dictionary<double, double>();
                Dictionary<double, double> minorStations = new Dictionary<double, double>();
                // The 100-unit major interval is converted from the document's stationing units to
                // feet, matching the alignment, which GetScaledAlignment has already scaled to
                // feet. The same interval is passed for both major and minor stations.
                double stationIntervalDistance = UnitUtils.Convert(MajorStationDistanceIncrement, Utilities.GetStationingUnitsType(document), UnitTypeId.Feet);
                sc = Stationing.GetMajorMinorStations(alignment
                    , stationIntervalDistance, ref majorStations
                    , stationIntervalDistance, ref minorStations
                    );
                if (!Utilities.Succeeded(sc, "RevitAlignmentData(GetMajorMinorStations)"))
                {
                    throw new InvalidOperationException("Internal error getting alignment data.");
                }

                foreach (KeyValuePair<double, double> majorStationKVP in majorStations)
                {
                    double majorStationLinearDistance = majorStationKVP.Key;

                    // Major stations are compared strictly, so a station at the displayed start or
                    // end is left to the start/end marker. Using an inclusive check would add the
                    // same XYZ key twice and make Dictionary.Add throw.
                    if ((MathComparisonUtils.IsGreaterThan(majorStationLinearDistance, DisplayedStartDistance))
                        && (MathComparisonUtils.IsLessThan(majorStationLinearDistance, DisplayedEndDistance)))
                    {
                        // This major station has a linear distance within the plan region interval displayed.
                        // Include it in the plan data.
                        Vec3d majorStationPlanPoint = new Vec3d();
                        sc = alignment.GetPointAtDistance(majorStationLinearDistance, majorStationPlanPoint, null);
                        if (!Utilities.Succeeded(sc, "RevitAlignmentData(looping majorStations, GetPointAtDistance)"))
                        {
                            throw new InvalidOperationException("Internal error getting alignment data.");
                        }
                        // We want to display major station points, so add these positions to insert into the path geometry below.
                        sc = TessellationOptions.InsertDistance(majorStationLinearDistance, MinimumTessellationDistanceIncrement_Feet, tessellationDistances);
                        if (Utilities.Succeeded(sc, "RevitAlignmentData(looping majorStations, InsertDistance)"))
                        {
                            markerSizeByPoint.Add(new XYZ(majorStationPlanPoint.X, majorStationPlanPoint.Y, majorStationPlanPoint.Z), MajorStationPointSize);
                        }
                    }
                }

                // Get the horizontal curve end points, for displaying with some point markers.
                // Include a displayed curve end point itself only if it is within the displayed station interval.
                IList<Tuple<double, Vec3d, HCurveType, HCurveType>>
                    horizontalCurveEndpoints = GetDisplayedHorizontalCurveEndsData(alignment, DisplayedStartDistance, DisplayedEndDistance);
                // Curve ends are kept only when their station lies within the displayed range,
                // inclusive with tolerance. An end at the same location as another marker makes
                // Dictionary.Add throw.
                foreach (var endpoint in horizontalCurveEndpoints)
                {
                    double horCurveEndpointSta = endpoint.Item1;
                    Vec3d horCurveEndpointPlanPoint = endpoint.Item2;

                    // We want to display plan geometry horiz curve end points, so add these positions to insert into the path geometry below.
                    sc = TessellationOptions.InsertDistance(horCurveEndpointSta, MinimumTessellationDistanceIncrement_Feet, tessellationDistances);
                    if (Utilities.Succeeded(sc, "RevitAlignmentData(looping horizontalCurveEndpoints, InsertDistance)"))
                    {
                        markerSizeByPoint.Add(new XYZ(horCurveEndpointPlanPoint.X, horCurveEndpointPlanPoint.Y, horCurveEndpointPlanPoint.Z), HorizontalCurveEndPointSize);
                    }
                }

                // Adjust the distances it takes to "tessellate" for display...

                for (double distance = DisplayedStartDistance; distance < DisplayedEndDistance; distance += DefaultTessellationDistanceIncrement_Feet)
                {
                    // put appropriate points into the path geometry below.
                    TessellationOptions.InsertDistance(distance, MinimumTessellationDistanceIncrement_Feet, tessellationDistances);
                }

                // Now we create our final plan and 3d curve geometry, incorporating all "tessellated" locations and horizontal curve endpoints...

                // Use the horizontal (plan view) path to produce a path's worth of 2d plan view curve geometry.
                IList<Vec2d> path2d = alignment.Horizontal.getPath(tessellationDistances);
                // Use the returned plan view tessellated positions to get corresponding 3d locations.
                IList<Vec3d> path3d = new List<Vec3d>();
                foreach (Vec2d path2dPoint in path2d)
                {
                    double path3dPointStation = 0.0;
                    Vec3d path3dPoint = new Vec3d();
                    StatusCode sc2 = alignment.GetDistanceAtPoint(
                        path2dPoint, // a start plan point
                        out path3dPointStation, // we calculate "path3dPointStation"
                        path3dPoint, // and "path3dPoint", convert to XYZ (units???)
                        null,
                        null,
                        null, null, null, null
                        );
                    if (!Utilities.Succeeded(sc2, "RevitAlignmentData(looping path2d)"))
                    {
                        throw new InvalidOperationException("Internal error getting alignment data.");
                    }
                    path3d.Add(path3dPoint);
                }

                // With no path points there are no curves or markers. The method returns early,
                // leaving InstanceTrf as Identity and all geometry lists empty.
                if ((path2d.Count == 0) && (path3d.Count == 0))
                {
                    return;
                }

                // Now convert all the locations by the project location... (!)
                Transform locationTransform = document.ActiveProjectLocation.GetTotalTransform();

                // convert the three-dimensional path to a list of Revit DB 

                List<XYZ> path3dPoints = path3d.Select(path3dPoint => new XYZ(path3dPoint.X, path3dPoint.Y, path3dPoint.Z)).ToList();

                // Each consecutive pair of points becomes one bound line, so N points give N - 1
                // segments. If two consecutive points coincide, Line.CreateBound throws.
                for (int index = 1; index < path3dPoints.Count; index++) // This works by adding a curve to the first point list index "1" creating a sequence of positions
                {
                    TypeCurves3d.Add(Line.CreateBound(path3dPoints[index - 1], path3dPoints[index]).CreateTransformed(locationTransform));
                    // The 3d path has z != 0
                }

                // Now repeat the exercise using the plan geometry...

                // Now create a transform to display 2d things on a plane, in model units, relative to the project's plan view
                Transform planTransform = new Transform(locationTransform);
                // The plan transform keeps the rotation of the project location but drops its
                // vertical translation, so plan curves lie at Z = 0.
                planTransform.Origin = new Autodesk.Revit.DB.XYZ(planTransform.Origin.X, planTransform.Origin.Y, 0.0);

                // Now convert all the 2d Geometry locations by the project location...

                // convert the path to a list of Revit DB XYZ

                List<XYZ> path2dPoints = path2d.Select(path2dPoint => new XYZ(path2dPoint.X, path2dPoint.Y, 0.0)).ToList();

                for (int index = 1; index < path2dPoints.Count; index++) // This works by adding a curve to the first point list index "1" creating a sequence of positions
                {
                    TypeCurves2d.Add(Line.CreateBound(path2dPoints[index - 1], path2dPoints[index]).CreateTransformed(planTransform));
                }

                // Now use 2d path data to examine all interesting Points

                // Points to display...
                foreach (var marker in markerSizeByPoint)
                {
                    int pathPointSize = marker.Value;
                    // Marker points go through the full location transform. The plan copy then has
                    // Z set to 0, while the 3D copy keeps the transformed Z.
                    var path2dCoords = locationTransform.OfPoint(marker.Key);
                    Points2d.Add(
                        Autodesk.Revit.DB.Point.Create(
                            new XYZ(path2dCoords.X, path2dCoords.Y, 0.0),
                            ElementId.InvalidElementId,
                            Visibility.Visible,
                            pathPointSize));
                    // Horizontal curve end markers are drawn only in plan. Size is the only thing
                    // that tells them apart here, so the curve end size must stay different from
                    // the start/end and major station sizes.
                    if (pathPointSize != HorizontalCurveEndPointSize)
                    {
                        Points3d.Add(
                            Autodesk.Revit.DB.Point.Create(
                                path2dCoords,
                                ElementId.InvalidElementId,
                                Visibility.Visible,
                                pathPointSize));
                    }
                }

                // 3d adjustment: vertical offset.

                double revitProfileVerticalOffset = 0.0;

                // Z extremes are measured after the project location transform, so the centring
                // uses the same coordinates as the 3D curves built above.
                double overallPositiveZ = 0.0;
                double overallNegativeZ = 0.0;
                foreach (Vec3d path3dPoint in path3d)
                {
                    var path3dCoords = locationTransform.OfPoint(new XYZ(path3dPoint.X, path3dPoint.Y, path3dPoint.Z));
                    // A running value of exactly 0.0 counts as "not yet set", so the first point
                    // always seeds it. A later point whose Z is exactly 0.0 also resets it, and
                    // all-positive or all-negative ranges are still found because 0.0 is never
                    // kept as a bound.
                    if ((overallPositiveZ == 0.0) || (path3dCoords.Z > overallPositiveZ))
                    {
                        overallPositiveZ = path3dCoords.Z;
                    }
                    if ((overallNegativeZ == 0.0) || (path3dCoords.Z < overallNegativeZ))
                    {
                        overallNegativeZ = path3dCoords.Z;
                    }
                }
                // The vertical offset is the midpoint of the Z range. For example, Z values from
                // 10 to 30 give 10 + (30 - 10) / 2 = 20, so the 3D geometry is centred on Z = 0
                // once it is moved by -20.
                revitProfileVerticalOffset = overallNegativeZ + (overallPositiveZ - overallNegativeZ) / 2.0;

                // create a transform to use to move things in three dimensions - this is a T3 multply...
                Transform verticalOffsetTrf = Transform.Identity;
                // This transform translates only; its rotation part stays identity. X and Y come
                // from InstanceTrf's origin and Z is the negated midpoint.
                verticalOffsetTrf.Origin = new XYZ(InstanceTrf.Origin.X, InstanceTrf.Origin.Y, -revitProfileVerticalOffset);

                // use the transform to move the 3d curves        
                TypeCurves3d = TypeCurves3d.Select(type3dCurve => type3dCurve.CreateTransformed(verticalOffsetTrf)).ToList();
                // and 3d Points
                Points3d = Points3d.Select(
                    point3d => Autodesk.Revit.DB.Point.Create(
                        verticalOffsetTrf.OfPoint(point3d.Coord),
                        ElementId.InvalidElementId,
                        Visibility.Visible,
                        point3d.Size)).ToList();

                // Keeps the instance transform consistent with the Z shift just baked into the 3D
                // curves and points, by composing with the inverse of the vertical offset. Both
                // sides must change together, or the 3D geometry ends up displaced by the offset
                // in Z.
                InstanceTrf = InstanceTrf.Multiply(verticalOffsetTrf.Inverse);

            }  // end using

        }

        internal static AecAlignment GetScaledAlignment(string JSON)
        {
            // Null and empty JSON are both rejected with ArgumentNullException.
            if (string.IsNullOrEmpty(JSON))
            {
                throw new ArgumentNullException(nameof(JSON));
            }
            // Create the alignment and scale it by its stored scale factor.
            AecAlignment alignment = InfraMapper.FromInfraJSON(JSON, out double scaleFactor, out string _);
            if (alignment == null)
            {
                throw new InvalidOperationException("Internal error getting alignment.");
            }
            // Applies the stored scale first, then the conversion from metres to feet. Both scales
            // multiply together, so this assumes the JSON geometry is in metres.
            if (scaleFactor != 1.0)
            {
                alignment.Scale(scaleFactor);
            }
            double scaleFactorFromMetersToFeet = UnitUtils.Convert(1.0, UnitTypeId.Meters, UnitTypeId.Feet);
            // ...and scaling conversion to Feet...

            if (scaleFactorFromMetersToFeet != 1.0)
            {
                alignment.Scale(scaleFactorFromMetersToFeet);
            }
            return alignment;

        }
    }
}
