#region Namespaces
using System;
using System.Collections.Generic;
using System.Linq;
using Aec.AlignmentCLR;
using Autodesk.Revit.Exceptions;
using ArgumentNullException = Autodesk.Revit.Exceptions.ArgumentNullException;
using ArgumentException = Autodesk.Revit.Exceptions.ArgumentException;
using InvalidOperationException = Autodesk.Revit.Exceptions.InvalidOperationException;
#endregion


namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// Alignment class represents an alignment element in the Revit document.
    /// </summary>
    public class Alignment
    {
        /// <summary>
        /// Instances come only from Get and CreateAlignment, which always set Document and
        /// AlignmentId together, so a handle never exists without a document.
        /// </summary>
        private Alignment()
        {
        }

        /// <summary>
        /// Get the associated document.
        /// </summary>
        private Document Document { get; set; }

        /// <summary>
        /// Get the alignment element in document.
        /// </summary>
        public Element Element
        {
            get
            {
                // Yields null while Document is unset, and also when the element id no longer
                // resolves, for example after the element was deleted. Every public getter below
                // checks IsValid before reading Element, so this property itself never throws.
                return Document?.GetElement(AlignmentId);
            }
        }

        /// <summary>
        ///  Check whether the alignment is valid or not.
        /// </summary>
        /// <returns>True if the alignment is valid in the document. False otherwise.</returns>
        public bool IsValid()
        {
            // A null or unsupported document counts as invalid here, so the property getters throw
            // InvalidOperationException rather than dereferencing a null element.
            if (!Utilities.IsSupportedDocument(Document))
            {
                return false;
            }
            // This only re-checks type and category of whatever the stored id resolves to now; it
            // does not look at the stored GUID or the JSON.
            return IsValid(Element);
        }

        /// <summary>
        ///  Check whether the alignment is valid or not.
        /// </summary>
        /// <returns>True if the alignment is valid in the document. False otherwise.</returns>
        public static bool IsValid(Element element)
        {
            // Element is not an alignment
            if (!(element is DirectShape))
            {
                // The check is on the runtime type, so any element that is not a DirectShape, null
                // included, is rejected before Category is read.
                return false;
            }
            Category category = element.Category;
            // A DirectShape in any other category, or with no category at all, is not treated as
            // an alignment, even if it carries alignment schema data.
            if (category == null || category.BuiltInCategory != BuiltInCategory.OST_Alignments)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get all alignment
        /// </summary>
        /// <param name="document">The document.</param>
        /// <returns>All alignment in the document.</returns>
        public static ICollection<Alignment> GetAlignments(Document document)
        {
            ICollection<Alignment> alignments = new List<Alignment>();
            // A null view id means the whole document is searched; the view overload passes an id
            // to narrow the result to elements visible in that view.
            FilteredElementCollector collector = Utilities.AlignmentFilter(document, null);
            foreach (Element element in collector.ToElements())
            {
                // Get(Element) throws ArgumentException for an element that fails IsValid, so one
                // unexpected element from the filter aborts the whole call instead of being
                // skipped. Elements with an empty stored GUID come back as null and are left out.
                Alignment alignment = Get(element);
                if (alignment != null)
                {
                    alignments.Add(alignment);
                }
            }
            return alignments;
        }

        /// <summary>
        /// Get all alignment visible in the given view.
        /// </summary>
        /// <returns>All alignments visible in the view.</returns>
        public static ICollection<Alignment> GetAlignments(View view)
        {
            ICollection<Alignment> alignments = new List<Alignment>();
            // View must not be null; its document is read before anything else happens.
            FilteredElementCollector collector = Utilities.AlignmentFilter(view.Document, view.Id);
            foreach (Element element in collector.ToElements())
            {
                Alignment alignment = Get(element);
                if (alignment != null)
                {
                    alignments.Add(alignment);
                }
            }
            return alignments;
        }

        /// <summary>
        /// Gets the alignment id.
        /// </summary>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if this object is invalid.
        /// </exception>
        public Guid GUID
        {
            get
            {
                if (!IsValid())
                {
                    throw new InvalidOperationException("Invalid alignment");
                }
                else
                {
                    // The stored GUID string is parsed on every read. An empty or malformed stored
                    // value makes this throw the standard FormatException, not
                    // InvalidOperationException.
                    return new Guid(AlignmentSchema.GetGUID(Element));
                }
            }
        }

        /// <summary>
        /// Gets the name of the alignment.
        /// </summary>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if this object is invalid.
        /// </exception>
        public string Name
        {
            get
            {
                if (!IsValid())
                {
                    throw new InvalidOperationException("Invalid alignment");
                }
                else
                {
                    return Element.get_Parameter(AlignmentCell.CellParam.Name).AsString();
                }
            }
        }

        /// <summary>
        /// Gets the description of the alignment.
        /// </summary>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if this object is invalid.
        /// </exception>
        public string Description
        {
            get
            {
                if (!IsValid())
                {
                    throw new InvalidOperationException("Invalid alignment");
                }
                else
                {
                    return Element.get_Parameter(AlignmentCell.CellParam.Description).AsString();
                }
            }
        }

        /// <summary>
        /// Gets the StartStation of the alignment.
        /// </summary>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if this object is invalid.
        /// </exception>
        public double StartStation
        {
            get
            {
                if (!IsValid())
                {
                    throw new InvalidOperationException("Invalid alignment");
                }
                else
                {
                    return Utilities.GetAlignmentStartStation(Element);
                }
            }
        }

        /// <summary>
        /// Gets the EndStation of the alignment.
        /// </summary>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if this object is invalid.
        /// </exception>
        public double EndStation
        {
            get
            {
                if (!IsValid())
                {
                    throw new InvalidOperationException("Invalid alignment");
                }
                else
                {
                    return Utilities.GetAlignmentEndStation(Element);
                }
            }
        }

        /// <summary>
        /// Gets the DisplayedStartStation of the alignment.
        /// </summary>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if this object is invalid.
        /// </exception>
        public double DisplayedStartStation
        {
            get
            {
                if (!IsValid())
                {
                    throw new InvalidOperationException("Invalid alignment");
                }
                else
                {
                    // The displayed stations are stored parameters and may be narrower than
                    // StartStation..EndStation. They set the range accepted by the station queries
                    // below.
                    return Element.get_Parameter(AlignmentCell.CellParam.DisplayedStartStation).AsDouble();
                }
            }
        }

        /// <summary>
        /// Gets the DisplayedEndStation of the alignment.
        /// </summary>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if this object is invalid.
        /// </exception>
        public double DisplayedEndStation
        {
            get
            {
                if (!IsValid())
                {
                    throw new InvalidOperationException("Invalid alignment");
                }
                else
                {
                    return Element.get_Parameter(AlignmentCell.CellParam.DisplayedEndStation).AsDouble();
                }
            }
        }

        /// <summary>
        /// Get information about the displayed horizontal curve ends of the alignment.
        /// </summary>
        public IList<HorizontalCurveEndpoint> GetDisplayedHorizontalCurveEndpoints()
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));
            // The displayed stations are turned into distances along the curve, because the
            // curve-end helper works in distances; the distances it gives back are turned into
            // stations below.
            double startDistance = alignment.GetDistanceAtStation(DisplayedStartStation);
            double endDistance = alignment.GetDistanceAtStation(DisplayedEndStation);
            var curveData = RevitAlignmentData.GetDisplayedHorizontalCurveEndsData(alignment, startDistance, endDistance);

            IList<HorizontalCurveEndpoint> result = new List<HorizontalCurveEndpoint>();
            // Item2, the 3D position of each end, is read from the tuple but not copied into the
            // endpoint; only the station and the curve types on either side are kept.
            foreach (Tuple<double, Vec3d, HCurveType, HCurveType> data in curveData)
            {
                HorizontalCurveEndpoint endpoint = new HorizontalCurveEndpoint();
                endpoint.Station = alignment.GetStationAtDistance(data.Item1);
                endpoint.PreviousCurveType = HorizontalCurveEndpoint.ToHorizontalCurveType(data.Item3);
                endpoint.NextCurveType = HorizontalCurveEndpoint.ToHorizontalCurveType(data.Item4);
                result.Add(endpoint);
            }

            return result;
        }

        /// <summary>
        /// Get the alignment with the given guid in the document.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="guid">The guid.</param>
        /// <returns>The alignment with the given guid.</returns>
        /// <exception cref="Autodesk.Revit.Exceptions.InvalidOperationException">
        /// Thrown if the document is not supported.
        /// </exception>
        public static Alignment Get(Document document, Guid guid)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            if (!Utilities.IsSupportedDocument(document))
            {
                throw new InvalidOperationException("unsupported document");
            }

            // This is a linear scan comparing each element's stored GUID string with
            // guid.ToString(), which gives the lowercase "D" form. A match therefore needs the
            // stored text in exactly that form; other casing or formatting never matches.
            FilteredElementCollector collector = Utilities.AlignmentFilter(document, null);
            foreach (Element element in collector.ToElements())
            {
                string existingGuid = AlignmentSchema.GetGUID(element);
                // CompareTo is ordinal-culture comparison of strings; zero means the two texts are
                // equal, and the first element that matches wins if several share one GUID.
                if (guid.ToString().CompareTo(existingGuid) == 0)
                {
                    // A fresh wrapper is returned on each lookup; two Alignment objects for the
                    // same element are separate instances.
                    return new Alignment() { Document = document, AlignmentId = element.Id };
                }
            }
            return null;
        }

        /// <summary>
        /// Get the alignment of the given element
        /// </summary>
        /// <param name="alignmentElement">The alignment element.</param>
        /// <returns>The alignment of the given element.</returns>
        /// <exception cref="Autodesk.Revit.Exceptions.ArgumentException">
        /// Thrown if the given element is not an alignment element.
        /// </exception>
        public static Alignment Get(Element alignmentElement)
        {
            if (!Alignment.IsValid(alignmentElement))
            {
                throw new ArgumentException("Invalid alignment element.", "alignmentElement");
            }
            string guid = AlignmentSchema.GetGUID(alignmentElement);
            // An alignment-category DirectShape with no stored GUID is not an error here; callers
            // get null and should skip it.
            if (string.IsNullOrEmpty(guid))
            {
                return null;
            }

            // The element is looked up again by its GUID instead of being wrapped directly, so
            // when two elements share a GUID the result can wrap a different element than the one
            // passed in.
            return Get(alignmentElement.Document, new Guid(guid));
        }

        /// <summary>
        /// The default invalid id makes Element resolve to nothing until a factory method sets the
        /// real id.
        /// </summary>
        private ElementId AlignmentId { get; set; } = ElementId.InvalidElementId;

        /// <summary>
        /// Given an instance of direct shape with the alignment category, checks if the shape matches 
        /// document stationing units.
        /// 
        /// An alignment might contain a flipped horizontal curve element which will cause Revit to 
        /// be unable to display the view within the document in classic presentation mode. In such cases, 
        /// a conversion to reverse stationing is necessary for 3D classic mode and sectional views. In 
        /// all other points of reference (2D views, transition presentation mode, subelement geometry, etc.), 
        /// forward stationing is required. By comparing with document stationing units, this method 
        /// allows for making a determination about where a conversion might be necessary.
        /// </summary>
        /// <param name="alignmentElement">The alignment element.</param> 
        internal static bool MatchesDocumentStationingUnits(Element alignmentElement)
        {
            // The units id stored on the shape when its geometry was last built is compared with
            // the document's current stationing units. A mismatch tells UpdateAlignment to rebuild
            // even when the alignment data is unchanged.
            ForgeTypeId shapeStationingUnits =
                new ForgeTypeId(AlignmentSchema.GetGeometryStationingUnits(alignmentElement));
            ForgeTypeId docStationingUnits = Utilities.GetStationingUnitsType(alignmentElement.Document);

            return shapeStationingUnits.NameEquals(docStationingUnits);
        }

        /// <summary>
        /// Create an alignment out of the given parameter.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="alignmentData">The alignment data</param>
        /// <returns>Created alignment.</returns>
        internal static Alignment CreateAlignment(Document document, AlignmentData alignmentData)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            if (alignmentData == null)
            {
                throw new ArgumentNullException("alignmentData");
            }
            if (!Utilities.IsSupportedDocument(document))
            {
                throw new InvalidOperationException("unsupported document");
            }

            // A null element from creation is reported as a null result, not as an exception.
            DirectShape alignmentElement = CreateAlignmentElement(document, alignmentData);
            if (alignmentElement == null)
            {
                return null;
            }

            return new Alignment() { Document = document, AlignmentId = alignmentElement.Id };
        }

        /// <summary>
        /// Update the alignment 
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="data">The alignment data.</param>
        internal static void UpdateAlignment(Document document, AlignmentData data)
        {
            if (document == null)
            {
                throw new ArgumentNullException("document");
            }
            if (data == null)
            {
                throw new ArgumentNullException("data");
            }
            if (!Utilities.IsSupportedDocument(document))
            {
                throw new InvalidOperationException("Unsupported document");
            }

            RevitAlignmentData revitData = new RevitAlignmentData(document, data);
            // Update finds the target by the GUID inside the new data. If no element has that GUID
            // the call returns quietly and creates nothing.
            Alignment alignment = Get(document, new Guid(revitData.GUID));
            if (alignment == null)
            {
                return;
            }

            DirectShape directShape = alignment.Element as DirectShape;
            // GetTypeId is called on directShape before the null check below, so a non-DirectShape
            // element throws NullReferenceException here, not the InvalidOperationException
            // further down.
            DirectShapeType directShapeType = document.GetElement(directShape.GetTypeId()) as DirectShapeType;
            if (directShape == null || directShapeType == null)
            {
                throw new InvalidOperationException("Invalid alignment");
            }

            // Current state is rebuilt in the same shape as the incoming data, with displayed
            // stations turned back into distances, so the Equals test compares like with like.
            AlignmentData currentData = new AlignmentData()
            {
                JSON = AlignmentSchema.GetJSON(directShape),
                DisplayedStartDistance = Utilities.GetDistanceAtStation(directShape, alignment.DisplayedStartStation),
                DisplayedEndDistance = Utilities.GetDistanceAtStation(directShape, alignment.DisplayedEndStation)
            };

            // The rebuild is skipped only when the data is equal and the geometry was also built
            // in the document's current stationing units. A unit change alone forces the geometry
            // to be regenerated.
            if (currentData.Equals(data) && MatchesDocumentStationingUnits(directShape))
            {
                return;
            }

            // The 2D curves and points go into the type's elevation-view representation.
            ViewShapeBuilder shapeBuilder = new ViewShapeBuilder(DirectShapeTargetViewType.ElevationView);
            foreach (Curve curve in revitData.TypeCurves2d)
            {
                shapeBuilder.AddCurve(curve);
            }

            foreach (Autodesk.Revit.DB.Point point in revitData.Points2d)
            {
                shapeBuilder.AddPoint(point);
            }
            directShapeType.SetShape(shapeBuilder);

            // This second SetShape gives the type its model geometry, points first then curves.
            // The view-specific shape set just above is kept alongside it.
            directShapeType.SetShape(new List<GeometryObject>(new List<GeometryObject>(revitData.Points3d).Concat(revitData.TypeCurves3d)));

            // Update graphic representation
            {
                String definitionName = revitData.GUID;
                DirectShapeLibrary dslibrary = DirectShapeLibrary.GetDirectShapeLibrary(document);
                // Elements created by CreateAlignmentElement have already registered their
                // definition under the GUID, so registration only happens when the name is missing
                // from the library, for example in a new session.
                ElementId defID = dslibrary.FindDefinitionType(definitionName);
                if (defID == ElementId.InvalidElementId)
                {
                    dslibrary.AddDefinitionType(definitionName, directShapeType.Id);
                }
                // The instance geometry refers to the library definition by name, so the
                // definition must be registered before this call.
                IList<GeometryObject> values = DirectShape.CreateGeometryInstance(document, definitionName, revitData.InstanceTrf);

                directShape.SetShape(values);

                // Stationing units are stored before the displayed stations are converted below,
                // so the stored units and the JSON match the geometry that was just written.
                AlignmentSchema.SetGeometryStationingUnits(directShape, Utilities.GetStationingUnitsType(document).TypeId);
                AlignmentSchema.SetJSON(directShape, revitData.JSON);
                AlignmentSchema.SetGUID(directShape, revitData.GUID);
                AlignmentCell.SetName(directShape, revitData.Name);
                AlignmentCell.SetDescription(directShape, revitData.Description);
                // Distances are turned back into stations with the shape's newly written data.
                // This is why the schema JSON is set first.
                AlignmentCell.SetDisplayedStartStation(directShape, Utilities.GetStationAtDistance(directShape, revitData.DisplayedStartDistance));
                AlignmentCell.SetDisplayedEndStation(directShape, Utilities.GetStationAtDistance(directShape, revitData.DisplayedEndDistance));
            }

        }

        private static DirectShape CreateAlignmentElement(Document doc, AlignmentData alignmentData)
        {
            RevitAlignmentData revitData = new RevitAlignmentData(doc, alignmentData);

            String typeName = Properties.Resources.AlignmentTypeName;

            DirectShapeTypeOptions dsType = new DirectShapeTypeOptions();
            // With duplicate names disallowed, every new type gets a unique name based on the
            // resource type name.
            dsType.AllowDuplicateNames = false;

            // A new DirectShapeType is created for every alignment. The type holds the geometry
            // and each element is an instance of its own type.
            DirectShapeType directShapeType = DirectShapeType.Create(doc, typeName, new ElementId(BuiltInCategory.OST_Alignments), dsType);
            directShapeType.AppendShape(new List<GeometryObject>(revitData.TypeCurves3d), DirectShapeTargetViewType.PlanView);
            directShapeType.AppendShape(new List<GeometryObject>(revitData.Points3d), DirectShapeTargetViewType.PlanView);

            directShapeType.AppendShape(new List<GeometryObject>(revitData.TypeCurves2d), DirectShapeTargetViewType.ElevationView);
            directShapeType.AppendShape(new List<GeometryObject>(revitData.Points2d), DirectShapeTargetViewType.ElevationView);

            String definitionName = revitData.GUID;

            // Since adding the shape definition just created utilize the definition types
            // we need to add this newly created definition to the library
            DirectShapeLibrary dslibrary = DirectShapeLibrary.GetDirectShapeLibrary(doc);
            // CreateElementInstance below finds the definition by this name, so the definition has
            // to be in the library first or the instance cannot be created.
            dslibrary.AddDefinitionType(definitionName, directShapeType.Id);

            DirectShape directShape = DirectShape.CreateElementInstance(doc, directShapeType.Id, new ElementId(BuiltInCategory.OST_Alignments),
              definitionName, revitData.InstanceTrf);

            directShape.ApplicationId = Properties.Resources.DefaultAlignmentApplicationId;
            directShape.ApplicationDataId = Properties.Resources.DefaultAlignmentApplicationDataId;
            DirectShapeOptions dsOptions = directShape.GetOptions();
            // Copy, move, lock and type changes are disabled because the geometry is derived from
            // the stored JSON and placed by InstanceTrf. An edited shape would no longer match its
            // data.
            dsOptions.AllowsChangeTypeId = false;
            dsOptions.AllowsCopy = false;
            dsOptions.AllowsLock = false;
            dsOptions.AllowsMove = false;
            dsOptions.PresentationType = PresentationTypeInternal.Plan;
            dsOptions.AllowsTagAlongCurve = true;
            directShape.SetOptions(dsOptions);

            AlignmentSchema.SetGeometryStationingUnits(directShape, Utilities.GetStationingUnitsType(doc).TypeId);
            AlignmentSchema.SetJSON(directShape, revitData.JSON);
            AlignmentSchema.SetGUID(directShape, revitData.GUID);
            // The cell has to be attached before the Set calls that write Name, Description and
            // the displayed stations into it.
            AlignmentCell.AttachCell(directShape);
            AlignmentCell.SetName(directShape, revitData.Name);
            AlignmentCell.SetDescription(directShape, revitData.Description);
            // Displayed stations are computed after SetJSON, because GetStationAtDistance reads
            // the shape's stored alignment. Example: with a start station of 100 and a displayed
            // start distance of 20, the stored station is 120.
            AlignmentCell.SetDisplayedStartStation(directShape, Utilities.GetStationAtDistance(directShape, revitData.DisplayedStartDistance));
            AlignmentCell.SetDisplayedEndStation(directShape, Utilities.GetStationAtDistance(directShape, revitData.DisplayedEndDistance));
            return directShape;
        }

        /// <summary>
        /// Get the closet station for the given new project coordinate.
        /// </summary>
        /// <returns>The station that is the closest to the point.</returns>
        public double GetClosestStation(XYZ point)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));

            // ValuesByPoint also gives an offset and a point; only the station is kept. Unlike the
            // station queries, this has no IsValid check, so an invalid alignment fails inside
            // Element or the JSON read.
            AlignmentServiceStatus alignmentStatus = AlignmentServer.ValuesByPoint(alignment, Document, point, out _, out _, out double station);

            if (alignmentStatus != AlignmentServiceStatus.Successful)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }

            return station;
        }

        /// <summary>
        /// Get the closet point for the given new project coordinate.
        /// </summary>
        /// <returns>The closest point on the alignment to the point if the given point.</returns>
        public XYZ GetClosestPoint(XYZ point)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));
            AlignmentServiceStatus alignmentStatus = AlignmentServer.ValuesByPoint(alignment, Document, point, out _, out XYZ pointOnAlignment, out _);

            if (alignmentStatus != AlignmentServiceStatus.Successful)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }

            return pointOnAlignment;
        }

        /// <summary>
        /// Get the project coordinate at the given station.
        /// </summary>
        /// <returns>The point at the given station.</returns>
        public XYZ GetPointAtStation(double station)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));
            // Stations are checked against the displayed range with tolerance-based comparisons,
            // so a value a hair outside the bounds is still accepted.
            if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
            {
                throw new ArgumentException("Argument is out of bounds.", "station");
            }

            AlignmentServiceStatus alignmentStatus = AlignmentServer.ValuesByStation(alignment, Document, station, out XYZ pointAtStation, out _);

            if (alignmentStatus != AlignmentServiceStatus.Successful)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }

            return pointAtStation;
        }

        /// <summary>
        /// Get the distance between the two stations along the alignment.
        /// </summary>
        /// <returns>The distance between the two stations.</returns>
        public double GetDistance(double fromStation, double toStation)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));
            // Both ends are checked against the displayed range before any curve lookup, and the
            // exception names whichever argument is out of range.
            if (MathComparisonUtils.IsGreaterThan(fromStation, DisplayedEndStation) ||
                MathComparisonUtils.IsLessThan(fromStation, DisplayedStartStation))
            {
                throw new ArgumentException("Argument is out of bounds.", "fromStation");
            }
            if (MathComparisonUtils.IsGreaterThan(toStation, DisplayedEndStation) ||
                MathComparisonUtils.IsLessThan(toStation, DisplayedStartStation))
            {
                throw new ArgumentException("Argument is out of bounds.", "toStation");
            }

            AlignmentServiceStatus alignmentStatusFrom = AlignmentServer.ValuesByStation(alignment, Document, fromStation, out _, out double fromDistance);
            if (alignmentStatusFrom != AlignmentServiceStatus.Successful)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }

            AlignmentServiceStatus alignmentStatusTo = AlignmentServer.ValuesByStation(alignment, Document, toStation, out _, out double toDistance);
            if (alignmentStatusTo != AlignmentServiceStatus.Successful)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");

            }

            // The result is signed: it is negative when toStation comes before fromStation.
            // Example: from 150 to 120 gives -30 in distance units.
            return toDistance - fromDistance;
        }

        private bool GetVerticalParam(Alignment3d alignment, double station, ref VCurve vCurve, ref double param)
        {
            // Only the missing vertical profile throws. Every other failure returns false and the
            // caller decides what to raise.
            if (alignment.Vertical == null)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }
            AlignmentServiceStatus alignmentStatus = AlignmentServer.ValuesByStation(alignment, Document, station, out XYZ point, out double distance);
            if (alignmentStatus != AlignmentServiceStatus.Successful)
            {
                return false;
            }

            // vCurve is filled in place by the native call; the ref only lets the caller read the
            // same object back afterwards.
            StatusCode retval = alignment.Vertical.GetCurveAtDistance(distance, vCurve);
            if (!Utilities.Succeeded(retval))
            {
                return false;
            }

            // Vertical curves live in a distance-elevation plane. X is the distance along the
            // alignment and Y is the elevation at the point, its Z value.
            Vec2d pointAtStation = new Vec2d()
            {
                X = distance,
                Y = point.Z
            };
            bool status = vCurve.GetParamAtPoint(pointAtStation, ref param);
            // The parameter must fall in the closed range [0,1] on the segment found. A value
            // outside it means the point is not on that segment and counts as a failure.
            if (!status || (param < 0 || param > 1))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        ///  Get the tangent vector at the given point.
        /// </summary>
        /// <returns>The tangent vector at the given station.</returns>
        public XYZ GetVCurveTangentAtStation(double station)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));

            if(MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
            {
                throw new ArgumentException("Argument is out of bounds.", "station");
            }

            VCurve vertical = new VCurve();
            // -1 is an out-of-range marker. GetVerticalParam only returns true after setting a
            // value in [0,1].
            double param = -1;
            if (!GetVerticalParam(alignment, station, ref vertical, ref param))
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }
            Vec2d tangent = new Vec2d();
            bool status = vertical.GetTangent(param, tangent);
            if (!status)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }
            // The result is a 2D profile vector in the distance-elevation plane padded with Z = 0,
            // not a model-space direction. It is not normalized, unlike the horizontal versions.
            return new XYZ(tangent.X, tangent.Y, 0);
        }

        /// <summary>
        ///  Get the normal vector at the given point.
        /// </summary>
        /// <returns>The normal vector at the given station.</returns>
        public XYZ GetVCurveNormalAtStation(double station)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));

            if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
            {
                throw new ArgumentException("Argument is out of bounds.", "station");
            }

            VCurve vertical = new VCurve();
            double param = -1;
            if (!GetVerticalParam(alignment, station, ref vertical, ref param))
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }
            Vec2d normal = new Vec2d();
            bool status = vertical.GetNormal(param, normal);
            if (!status)
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }
            // Same plane as the vertical tangent: X runs along the distance and Y is elevation,
            // with no normalization.
            return new XYZ(normal.X, normal.Y, 0);
        }

        /// <summary>
        /// Get the tangent vector at the given point.
        /// </summary>
        /// <returns>The tangent vector at the given station.</returns>
        public XYZ GetHCurveTangentAtStation(double station)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));

            if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
            {
                throw new ArgumentException("Argument is out of bounds.", "station");
            }

            // GetDistanceAtStation is called without a status check. The range check above is the
            // only guard on the station.
            double distance = alignment.GetDistanceAtStation(station);
            Vec3d pos = new Vec3d();
            Vec3d tangent = new Vec3d();
            StatusCode retval = alignment.GetPointAtDistance(distance, pos, tangent);
            if (!Utilities.Succeeded(retval))
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }
            // Z is dropped to project the tangent into plan before normalizing. A purely vertical
            // tangent would give a zero vector here.
            return new XYZ(tangent.X, tangent.Y, 0).Normalize();
        }

        /// <summary>
        /// Get the normal vector at the given point.
        /// </summary>
        /// <returns>The normal vector at the given station.</returns>
        public XYZ GetHCurveNormalAtStation(double station)
        {
            using Alignment3d alignment = RevitAlignmentData.GetScaledAlignment(AlignmentSchema.GetJSON(Element));

            if (MathComparisonUtils.IsGreaterThan(station, DisplayedEndStation) ||
                MathComparisonUtils.IsLessThan(station, DisplayedStartStation))
            {
                throw new ArgumentException("Argument is out of bounds.", "station");
            }

            double distance = alignment.GetDistanceAtStation(station);
            Vec3d pos = new Vec3d();
            Vec3d tangent = new Vec3d();
            StatusCode retval = alignment.GetPointAtDistance(distance, pos, tangent);
            if (!Utilities.Succeeded(retval))
            {
                throw new InvalidOperationException("Internal error getting alignment data.");
            }
            // The perpendicular is taken from the full 3D tangent and then flattened to plan, so
            // on grades the direction is normalized only after Z is dropped.
            Vec3d normal = Alignment3d.GetPerpendicular(tangent);
            return new XYZ(normal.X, normal.Y, 0).Normalize();
        }
    }
}
