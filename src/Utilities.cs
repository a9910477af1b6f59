using System.Diagnostics;
using Aec.AlignmentCLR;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// Helpers shared by the alignment classes.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Alignments live in project documents only; null and family documents are not supported.
        /// </summary>
        internal static bool IsSupportedDocument(Document document)
        {
            return document != null && !document.IsFamilyDocument;
        }

        /// <summary>
        /// Collects the alignment elements of the document, or of the view when an id is given.
        /// </summary>
        internal static FilteredElementCollector AlignmentFilter(Document document, ElementId viewId)
        {
            FilteredElementCollector collector = viewId == null
                ? new FilteredElementCollector(document)
                : new FilteredElementCollector(document, viewId);
            // Each alignment's DirectShapeType has the alignments category too, and
            // Alignment.Get(Element) throws on it, so only DirectShape instances are kept.
            return collector.OfCategory(BuiltInCategory.OST_Alignments).OfClass(typeof(DirectShape));
        }

        /// <summary>
        /// The start station of the alignment stored on the element.
        /// </summary>
        internal static double GetAlignmentStartStation(Element element)
        {
            return GetStationAtDistance(element, 0.0);
        }

        /// <summary>
        /// The end station of the alignment stored on the element.
        /// </summary>
        internal static double GetAlignmentEndStation(Element element)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(element));
            return alignment.GetStationAtDistance(alignment.Length);
        }

        /// <summary>
        /// The distance from the start of the element's alignment to the station.
        /// </summary>
        internal static double GetDistanceAtStation(Element element, double station)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(element));
            return alignment.GetDistanceAtStation(station);
        }

        /// <summary>
        /// The station at the distance from the start of the element's alignment.
        /// </summary>
        internal static double GetStationAtDistance(Element element, double distance)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(element));
            return alignment.GetStationAtDistance(distance);
        }

        /// <summary>
        /// The unit the document shows stations in.
        /// </summary>
        internal static ForgeTypeId GetStationingUnitsType(Document document)
        {
            return document.GetUnits().GetFormatOptions(SpecTypeId.Stationing).GetUnitTypeId();
        }

        /// <summary>
        /// True when the alignment engine reports success.
        /// </summary>
        internal static bool Succeeded(StatusCode status)
        {
            return status == StatusCode.Ok;
        }

        /// <summary>
        /// True when the alignment engine reports success; a failure is traced with the step.
        /// </summary>
        internal static bool Succeeded(StatusCode status, string step)
        {
            if (!Succeeded(status))
            {
                Trace.WriteLine($"Alignment engine failed with {status} in {step}.");
                return false;
            }
            return true;
        }
    }
}
