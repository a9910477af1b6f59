// A small working replacement of the alignment engine, written for this project.

namespace Aec.AlignmentCLR
{
    /// <summary>
    /// Result of an engine call.
    /// </summary>
    public enum StatusCode
    {
        /// <summary>The call succeeded.</summary>
        Ok,
        /// <summary>An argument was missing or not usable.</summary>
        InvalidInput,
        /// <summary>A distance or station lies off the alignment.</summary>
        OutOfRange,
        /// <summary>An equal (or too close) entry is already present.</summary>
        AlreadyExists
    }

    /// <summary>
    /// Kind of a plan element.
    /// </summary>
    public enum HCurveType
    {
        /// <summary>No element.</summary>
        kNull = 0,
        /// <summary>Second name of <see cref="kNull"/>, used at the alignment's ends.</summary>
        Invalid = kNull,
        /// <summary>A straight.</summary>
        kLine,
        /// <summary>A circular arc.</summary>
        kArc,
        /// <summary>A clothoid (curvature linear in length).</summary>
        kSpiral
    }

    /// <summary>
    /// A 2D vector, filled in place by the engine.
    /// </summary>
    public class Vec2d
    {
        /// <summary>First coordinate.</summary>
        public double X { get; set; }

        /// <summary>Second coordinate.</summary>
        public double Y { get; set; }
    }

    /// <summary>
    /// A 3D vector, filled in place by the engine.
    /// </summary>
    public class Vec3d
    {
        /// <summary>First coordinate.</summary>
        public double X { get; set; }

        /// <summary>Second coordinate.</summary>
        public double Y { get; set; }

        /// <summary>Third coordinate.</summary>
        public double Z { get; set; }
    }
}
