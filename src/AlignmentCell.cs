using System;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// The parameters an alignment element shows: name, description and displayed stations.
    /// </summary>
    internal static class AlignmentCell
    {
        /// <summary>
        /// The keys of the alignment's parameters.
        /// </summary>
        internal static class CellParam
        {
            internal static readonly Guid Name = new Guid("64c23c35-021c-41bf-ab92-2ebf83a2f2d4");
            internal static readonly Guid Description = new Guid("57a58578-c9b3-4752-acbb-38f6f322ab7d");
            internal static readonly Guid DisplayedStartStation = new Guid("5da9870d-01e3-4625-baaa-90204f84b1a5");
            internal static readonly Guid DisplayedEndStation = new Guid("d85345d1-4dac-49f4-b8d7-8d64ef4f0802");
        }

        /// <summary>
        /// Gives the element the alignment's parameters.
        /// </summary>
        internal static void AttachCell(Element element)
        {
            element.AddParameter(CellParam.Name);
            element.AddParameter(CellParam.Description);
            element.AddParameter(CellParam.DisplayedStartStation);
            element.AddParameter(CellParam.DisplayedEndStation);
        }

        /// <summary>
        /// Sets the name.
        /// </summary>
        internal static void SetName(Element element, string name)
        {
            element.get_Parameter(CellParam.Name).Set(name);
        }

        /// <summary>
        /// Sets the description.
        /// </summary>
        internal static void SetDescription(Element element, string description)
        {
            element.get_Parameter(CellParam.Description).Set(description);
        }

        /// <summary>
        /// Sets the first station shown.
        /// </summary>
        internal static void SetDisplayedStartStation(Element element, double station)
        {
            element.get_Parameter(CellParam.DisplayedStartStation).Set(station);
        }

        /// <summary>
        /// Sets the last station shown.
        /// </summary>
        internal static void SetDisplayedEndStation(Element element, double station)
        {
            element.get_Parameter(CellParam.DisplayedEndStation).Set(station);
        }
    }
}
