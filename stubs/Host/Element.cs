// Stand-in for the host application's API, written for this project: elements with their
// parameters and extensible storage, views that hide elements, and the element collector.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// An element of a document.
    /// </summary>
    public class Element
    {
        private readonly Dictionary<Guid, Parameter> parameters = new Dictionary<Guid, Parameter>();
        private readonly Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();

        internal Element(Document document, ElementId categoryId, ElementId typeId)
        {
            Document = document;
            Category = categoryId == null ? null : new Category((BuiltInCategory)categoryId.Value);
            TypeId = typeId;
            Id = document.Add(this);
        }

        /// <summary>
        /// The element's id.
        /// </summary>
        public ElementId Id { get; }

        /// <summary>
        /// The document that holds the element.
        /// </summary>
        public Document Document { get; }

        /// <summary>
        /// The element's category, or null.
        /// </summary>
        public Category Category { get; }

        private ElementId TypeId { get; }

        /// <summary>
        /// The id of the element's type.
        /// </summary>
        public ElementId GetTypeId()
        {
            return TypeId;
        }

        /// <summary>
        /// The parameter with the given key, or null when the element has none.
        /// </summary>
        public Parameter get_Parameter(Guid key)
        {
            parameters.TryGetValue(key, out Parameter parameter);
            return parameter;
        }

        /// <summary>
        /// Gives the element an empty parameter with the given key.
        /// </summary>
        public void AddParameter(Guid key)
        {
            parameters[key] = new Parameter();
        }

        /// <summary>
        /// A copy of the element's entity of the schema; an invalid entity when it has none.
        /// </summary>
        public Entity GetEntity(Schema schema)
        {
            return entities.TryGetValue(schema.GUID, out Entity entity) ? new Entity(entity) : new Entity();
        }

        /// <summary>
        /// Stores a copy of the entity on the element.
        /// </summary>
        public void SetEntity(Entity entity)
        {
            entities[entity.Schema.GUID] = new Entity(entity);
        }
    }

    /// <summary>
    /// A parameter holding a string or a number.
    /// </summary>
    public class Parameter
    {
        private object value;

        internal Parameter()
        {
        }

        /// <summary>
        /// The value as a string.
        /// </summary>
        public string AsString()
        {
            return value as string;
        }

        /// <summary>
        /// The value as a number.
        /// </summary>
        public double AsDouble()
        {
            return value is double number ? number : 0.0;
        }

        /// <summary>
        /// Sets a string value.
        /// </summary>
        public void Set(string text)
        {
            value = text;
        }

        /// <summary>
        /// Sets a number value.
        /// </summary>
        public void Set(double number)
        {
            value = number;
        }
    }

    /// <summary>
    /// A view of a document, which can hide elements.
    /// </summary>
    public class View : Element
    {
        private readonly HashSet<ElementId> hidden = new HashSet<ElementId>();

        /// <summary>
        /// Creates a view in the document.
        /// </summary>
        public View(Document document) : base(document, null, ElementId.InvalidElementId)
        {
        }

        /// <summary>
        /// Hides the elements in this view.
        /// </summary>
        public void HideElements(ICollection<ElementId> elementIds)
        {
            hidden.UnionWith(elementIds);
        }

        internal bool IsHidden(ElementId id)
        {
            return hidden.Contains(id);
        }
    }

    /// <summary>
    /// Finds the elements of a document, or those visible in one of its views.
    /// </summary>
    public class FilteredElementCollector
    {
        private IEnumerable<Element> elements;

        /// <summary>
        /// Collects from the whole document.
        /// </summary>
        public FilteredElementCollector(Document document)
        {
            elements = document.Elements;
        }

        /// <summary>
        /// Collects the elements that are not hidden in the view.
        /// </summary>
        public FilteredElementCollector(Document document, ElementId viewId) : this(document)
        {
            View view = (View)document.GetElement(viewId);
            elements = elements.Where(element => !view.IsHidden(element.Id));
        }

        /// <summary>
        /// Keeps the elements of the given class.
        /// </summary>
        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        /// <summary>
        /// Keeps the elements of the given category.
        /// </summary>
        public FilteredElementCollector OfCategory(BuiltInCategory category)
        {
            elements = elements.Where(element => element.Category?.BuiltInCategory == category);
            return this;
        }

        /// <summary>
        /// The elements found.
        /// </summary>
        public IList<Element> ToElements()
        {
            return elements.ToList();
        }
    }
}
