using System;
using Aec.AlignmentCLR;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// The outcome of an alignment service call.
    /// </summary>
    internal enum AlignmentServiceStatus
    {
        Successful,
        StationOffAlignment,
        Failed
    }

    /// <summary>
    /// Values of an alignment at model points and stations. The alignment's geometry is placed in
    /// the model by the project location's transform, so points go through it both ways.
    /// </summary>
    internal static class AlignmentServer
    {
        /// <summary>
        /// The closest point of the alignment to a model point, its station, and the plan distance
        /// between the two.
        /// </summary>
        internal static AlignmentServiceStatus ValuesByPoint(Alignment3d alignment, Document document, XYZ point,
            out double offset, out XYZ pointOnAlignment, out double station)
        {
            offset = 0.0;
            pointOnAlignment = null;
            station = 0.0;
            Transform locationTransform = document.ActiveProjectLocation.GetTotalTransform();
            XYZ alignmentPoint = locationTransform.Inverse.OfPoint(point);
            Vec3d closest = new Vec3d();
            StatusCode sc = alignment.GetDistanceAtPoint(new Vec2d() { X = alignmentPoint.X, Y = alignmentPoint.Y }, out double distance, closest, null);
            if (!Utilities.Succeeded(sc, "AlignmentServer.ValuesByPoint"))
            {
                return AlignmentServiceStatus.Failed;
            }
            offset = Math.Sqrt(Math.Pow(alignmentPoint.X - closest.X, 2) + Math.Pow(alignmentPoint.Y - closest.Y, 2));
            pointOnAlignment = locationTransform.OfPoint(new XYZ(closest.X, closest.Y, closest.Z));
            station = alignment.GetStationAtDistance(distance);
            return AlignmentServiceStatus.Successful;
        }

        /// <summary>
        /// The model point at a station and its distance from the alignment's start.
        /// </summary>
        internal static AlignmentServiceStatus ValuesByStation(Alignment3d alignment, Document document, double station,
            out XYZ point, out double distance)
        {
            point = null;
            distance = alignment.GetDistanceAtStation(station);
            Vec3d position = new Vec3d();
            StatusCode sc = alignment.GetPointAtDistance(distance, position, null);
            if (!Utilities.Succeeded(sc, "AlignmentServer.ValuesByStation"))
            {
                return AlignmentServiceStatus.StationOffAlignment;
            }
            point = document.ActiveProjectLocation.GetTotalTransform().OfPoint(new XYZ(position.X, position.Y, position.Z));
            return AlignmentServiceStatus.Successful;
        }
    }
}
