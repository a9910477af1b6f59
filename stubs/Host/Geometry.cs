// Stand-in for the host application's API, written for this project: points, vectors, transforms
// and the geometry objects that direct shapes hold.
using System;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A point or vector in model space; equal coordinates are equal values.
    /// </summary>
    public class XYZ
    {
        /// <summary>
        /// Creates the point.
        /// </summary>
        public XYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        /// <summary>The X coordinate.</summary>
        public double X { get; }

        /// <summary>The Y coordinate.</summary>
        public double Y { get; }

        /// <summary>The Z coordinate.</summary>
        public double Z { get; }

        /// <summary>
        /// The vector scaled to length 1; the zero vector stays as it is.
        /// </summary>
        public XYZ Normalize()
        {
            double length = Math.Sqrt(DotProduct(this));
            return length == 0.0 ? this : Multiply(1.0 / length);
        }

        internal XYZ Add(XYZ other)
        {
            return new XYZ(X + other.X, Y + other.Y, Z + other.Z);
        }

        internal XYZ Multiply(double factor)
        {
            return new XYZ(X * factor, Y * factor, Z * factor);
        }

        internal double DotProduct(XYZ other)
        {
            return X * other.X + Y * other.Y + Z * other.Z;
        }

        internal XYZ CrossProduct(XYZ other)
        {
            return new XYZ(Y * other.Z - Z * other.Y, Z * other.X - X * other.Z, X * other.Y - Y * other.X);
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is XYZ other && other.X == X && other.Y == Y && other.Z == Z;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return HashCode.Combine(X, Y, Z);
        }
    }

    /// <summary>
    /// A transform: a basis and an origin.
    /// </summary>
    public class Transform
    {
        private Transform()
        {
        }

        /// <summary>
        /// A copy of the transform.
        /// </summary>
        public Transform(Transform source)
        {
            BasisX = source.BasisX;
            BasisY = source.BasisY;
            BasisZ = source.BasisZ;
            Origin = source.Origin;
        }

        /// <summary>
        /// A new identity transform.
        /// </summary>
        public static Transform Identity
        {
            get
            {
                return new Transform() { BasisX = new XYZ(1, 0, 0), BasisY = new XYZ(0, 1, 0), BasisZ = new XYZ(0, 0, 1), Origin = new XYZ(0, 0, 0) };
            }
        }

        /// <summary>The image of the X axis.</summary>
        public XYZ BasisX { get; set; }

        /// <summary>The image of the Y axis.</summary>
        public XYZ BasisY { get; set; }

        /// <summary>The image of the Z axis.</summary>
        public XYZ BasisZ { get; set; }

        /// <summary>The image of the origin.</summary>
        public XYZ Origin { get; set; }

        /// <summary>
        /// The inverse transform.
        /// </summary>
        public Transform Inverse
        {
            get
            {
                double determinant = BasisX.DotProduct(BasisY.CrossProduct(BasisZ));
                XYZ row0 = BasisY.CrossProduct(BasisZ).Multiply(1.0 / determinant);
                XYZ row1 = BasisZ.CrossProduct(BasisX).Multiply(1.0 / determinant);
                XYZ row2 = BasisX.CrossProduct(BasisY).Multiply(1.0 / determinant);
                Transform inverse = new Transform()
                {
                    BasisX = new XYZ(row0.X, row1.X, row2.X),
                    BasisY = new XYZ(row0.Y, row1.Y, row2.Y),
                    BasisZ = new XYZ(row0.Z, row1.Z, row2.Z),
                };
                inverse.Origin = inverse.OfVector(Origin).Multiply(-1.0);
                return inverse;
            }
        }

        /// <summary>
        /// The image of the point.
        /// </summary>
        public XYZ OfPoint(XYZ point)
        {
            return Origin.Add(OfVector(point));
        }

        /// <summary>
        /// This transform applied after the other one.
        /// </summary>
        public Transform Multiply(Transform right)
        {
            return new Transform() { BasisX = OfVector(right.BasisX), BasisY = OfVector(right.BasisY), BasisZ = OfVector(right.BasisZ), Origin = OfPoint(right.Origin) };
        }

        private XYZ OfVector(XYZ vector)
        {
            return BasisX.Multiply(vector.X).Add(BasisY.Multiply(vector.Y)).Add(BasisZ.Multiply(vector.Z));
        }
    }

    /// <summary>
    /// A geometry object held by a direct shape.
    /// </summary>
    public abstract class GeometryObject
    {
        internal abstract GeometryObject Transformed(Transform transform);
    }

    /// <summary>
    /// A curve.
    /// </summary>
    public abstract class Curve : GeometryObject
    {
        /// <summary>
        /// A copy of the curve moved by the transform.
        /// </summary>
        public Curve CreateTransformed(Transform transform)
        {
            return (Curve)Transformed(transform);
        }
    }

    /// <summary>
    /// A straight line between two points.
    /// </summary>
    public class Line : Curve
    {
        private readonly XYZ start;
        private readonly XYZ end;

        private Line(XYZ start, XYZ end)
        {
            this.start = start;
            this.end = end;
        }

        /// <summary>
        /// The line between two points; refuses points that coincide.
        /// </summary>
        public static Line CreateBound(XYZ endpoint1, XYZ endpoint2)
        {
            XYZ difference = endpoint2.Add(endpoint1.Multiply(-1.0));
            if (difference.DotProduct(difference) < 1.0e-18)
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The end points coincide.", nameof(endpoint2));
            }
            return new Line(endpoint1, endpoint2);
        }

        /// <summary>
        /// The start (0) or the end (1).
        /// </summary>
        public XYZ GetEndPoint(int index)
        {
            return index == 0 ? start : end;
        }

        internal override GeometryObject Transformed(Transform transform)
        {
            return new Line(transform.OfPoint(start), transform.OfPoint(end));
        }
    }

    /// <summary>
    /// Whether a geometry object is shown.
    /// </summary>
    public enum Visibility
    {
        /// <summary>Shown.</summary>
        Visible
    }

    /// <summary>
    /// A point marker with a display size.
    /// </summary>
    public class Point : GeometryObject
    {
        private Point(XYZ coord, int size)
        {
            Coord = coord;
            Size = size;
        }

        /// <summary>The position.</summary>
        public XYZ Coord { get; }

        /// <summary>The display size.</summary>
        public int Size { get; }

        /// <summary>
        /// Creates a point marker.
        /// </summary>
        public static Point Create(XYZ coord, ElementId graphicsStyleId, Visibility visibility, int size)
        {
            return new Point(coord, size);
        }

        internal override GeometryObject Transformed(Transform transform)
        {
            return new Point(transform.OfPoint(Coord), Size);
        }
    }
}
