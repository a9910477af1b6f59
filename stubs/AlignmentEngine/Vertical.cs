// A small working replacement of the alignment engine, written for this project.
using System;
using System.Collections.Generic;

namespace Aec.AlignmentCLR
{
    /// <summary>
    /// One profile element: z(x) = z0 + g0 x + (g1 - g0) x^2 / (2L) for local distance x.
    /// </summary>
    public class VCurve
    {
        private const double Tolerance = 1e-6;

        internal double StartDistance;
        internal double Length;
        internal double StartElevation;
        internal double StartGrade;
        internal double EndGrade;

        /// <summary>
        /// Creates an empty element, to be filled by <see cref="VerticalProfile.GetCurveAtDistance"/>.
        /// </summary>
        public VCurve()
        {
        }

        internal VCurve(double startDistance, double length, double startElevation, double startGrade, double endGrade)
        {
            StartDistance = startDistance;
            Length = length;
            StartElevation = startElevation;
            StartGrade = startGrade;
            EndGrade = endGrade;
        }

        internal double EndDistance
        {
            get { return StartDistance + Length; }
        }

        internal double ElevationAt(double x)
        {
            return StartElevation + StartGrade * x + (EndGrade - StartGrade) * x * x / (2.0 * Length);
        }

        internal double GradeAt(double x)
        {
            return StartGrade + (EndGrade - StartGrade) * x / Length;
        }

        internal void CopyFrom(VCurve other)
        {
            StartDistance = other.StartDistance;
            Length = other.Length;
            StartElevation = other.StartElevation;
            StartGrade = other.StartGrade;
            EndGrade = other.EndGrade;
        }

        internal void Scale(double f)
        {
            StartDistance *= f;
            Length *= f;
            StartElevation *= f;
        }

        /// <summary>
        /// Parameter (0..1) of the point (distance, elevation) on this element; false when it is not on it.
        /// </summary>
        public bool GetParamAtPoint(Vec2d point, ref double param)
        {
            double x = point.X - StartDistance;
            if (x < -Tolerance || x > Length + Tolerance || Math.Abs(ElevationAt(x) - point.Y) > Tolerance)
            {
                return false;
            }
            param = Math.Min(1.0, Math.Max(0.0, x / Length));
            return true;
        }

        /// <summary>
        /// Tangent (1, grade) at the parameter, in the distance-elevation plane.
        /// </summary>
        public bool GetTangent(double param, Vec2d tangent)
        {
            tangent.X = 1.0;
            tangent.Y = GradeAt(param * Length);
            return true;
        }

        /// <summary>
        /// Normal (-grade, 1) at the parameter: the tangent turned left.
        /// </summary>
        public bool GetNormal(double param, Vec2d normal)
        {
            normal.X = -GradeAt(param * Length);
            normal.Y = 1.0;
            return true;
        }
    }

    /// <summary>
    /// The vertical profile of an alignment: a chain of grades and parabolas.
    /// </summary>
    public class VerticalProfile
    {
        private readonly List<VCurve> curves;

        internal VerticalProfile(List<VCurve> curves)
        {
            this.curves = curves;
        }

        /// <summary>
        /// Fills the given element with the first one containing the distance; OutOfRange when off the profile.
        /// </summary>
        public StatusCode GetCurveAtDistance(double distance, VCurve curve)
        {
            foreach (VCurve c in curves)
            {
                if (distance >= c.StartDistance - 1e-6 && distance <= c.EndDistance + 1e-6)
                {
                    curve.CopyFrom(c);
                    return StatusCode.Ok;
                }
            }
            return StatusCode.OutOfRange;
        }

        /// <summary>
        /// Elevation and grade at a distance; beyond the ends the end elements' formulas continue.
        /// </summary>
        internal void Evaluate(double distance, out double elevation, out double grade)
        {
            VCurve c = curves[curves.Count - 1];
            foreach (VCurve candidate in curves)
            {
                if (distance <= candidate.EndDistance)
                {
                    c = candidate;
                    break;
                }
            }
            double x = distance - c.StartDistance;
            elevation = c.ElevationAt(x);
            grade = c.GradeAt(x);
        }

        internal void Scale(double f)
        {
            foreach (VCurve c in curves)
            {
                c.Scale(f);
            }
        }
    }
}
