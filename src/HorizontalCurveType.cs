namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// The kind of a horizontal curve of an alignment.
    /// </summary>
    public enum HorizontalCurveType
    {
        /// <summary>
        /// No curve, for example beyond an end of the alignment.
        /// </summary>
        Unknown,

        /// <summary>
        /// A straight line.
        /// </summary>
        Line,

        /// <summary>
        /// A circular arc.
        /// </summary>
        Arc,

        /// <summary>
        /// A spiral, whose curvature changes along it.
        /// </summary>
        Spiral
    }
}
