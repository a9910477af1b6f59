// A small working replacement of the alignment engine, written for this project.
using System;

namespace Aec.AlignmentCLR
{
    /// <summary>
    /// A 3D alignment: plan geometry, optional vertical profile and stationing.
    /// </summary>
    public class Alignment3d : IDisposable
    {
        private const double Tolerance = 1e-6;
        private double startStation;

        internal Alignment3d(string name, string description, string guid, double startStation, HorizontalGeometry horizontal, VerticalProfile vertical)
        {
            Name = name;
            Description = description;
            GUID = guid;
            this.startStation = startStation;
            Horizontal = horizontal;
            Vertical = vertical;
        }

        /// <summary>
        /// Name, as given.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Description, as given (empty when absent).
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Identifier, as given.
        /// </summary>
        public string GUID { get; }

        /// <summary>
        /// Total plan length.
        /// </summary>
        public double Length
        {
            get { return Horizontal.Length; }
        }

        /// <summary>
        /// The plan geometry.
        /// </summary>
        public HorizontalGeometry Horizontal { get; }

        /// <summary>
        /// The vertical profile; null when there is none.
        /// </summary>
        public VerticalProfile Vertical { get; }

        /// <summary>
        /// Multiplies every length, coordinate, radius, elevation and the start station by the factor; grades stay.
        /// </summary>
        public void Scale(double factor)
        {
            startStation *= factor;
            Horizontal.Scale(factor);
            if (Vertical != null)
            {
                Vertical.Scale(factor);
            }
        }

        /// <summary>
        /// Distance along the alignment of a station.
        /// </summary>
        public double GetDistanceAtStation(double station)
        {
            return station - startStation;
        }

        /// <summary>
        /// Station of a distance along the alignment.
        /// </summary>
        public double GetStationAtDistance(double distance)
        {
            return startStation + distance;
        }

        /// <summary>
        /// Position (x, y, elevation) and, unless null, unit 3D tangent at a distance.
        /// </summary>
        public StatusCode GetPointAtDistance(double distance, Vec3d position, Vec3d tangent)
        {
            if (distance < -Tolerance || distance > Length + Tolerance)
            {
                return StatusCode.OutOfRange;
            }
            distance = Math.Min(Length, Math.Max(0.0, distance));
            Horizontal.Evaluate(distance, out double x, out double y, out double heading);
            ElevationAt(distance, out double z, out double grade);
            position.X = x;
            position.Y = y;
            position.Z = z;
            if (tangent != null)
            {
                double norm = Math.Sqrt(1.0 + grade * grade);
                tangent.X = Math.Cos(heading) / norm;
                tangent.Y = Math.Sin(heading) / norm;
                tangent.Z = grade / norm;
            }
            return StatusCode.Ok;
        }

        /// <summary>
        /// Distance of the closest plan point to the given point, and that point with its elevation.
        /// The extra arguments stand for outputs this replacement does not give; they are ignored.
        /// </summary>
        public StatusCode GetDistanceAtPoint(Vec2d point, out double distance, Vec3d pointOnAlignment, params object[] unused)
        {
            distance = Horizontal.Project(point.X, point.Y, out double x, out double y);
            if (pointOnAlignment != null)
            {
                ElevationAt(distance, out double z, out double grade);
                pointOnAlignment.X = x;
                pointOnAlignment.Y = y;
                pointOnAlignment.Z = z;
            }
            return StatusCode.Ok;
        }

        /// <summary>
        /// Plan perpendicular to the left of a tangent: (-Y, X, 0).
        /// </summary>
        public static Vec3d GetPerpendicular(Vec3d tangent)
        {
            return new Vec3d { X = -tangent.Y, Y = tangent.X, Z = 0.0 };
        }

        /// <summary>
        /// Nothing to release.
        /// </summary>
        public void Dispose()
        {
        }

        private void ElevationAt(double distance, out double elevation, out double grade)
        {
            elevation = 0.0;
            grade = 0.0;
            if (Vertical != null)
            {
                Vertical.Evaluate(distance, out elevation, out grade);
            }
        }
    }
}
