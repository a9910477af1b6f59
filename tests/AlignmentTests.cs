/*
 * Exercises the alignment API end to end: each test builds a Document, creates an alignment from
 * the sample JSON through Create, then checks its geometry, stored data, lookups, station queries
 * or display markers against figures in feet. The sample text is read once and shared by every
 * test. LocatedDocument sets a rotated and shifted project location, and Located applies the same
 * mapping by hand to expected model points, so both sides of an assertion are in the same
 * coordinates. Marker counts are read from the alignment's DirectShapeType, reached through the
 * element's type id, and the kinds of marker are told apart by point size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Infrastructure;
using Xunit;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;

namespace Tests
{
    /// <summary>
    /// The jobs of the alignment API, through CreateAlignment as its callers use it. The sample
    /// (example/alignment.json) is 200 m long: a line, a spiral, an arc of radius 150 m, a spiral
    /// and a line, turning left by 0.4 rad. Figures are in feet, worked out by hand.
    /// </summary>
    public class AlignmentTests
    {
        /// <summary>
        /// 200 / 0.3048 = 656.168 ft; as the default displayed end, it shows the whole alignment.
        /// </summary>
        private const double Length = 200 / 0.3048; // 656.168
        private const double Middle = 100 / 0.3048; // 328.084: the middle of the arc
        /// <summary>
        /// Half of the 0.4 rad turn gives the 0.2 rad heading here; 38.878 ft = 11.85 m.
        /// </summary>
        private static readonly XYZ MiddlePoint = new XYZ(327.424, 10.174, 38.878); // heading 0.2 rad, 11.85 m up
        /// <summary>
        /// 36.089 ft = 11 m.
        /// </summary>
        private static readonly XYZ EndPoint = new XYZ(632.964, 128.308, 36.089);   // 11 m up
        /// <summary>
        /// This is read in the static initializer, so if the file is missing from the output
        /// directory the type fails to initialize and every test in the class fails.
        /// </summary>
        private static readonly string Sample = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "alignment.json"));

        /// <summary>
        /// A null json falls back to the sample. The start and end are displayed distances along
        /// the alignment in feet; the ReadAlignment test shows them being added to the start
        /// station.
        /// </summary>
        private static Alignment Create(Document document, string json = null, double start = 0.0, double end = Length)
        {
            AlignmentData data = new AlignmentData() { JSON = json ?? Sample, DisplayedStartDistance = start, DisplayedEndDistance = end };
            // Each call adds another alignment element to the document, and FindAlignments depends
            // on this when it creates two.
            return Alignment.CreateAlignment(document, data);
        }

        /// <summary>
        /// A document whose project location turns the alignment by 90 degrees and moves it by (1000, 2000).
        /// </summary>
        private static Document LocatedDocument()
        {
            Document document = new Document();
            // Transform.Identity builds a new transform on each read, so changing its bases here
            // leaves later identities untouched.
            Transform location = Transform.Identity;
            // These bases turn +X onto +Y and +Y onto -X, a 90 degree counter-clockwise rotation.
            location.BasisX = new XYZ(0, 1, 0);
            location.BasisY = new XYZ(-1, 0, 0);
            location.Origin = new XYZ(1000, 2000, 0);
            document.ActiveProjectLocation.SetTotalTransform(location);
            return document;
        }

        /// <summary>
        /// This is the same transform written out: (x, y, z) goes to (1000, 2000, 0) + x(0, 1, 0) +
        /// y(-1, 0, 0) = (1000 - y, 2000 + x, z). For example, (10, 0, 0) becomes (1000, 2010, 0).
        /// </summary>
        private static XYZ Located(XYZ point)
        {
            return new XYZ(1000 - point.Y, 2000 + point.X, point.Z);
        }

        private static bool Near(XYZ expected, XYZ actual)
        {
            // The per-axis tolerance is 0.001 ft, so expected figures rounded to three decimals
            // pass.
            return Math.Abs(expected.X - actual.X) < 1e-3 && Math.Abs(expected.Y - actual.Y) < 1e-3 && Math.Abs(expected.Z - actual.Z) < 1e-3;
        }

        private static void AssertXYZ(XYZ expected, XYZ actual)
        {
            Assert.True(Near(expected, actual), $"expected ({expected.X}, {expected.Y}, {expected.Z}), got ({actual.X}, {actual.Y}, {actual.Z})");
        }

        private static DirectShapeType TypeOf(Alignment alignment)
        {
            return (DirectShapeType)alignment.Element.Document.GetElement(alignment.Element.GetTypeId());
        }

        private static int CountMarkers(Alignment alignment, DirectShapeTargetViewType viewType, int size)
        {
            // The sizes 15, 6 and 10 tell start and end markers, major stations and curve ends
            // apart, as Markers_StartAndEndMajorStationsAndCurveEnds counts them.
            return TypeOf(alignment).GetShape(viewType).OfType<Point>().Count(point => point.Size == size);
        }

        [Fact]
        public void CreateAlignment_BuildsTheElementWithItsGeometryAtItsElevations()
        {
            Alignment alignment = Create(new Document());

            Assert.True(alignment.IsValid());
            List<Line> lines = ((DirectShape)alignment.Element).Shape.OfType<Line>().ToList();
            // 32.808 ft = 10 m, the elevation at the start. Contains is used because the order of
            // the lines is not asserted.
            Assert.Contains(lines, line => Near(new XYZ(0, 0, 32.808), line.GetEndPoint(0)));
            Assert.Contains(lines, line => Near(EndPoint, line.GetEndPoint(1)));
        }

        [Fact]
        public void UpdateAlignment_LeavesEqualDataAloneAndRebuildsOnNewRangeOrUnits()
        {
            Document document = new Document();
            Alignment alignment = Create(document);
            // JSON is compared without regard to case, so this is the same data: nothing changes.
            string renamed = Sample.Replace("Main Road", "MAIN ROAD");
            Alignment.UpdateAlignment(document, new AlignmentData() { JSON = renamed, DisplayedEndDistance = Length });
            Assert.Equal("Main Road", alignment.Name);

            // A new displayed start is enough for the data to count as different, so the alignment
            // is rebuilt and the name takes on the renamed case.
            Alignment.UpdateAlignment(document, new AlignmentData() { JSON = renamed, DisplayedStartDistance = 100, DisplayedEndDistance = Length });
            Assert.Equal("MAIN ROAD", alignment.Name);
            Assert.Equal(100, alignment.DisplayedStartStation, 1e-9);
            // Major stations every 100 ft strictly inside 100..656.168: 200 to 600.
            Assert.Equal(5, CountMarkers(alignment, DirectShapeTargetViewType.ElevationView, 6));

            Units units = document.GetUnits();
            // This switches stationing from feet to metres, so the step between major stations
            // becomes 100 m = 328.084 ft.
            units.SetFormatOptions(SpecTypeId.Stationing, new FormatOptions(UnitTypeId.Meters));
            document.SetUnits(units);
            Alignment.UpdateAlignment(document, new AlignmentData() { JSON = renamed, DisplayedStartDistance = 100, DisplayedEndDistance = Length });
            // Now every 100 m: only the one at 328.084 ft lies inside.
            Assert.Equal(1, CountMarkers(alignment, DirectShapeTargetViewType.ElevationView, 6));
        }

        [Fact]
        public void FindAlignments_InTheDocumentInAViewByGuidAndByElement()
        {
            Document document = new Document();
            Alignment first = Create(document);
            Guid otherGuid = new Guid("5e0f3f52-8d1c-4a5b-9a57-6f3b8a0c1d22");
            // Swapping the sample's GUID in the JSON gives the second alignment its own identity
            // in the same document.
            Alignment second = Create(document, Sample.Replace("0b6c3c1e-4f6f-4c43-9a53-1f4d2b8f2a10", otherGuid.ToString()));

            Assert.Equal(2, Alignment.GetAlignments(document).Count);
            Assert.Equal(second.Element.Id, Alignment.Get(document, otherGuid).Element.Id);
            Assert.Equal(first.Element.Id, Alignment.Get(first.Element).Element.Id);
            Assert.Null(Alignment.Get(document, Guid.NewGuid()));

            View view = new View(document);
            // The hidden alignment is left out of the view's list but still counts for the
            // document.
            view.HideElements(new List<ElementId>() { first.Element.Id });
            Assert.Equal(second.Element.Id, Assert.Single(Alignment.GetAlignments(view)).Element.Id);

            // The alignment's type shares its category but is no alignment.
            Assert.False(Alignment.IsValid(TypeOf(first)));
            // Get throws the host's ArgumentException for an element that is not an alignment.
            Assert.Throws<ArgumentException>(() => Alignment.Get(TypeOf(first)));
            Assert.True(first.IsValid());
            document.Delete(first.Element.Id);
            // After the delete, the same Alignment object reports itself invalid.
            Assert.False(first.IsValid());
        }

        [Fact]
        public void ReadAlignment_GivesItsDataAndStations()
        {
            // Start station 30.48 m = 100 ft; shown from 20 ft to 600 ft along it.
            Alignment alignment = Create(new Document(), Sample.Replace("\"StartStation\": 0.0", "\"StartStation\": 30.48"), 20, 600);

            Assert.Equal(new Guid("0b6c3c1e-4f6f-4c43-9a53-1f4d2b8f2a10"), alignment.GUID);
            Assert.Equal("Main Road", alignment.Name);
            Assert.Equal("Centre line", alignment.Description);
            // 30.48 m = 100 ft, so the displayed distances 20 and 600 become stations 120 and 700,
            // and the end station is 100 + 656.168.
            Assert.Equal(100, alignment.StartStation, 1e-9);
            Assert.Equal(100 + Length, alignment.EndStation, 1e-3);
            Assert.Equal(120, alignment.DisplayedStartStation, 1e-9);
            Assert.Equal(700, alignment.DisplayedEndStation, 1e-9);

            // A 2 m line, shorter than the 10 ft step that pulls an offset limit back onto it.
            string shortLine = "{ \"GUID\": \"" + Guid.NewGuid() + "\", \"Name\": \"Short\", \"Horizontal\": { \"StartPoint\": [0.0, 0.0], \"StartDirection\": 0.0, \"Curves\": [ { \"Type\": \"Line\", \"Length\": 2.0 } ] } }";
            AlignmentData data = new AlignmentData() { JSON = shortLine, DisplayedEndDistance = 2 / 0.3048, MaxDisplayedStartOffset = -3 };
            alignment = Alignment.CreateAlignment(new Document(), data);
            // The expected displayed start is the line's whole length, 2 / 0.3048 = 6.562 ft.
            Assert.Equal(2 / 0.3048, alignment.DisplayedStartStation, 1e-9);
        }

        [Fact]
        public void GetDisplayedHorizontalCurveEndpoints_GivesEachEndWithTheCurvesBesideIt()
        {
            IList<HorizontalCurveEndpoint> endpoints = Create(new Document()).GetDisplayedHorizontalCurveEndpoints();

            // These are the curve ends at 0, 60, 80, 120, 140 and 200 m. The 40 m arc turns 40/150
            // = 0.267 rad, and each 20 m spiral turns 20/300 = 0.067 rad, which adds up to the 0.4
            // rad total.
            Assert.Equal(new[] { 0, 196.850, 262.467, 393.701, 459.318, 656.168 }, endpoints.Select(endpoint => Math.Round(endpoint.Station, 3)));
            HorizontalCurveType[] kinds = { HorizontalCurveType.Unknown, HorizontalCurveType.Line, HorizontalCurveType.Spiral,
                HorizontalCurveType.Arc, HorizontalCurveType.Spiral, HorizontalCurveType.Line, HorizontalCurveType.Unknown };
            // kinds has seven entries: the six endpoints take their previous types from the first
            // six and their next types from the last six, so Unknown falls before the first end
            // and after the last.
            Assert.Equal(kinds.Take(6), endpoints.Select(endpoint => endpoint.PreviousCurveType));
            Assert.Equal(kinds.Skip(1), endpoints.Select(endpoint => endpoint.NextCurveType));
        }

        [Fact]
        public void GetDisplayedHorizontalCurveEndpoints_GivesStationsWhenTheStartStationIsNotZero()
        {
            // Start station 100 ft, shown from 20 ft to 600 ft: the ends at 0 and 656.168 ft are left out.
            Alignment alignment = Create(new Document(), Sample.Replace("\"StartStation\": 0.0", "\"StartStation\": 30.48"), 20, 600);

            // Each expected station is the previous test's value plus the 100 ft start station.
            // Only these four lie inside the displayed range of stations 120 to 700.
            Assert.Equal(new[] { 296.850, 362.467, 493.701, 559.318 },
                alignment.GetDisplayedHorizontalCurveEndpoints().Select(endpoint => Math.Round(endpoint.Station, 3)));
        }

        [Fact]
        public void GetClosestStationAndPoint_ProjectAModelPointThroughTheProjectLocation()
        {
            Alignment alignment = Create(LocatedDocument());
            // 10 ft to the left of the middle of the arc, and 5 ft above: its normal runs through the centre.
            XYZ beside = Located(new XYZ(MiddlePoint.X - 10 * Math.Sin(0.2), MiddlePoint.Y + 10 * Math.Cos(0.2), 5));

            // A point on the normal through the arc's middle projects back to station Middle, and
            // its 5 ft height has no effect on the result.
            Assert.Equal(Middle, alignment.GetClosestStation(beside), 1e-3);
            AssertXYZ(Located(MiddlePoint), alignment.GetClosestPoint(beside));
        }

        [Fact]
        public void GetPointAtStationAndDistance_ThroughTheProjectLocation()
        {
            Alignment alignment = Create(LocatedDocument());

            AssertXYZ(Located(MiddlePoint), alignment.GetPointAtStation(Middle));
            AssertXYZ(Located(EndPoint), alignment.GetPointAtStation(Length));
            // The distance is signed, to minus from: 100 - 400 = -300.
            Assert.Equal(-300, alignment.GetDistance(400, 100), 1e-9);
        }

        [Fact]
        public void HorizontalTangentAndNormal_FollowTheHeading()
        {
            Alignment alignment = Create(new Document());

            AssertXYZ(new XYZ(Math.Cos(0.2), Math.Sin(0.2), 0), alignment.GetHCurveTangentAtStation(Middle));
            // The normal is the tangent turned 90 degrees to the left.
            AssertXYZ(new XYZ(-Math.Sin(0.2), Math.Cos(0.2), 0), alignment.GetHCurveNormalAtStation(Middle));
        }

        [Fact]
        public void VerticalTangentAndNormal_FollowTheGrade()
        {
            Alignment alignment = Create(new Document());

            // The middle of the parabola from grade 0.02 to -0.01.
            AssertXYZ(new XYZ(1, 0.005, 0), alignment.GetVCurveTangentAtStation(Middle));
            // At the middle of the parabola the grade is the average (0.02 - 0.01) / 2 = 0.005.
            // The normal is that tangent turned a quarter turn, (-0.005, 1, 0).
            AssertXYZ(new XYZ(-0.005, 1, 0), alignment.GetVCurveNormalAtStation(Middle));
        }

        [Fact]
        public void VerticalQueries_ThrowWithoutAProfile()
        {
            // This cuts the sample just before its "Vertical" key and closes the object. It
            // depends on the file's exact layout, with a newline and two spaces; otherwise IndexOf
            // gives -1 and Substring throws.
            string planOnly = Sample.Substring(0, Sample.IndexOf(",\n  \"Vertical\"")) + " }";
            Alignment alignment = Create(new Document(), planOnly);

            Assert.Throws<InvalidOperationException>(() => alignment.GetVCurveTangentAtStation(Middle));
            Assert.Throws<InvalidOperationException>(() => alignment.GetVCurveNormalAtStation(Middle));
        }

        [Fact]
        public void StationQueries_RefuseAStationOutsideTheDisplayedRange()
        {
            // Displaying up to 600 makes 601 lie past the end, while -1 lies before the start at
            // 0.
            Alignment alignment = Create(new Document(), null, 0, 600);

            // ParamName shows which argument was refused, for single-station queries and for each
            // end of GetDistance.
            Assert.Equal("station", Assert.Throws<ArgumentException>(() => alignment.GetPointAtStation(601)).ParamName);
            Assert.Equal("station", Assert.Throws<ArgumentException>(() => alignment.GetHCurveTangentAtStation(-1)).ParamName);
            Assert.Equal("fromStation", Assert.Throws<ArgumentException>(() => alignment.GetDistance(-1, 0)).ParamName);
            Assert.Equal("toStation", Assert.Throws<ArgumentException>(() => alignment.GetDistance(0, 601)).ParamName);
        }

        [Fact]
        public void InvalidAlignmentsUnsupportedDocumentsAndEmptyJson_Throw()
        {
            Document document = new Document();
            Alignment alignment = Create(document);
            document.Delete(alignment.Element.Id);

            // Reading a property of an alignment whose element has been deleted throws instead of
            // returning stale data.
            Assert.Throws<InvalidOperationException>(() => alignment.Name);
            // Both creating an alignment and looking one up throw on a document built with true.
            Assert.Throws<InvalidOperationException>(() => Create(new Document(true)));
            Assert.Throws<InvalidOperationException>(() => Alignment.Get(new Document(true), Guid.NewGuid()));
            // Assert.Throws matches the exact type, so empty JSON has to raise
            // ArgumentNullException itself, not its ArgumentException base.
            Assert.Throws<ArgumentNullException>(() => Create(new Document(), string.Empty));
        }

        [Fact]
        public void Markers_StartAndEndMajorStationsAndCurveEnds()
        {
            Alignment alignment = Create(new Document());

            // Plan: start and end (15), stations 100 to 600 (6), the four inner curve ends (10).
            Assert.Equal(2, CountMarkers(alignment, DirectShapeTargetViewType.ElevationView, 15));
            Assert.Equal(6, CountMarkers(alignment, DirectShapeTargetViewType.ElevationView, 6));
            Assert.Equal(4, CountMarkers(alignment, DirectShapeTargetViewType.ElevationView, 10));
            // 3D: the curve ends are left out.
            Assert.Equal(8, TypeOf(alignment).GetShape(DirectShapeTargetViewType.PlanView).OfType<Point>().Count());
            Assert.Equal(0, CountMarkers(alignment, DirectShapeTargetViewType.PlanView, 10));
        }
    }
}
