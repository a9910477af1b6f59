// Stand-in for the host application's API, written for this project: direct shapes, their types
// and the per-document library of shape definitions. Each keeps the geometry it is given.
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// An element whose geometry is given directly.
    /// </summary>
    public class DirectShape : Element
    {
        private DirectShapeOptions options = new DirectShapeOptions();

        private DirectShape(Document document, ElementId categoryId, ElementId typeId) : base(document, categoryId, typeId)
        {
        }

        /// <summary>
        /// The id of the application that made the shape.
        /// </summary>
        public string ApplicationId { get; set; }

        /// <summary>
        /// The id of the shape's data in that application.
        /// </summary>
        public string ApplicationDataId { get; set; }

        /// <summary>
        /// The geometry the shape was last given.
        /// </summary>
        public IList<GeometryObject> Shape { get; private set; } = new List<GeometryObject>();

        /// <summary>
        /// Creates an instance of a library definition, placed by the transform.
        /// </summary>
        public static DirectShape CreateElementInstance(Document document, ElementId typeId, ElementId categoryId, string definitionName, Transform transform)
        {
            IList<GeometryObject> shape = CreateGeometryInstance(document, definitionName, transform);
            DirectShape directShape = new DirectShape(document, categoryId, typeId);
            directShape.SetShape(shape);
            return directShape;
        }

        /// <summary>
        /// The geometry of a library definition, placed by the transform.
        /// </summary>
        public static IList<GeometryObject> CreateGeometryInstance(Document document, string definitionName, Transform transform)
        {
            ElementId typeId = DirectShapeLibrary.GetDirectShapeLibrary(document).FindDefinitionType(definitionName);
            if (!(document.GetElement(typeId) is DirectShapeType type))
            {
                throw new ArgumentException("The definition is not in the library.", nameof(definitionName));
            }
            return type.Geometry.Select(geometry => geometry.Transformed(transform)).ToList();
        }

        /// <summary>
        /// The shape's options.
        /// </summary>
        public DirectShapeOptions GetOptions()
        {
            return options;
        }

        /// <summary>
        /// Sets the shape's options.
        /// </summary>
        public void SetOptions(DirectShapeOptions newOptions)
        {
            options = newOptions;
        }

        /// <summary>
        /// Replaces the shape's geometry.
        /// </summary>
        public void SetShape(IList<GeometryObject> shape)
        {
            Shape = new List<GeometryObject>(shape);
        }
    }

    /// <summary>
    /// What a user may do with a direct shape.
    /// </summary>
    public class DirectShapeOptions
    {
        /// <summary>Whether its type may change.</summary>
        public bool AllowsChangeTypeId { get; set; } = true;

        /// <summary>Whether it may be copied.</summary>
        public bool AllowsCopy { get; set; } = true;

        /// <summary>Whether it may be locked.</summary>
        public bool AllowsLock { get; set; } = true;

        /// <summary>Whether it may be moved.</summary>
        public bool AllowsMove { get; set; } = true;

        /// <summary>How it is presented.</summary>
        public PresentationTypeInternal PresentationType { get; set; }

        /// <summary>Whether tags may follow its curves.</summary>
        public bool AllowsTagAlongCurve { get; set; }
    }

    /// <summary>
    /// How a direct shape is presented.
    /// </summary>
    public enum PresentationTypeInternal
    {
        /// <summary>As plan geometry.</summary>
        Plan
    }

    /// <summary>
    /// The views a shape of a direct shape type is meant for.
    /// </summary>
    public enum DirectShapeTargetViewType
    {
        /// <summary>Plan views.</summary>
        PlanView,

        /// <summary>Elevation views.</summary>
        ElevationView
    }

    /// <summary>
    /// Options for a new direct shape type.
    /// </summary>
    public class DirectShapeTypeOptions
    {
        /// <summary>Whether the type may have the name of another.</summary>
        public bool AllowDuplicateNames { get; set; }
    }

    /// <summary>
    /// The type of direct shapes: model geometry and geometry for each kind of view.
    /// </summary>
    public class DirectShapeType : Element
    {
        private readonly List<GeometryObject> shape = new List<GeometryObject>();
        private readonly Dictionary<DirectShapeTargetViewType, List<GeometryObject>> viewShapes = new Dictionary<DirectShapeTargetViewType, List<GeometryObject>>();

        private DirectShapeType(Document document, string name, ElementId categoryId) : base(document, categoryId, ElementId.InvalidElementId)
        {
            Name = name;
        }

        /// <summary>
        /// The type's name.
        /// </summary>
        public string Name { get; }

        internal IEnumerable<GeometryObject> Geometry
        {
            get
            {
                return shape.Concat(viewShapes.Values.SelectMany(objects => objects));
            }
        }

        /// <summary>
        /// Creates a type; without duplicate names, a number is added to a name already taken.
        /// </summary>
        public static DirectShapeType Create(Document document, string name, ElementId categoryId, DirectShapeTypeOptions options)
        {
            string uniqueName = name;
            for (int number = 1; !options.AllowDuplicateNames && document.Elements.OfType<DirectShapeType>().Any(type => type.Name == uniqueName); number++)
            {
                uniqueName = name + " " + number;
            }
            return new DirectShapeType(document, uniqueName, categoryId);
        }

        /// <summary>
        /// Adds geometry for the kind of view.
        /// </summary>
        public void AppendShape(IList<GeometryObject> objects, DirectShapeTargetViewType viewType)
        {
            if (!viewShapes.ContainsKey(viewType))
            {
                viewShapes[viewType] = new List<GeometryObject>();
            }
            viewShapes[viewType].AddRange(objects);
        }

        /// <summary>
        /// Replaces the geometry for the builder's kind of view.
        /// </summary>
        public void SetShape(ViewShapeBuilder builder)
        {
            viewShapes[builder.ViewType] = new List<GeometryObject>(builder.Objects);
        }

        /// <summary>
        /// Replaces the model geometry.
        /// </summary>
        public void SetShape(IList<GeometryObject> objects)
        {
            shape.Clear();
            shape.AddRange(objects);
        }

        /// <summary>
        /// The geometry for the kind of view.
        /// </summary>
        public IList<GeometryObject> GetShape(DirectShapeTargetViewType viewType)
        {
            return viewShapes.TryGetValue(viewType, out List<GeometryObject> objects) ? objects : new List<GeometryObject>();
        }
    }

    /// <summary>
    /// Collects the geometry of a direct shape type for one kind of view.
    /// </summary>
    public class ViewShapeBuilder
    {
        /// <summary>
        /// Starts the geometry for the kind of view.
        /// </summary>
        public ViewShapeBuilder(DirectShapeTargetViewType viewType)
        {
            ViewType = viewType;
        }

        internal DirectShapeTargetViewType ViewType { get; }

        internal List<GeometryObject> Objects { get; } = new List<GeometryObject>();

        /// <summary>
        /// Adds a curve.
        /// </summary>
        public void AddCurve(Curve curve)
        {
            Objects.Add(curve);
        }

        /// <summary>
        /// Adds a point.
        /// </summary>
        public void AddPoint(Point point)
        {
            Objects.Add(point);
        }
    }

    /// <summary>
    /// The shape definitions of a document, by name.
    /// </summary>
    public class DirectShapeLibrary
    {
        private readonly Dictionary<string, ElementId> definitions = new Dictionary<string, ElementId>();

        internal DirectShapeLibrary()
        {
        }

        /// <summary>
        /// The document's library.
        /// </summary>
        public static DirectShapeLibrary GetDirectShapeLibrary(Document document)
        {
            return document.Library;
        }

        /// <summary>
        /// Registers a direct shape type under the name.
        /// </summary>
        public void AddDefinitionType(string name, ElementId typeId)
        {
            definitions[name] = typeId;
        }

        /// <summary>
        /// The type registered under the name, or the invalid id.
        /// </summary>
        public ElementId FindDefinitionType(string name)
        {
            return definitions.TryGetValue(name, out ElementId typeId) ? typeId : ElementId.InvalidElementId;
        }
    }
}
