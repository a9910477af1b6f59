// The start: the library's callers of CreateAlignment are not in this repository, so this does
// their part on a new document and prints what the public calls give. Lengths are in feet.
using System;
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Infrastructure;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Example
{
    /// <summary>
    /// Creates an alignment from the JSON file named on the command line, else from the sample.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            // Takes the JSON path from the first argument if there is one, otherwise reads
            // alignment.json next to the executable, so running with no arguments uses the bundled
            // sample.
            string json = File.ReadAllText(args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "alignment.json"));
            Document document = new Document();
            AlignmentData data = new AlignmentData() { JSON = json };
            // The scaled alignment exists only to read its total plan length; the using block
            // disposes of it before the element is created, and that length becomes the displayed
            // end distance.
            using (var scaled = RevitAlignmentData.GetScaledAlignment(json))
            {
                data.DisplayedEndDistance = scaled.Length;
            }
            Alignment alignment = Alignment.CreateAlignment(document, data);

            Console.WriteLine($"Alignments in the document: {Alignment.GetAlignments(document).Count}; found by its GUID: {Alignment.Get(document, alignment.GUID) != null}");
            Console.WriteLine($"{alignment.Name} ({alignment.Description}), GUID {alignment.GUID}");
            Console.WriteLine($"Stations {alignment.StartStation:F3} to {alignment.EndStation:F3}, displayed {alignment.DisplayedStartStation:F3} to {alignment.DisplayedEndStation:F3}");
            foreach (HorizontalCurveEndpoint endpoint in alignment.GetDisplayedHorizontalCurveEndpoints())
            {
                Console.WriteLine($"Curve end at station {endpoint.Station:F3}: {endpoint.PreviousCurveType} -> {endpoint.NextCurveType}");
            }
            // The bound is inclusive, so five stations are sampled: start, three quarter points
            // and end. For example, displayed stations 100 to 500 give 100, 200, 300, 400 and 500.
            for (int quarter = 0; quarter <= 4; quarter++)
            {
                double station = alignment.DisplayedStartStation + quarter * (alignment.DisplayedEndStation - alignment.DisplayedStartStation) / 4;
                Console.WriteLine($"Station {station:F3}: point {Show(alignment.GetPointAtStation(station))}, {alignment.GetDistance(alignment.DisplayedStartStation, station):F3} from the start");
                Console.WriteLine($"  horizontal tangent {Show(alignment.GetHCurveTangentAtStation(station))}, normal {Show(alignment.GetHCurveNormalAtStation(station))}");
                // Only Revit's InvalidOperationException, aliased in the usings, is read as "no
                // vertical profile". Any other exception still ends the program.
                try
                {
                    Console.WriteLine($"  vertical tangent {Show(alignment.GetVCurveTangentAtStation(station))}, normal {Show(alignment.GetVCurveNormalAtStation(station))}");
                }
                catch (InvalidOperationException)
                {
                    Console.WriteLine("  no vertical profile");
                }
            }
            // Sampling the middle of the displayed range keeps the test point away from both ends.
            double middle = (alignment.DisplayedStartStation + alignment.DisplayedEndStation) / 2;
            XYZ onAlignment = alignment.GetPointAtStation(middle);
            XYZ normal = alignment.GetHCurveNormalAtStation(middle);
            // Moves 10 along the horizontal normal and raises the point by 5, so the
            // closest-station query gets a point that lies off the alignment both in plan and in
            // height.
            XYZ beside = new XYZ(onAlignment.X + 10 * normal.X, onAlignment.Y + 10 * normal.Y, onAlignment.Z + 5);
            Console.WriteLine($"Closest to {Show(beside)}: station {alignment.GetClosestStation(beside):F3}, point {Show(alignment.GetClosestPoint(beside))}");
        }

        /// <summary>
        /// Three decimals match the station formatting used in the other output lines.
        /// </summary>
        private static string Show(XYZ xyz)
        {
            return $"({xyz.X:F3}, {xyz.Y:F3}, {xyz.Z:F3})";
        }
    }
}
