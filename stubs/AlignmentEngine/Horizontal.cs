// A small working replacement of the alignment engine, written for this project.
using System;
using System.Collections.Generic;

namespace Aec.AlignmentCLR
{
    /// <summary>
    /// One plan element: heading a(s) = a0 + k0 s + (k1 - k0) s^2 / (2L) for local length s.
    /// </summary>
    public class HCurve
    {
        private static readonly double[] GaussNodes = { 0.0, -0.5384693101056831, 0.5384693101056831, -0.9061798459386640, 0.9061798459386640 };
        private static readonly double[] GaussWeights = { 0.5688888888888889, 0.4786286704993665, 0.4786286704993665, 0.2369268850561891, 0.2369268850561891 };

        internal double StartDistance;
        internal double Length;
        internal double X0;
        internal double Y0;
        internal double A0;
        internal double K0;
        internal double K1;

        internal HCurve(HCurveType type, double startDistance, double length, double x0, double y0, double a0, double k0, double k1)
        {
            HCurveType = type;
            StartDistance = startDistance;
            Length = length;
            X0 = x0;
            Y0 = y0;
            A0 = a0;
            K0 = k0;
            K1 = k1;
        }

        /// <summary>
        /// Kind of the element: kLine, kArc or kSpiral.
        /// </summary>
        public HCurveType HCurveType { get; }

        /// <summary>
        /// Plan start point (a fresh object).
        /// </summary>
        public Vec2d StartPoint
        {
            get { return new Vec2d { X = X0, Y = Y0 }; }
        }

        /// <summary>
        /// Plan end point (a fresh object).
        /// </summary>
        public Vec2d EndPoint
        {
            get
            {
                PointAt(Length, out double x, out double y);
                return new Vec2d { X = x, Y = y };
            }
        }

        internal double EndDistance
        {
            get { return StartDistance + Length; }
        }

        internal double HeadingAt(double s)
        {
            return A0 + K0 * s + (K1 - K0) * s * s / (2.0 * Length);
        }

        internal double CurvatureAt(double s)
        {
            return K0 + (K1 - K0) * s / Length;
        }

        internal void PointAt(double s, out double x, out double y)
        {
            Offset(0.0, s, out double dx, out double dy);
            x = X0 + dx;
            y = Y0 + dy;
        }

        internal void Scale(double f)
        {
            StartDistance *= f;
            Length *= f;
            X0 *= f;
            Y0 *= f;
            K0 /= f;
            K1 /= f;
        }

        /// <summary>
        /// Plan displacement from local length a to local length b.
        /// </summary>
        private void Offset(double a, double b, out double dx, out double dy)
        {
            double h = b - a;
            if (K0 == K1)
            {
                // Constant curvature: chord of length h sinc(k h / 2) along the mean heading.
                double half = 0.5 * K0 * h;
                double chord = Math.Abs(half) < 1e-8 ? h : 2.0 * Math.Sin(half) / K0;
                double mean = HeadingAt(a) + half;
                dx = chord * Math.Cos(mean);
                dy = chord * Math.Sin(mean);
                return;
            }
            double turn = Math.Max(Math.Abs(CurvatureAt(a)), Math.Abs(CurvatureAt(b))) * Math.Abs(h);
            int panels = 1 + (int)(turn / 0.25);
            double width = h / panels;
            dx = 0.0;
            dy = 0.0;
            for (int p = 0; p < panels; p++)
            {
                double mid = a + (p + 0.5) * width;
                for (int i = 0; i < GaussNodes.Length; i++)
                {
                    double heading = HeadingAt(mid + 0.5 * width * GaussNodes[i]);
                    dx += GaussWeights[i] * Math.Cos(heading);
                    dy += GaussWeights[i] * Math.Sin(heading);
                }
            }
            dx *= 0.5 * width;
            dy *= 0.5 * width;
        }

        /// <summary>
        /// Local length of the element point closest to (px, py); returns the squared distance.
        /// </summary>
        internal double Project(double px, double py, out double bestS, out double bestX, out double bestY)
        {
            // Sample, keep the nearest sample, then safeguarded Newton on f(s) = (P(s) - p) . T(s).
            double turn = Math.Max(Math.Abs(K0), Math.Abs(K1)) * Length;
            int n = 4 + (int)(turn / 0.1);
            double step = Length / n;
            double x = X0;
            double y = Y0;
            int best = 0;
            double bestD2 = double.MaxValue;
            bestX = x;
            bestY = y;
            for (int i = 0; i <= n; i++)
            {
                if (i > 0)
                {
                    Offset((i - 1) * step, i * step, out double dx, out double dy);
                    x += dx;
                    y += dy;
                }
                double d2 = (x - px) * (x - px) + (y - py) * (y - py);
                if (d2 < bestD2)
                {
                    bestD2 = d2;
                    best = i;
                    bestX = x;
                    bestY = y;
                }
            }
            double refS = best * step;
            double refX = bestX;
            double refY = bestY;
            double lo = Math.Max(0.0, refS - step);
            double hi = Math.Min(Length, refS + step);
            double s = refS;
            for (int iter = 0; iter < 100; iter++)
            {
                Offset(refS, s, out double ox, out double oy);
                double ex = refX + ox - px;
                double ey = refY + oy - py;
                double a = HeadingAt(s);
                double c = Math.Cos(a);
                double sn = Math.Sin(a);
                double f = ex * c + ey * sn;
                double fp = 1.0 + CurvatureAt(s) * (ey * c - ex * sn);
                if (f > 0.0)
                {
                    hi = s;
                }
                else
                {
                    lo = s;
                }
                double next = fp > 0.0 ? s - f / fp : double.NaN;
                if (!(next >= lo && next <= hi))
                {
                    next = 0.5 * (lo + hi);
                }
                bool done = Math.Abs(next - s) <= 1e-14 * (1.0 + Length) || f == 0.0;
                s = next;
                if (done)
                {
                    break;
                }
            }
            Offset(refS, s, out double fx, out double fy);
            bestS = s;
            bestX = refX + fx;
            bestY = refY + fy;
            return (bestX - px) * (bestX - px) + (bestY - py) * (bestY - py);
        }
    }

    /// <summary>
    /// The plan (horizontal) geometry of an alignment: a chain of elements.
    /// </summary>
    public class HorizontalGeometry
    {
        private readonly List<HCurve> curves;

        internal HorizontalGeometry(List<HCurve> curves)
        {
            this.curves = curves;
        }

        internal double Length
        {
            get { return curves[curves.Count - 1].EndDistance; }
        }

        /// <summary>
        /// The elements whose distance range touches [startDistance, endDistance], in order.
        /// </summary>
        public List<HCurve> GetCurves(double startDistance, double endDistance)
        {
            List<HCurve> result = new List<HCurve>();
            foreach (HCurve c in curves)
            {
                if (c.EndDistance >= startDistance - 1e-6 && c.StartDistance <= endDistance + 1e-6)
                {
                    result.Add(c);
                }
            }
            return result;
        }

        /// <summary>
        /// The plan point at each distance, in the same order.
        /// </summary>
        public List<Vec2d> getPath(List<double> distances)
        {
            List<Vec2d> result = new List<Vec2d>();
            foreach (double d in distances)
            {
                Evaluate(d, out double x, out double y, out double a);
                result.Add(new Vec2d { X = x, Y = y });
            }
            return result;
        }

        /// <summary>
        /// Plan point and heading at a distance; beyond the ends the end elements' formulas continue.
        /// </summary>
        internal void Evaluate(double distance, out double x, out double y, out double heading)
        {
            HCurve c = curves[curves.Count - 1];
            foreach (HCurve candidate in curves)
            {
                if (distance <= candidate.EndDistance)
                {
                    c = candidate;
                    break;
                }
            }
            double s = distance - c.StartDistance;
            c.PointAt(s, out x, out y);
            heading = c.HeadingAt(s);
        }

        /// <summary>
        /// Distance of the plan point closest to (px, py), and that point.
        /// </summary>
        internal double Project(double px, double py, out double x, out double y)
        {
            double bestD2 = double.MaxValue;
            double distance = 0.0;
            x = 0.0;
            y = 0.0;
            foreach (HCurve c in curves)
            {
                double d2 = c.Project(px, py, out double s, out double cx, out double cy);
                if (d2 < bestD2)
                {
                    bestD2 = d2;
                    distance = c.StartDistance + s;
                    x = cx;
                    y = cy;
                }
            }
            return distance;
        }

        internal void Scale(double f)
        {
            foreach (HCurve c in curves)
            {
                c.Scale(f);
            }
        }
    }
}
