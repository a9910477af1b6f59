// Stand-in for the host application's API, written for this project: a document that keeps its
// elements, its units and its project location, and the ids and categories of its elements.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// A project document, or a family document.
    /// </summary>
    public class Document
    {
        private readonly Dictionary<ElementId, Element> elements = new Dictionary<ElementId, Element>();
        private long nextId = 1;
        private Units units = new Units();

        /// <summary>
        /// Creates an empty document.
        /// </summary>
        public Document(bool isFamilyDocument = false)
        {
            IsFamilyDocument = isFamilyDocument;
        }

        /// <summary>
        /// True for a family document.
        /// </summary>
        public bool IsFamilyDocument { get; }

        /// <summary>
        /// The project location that places the model.
        /// </summary>
        public ProjectLocation ActiveProjectLocation { get; } = new ProjectLocation();

        internal DirectShapeLibrary Library { get; } = new DirectShapeLibrary();

        internal IEnumerable<Element> Elements
        {
            get
            {
                return elements.Values;
            }
        }

        /// <summary>
        /// The element with the given id, or null when nothing has that id.
        /// </summary>
        public Element GetElement(ElementId id)
        {
            elements.TryGetValue(id, out Element element);
            return element;
        }

        /// <summary>
        /// Deletes the element with the given id.
        /// </summary>
        public void Delete(ElementId id)
        {
            elements.Remove(id);
        }

        /// <summary>
        /// A copy of the document's units.
        /// </summary>
        public Units GetUnits()
        {
            return new Units(units);
        }

        /// <summary>
        /// Sets the document's units.
        /// </summary>
        public void SetUnits(Units newUnits)
        {
            units = new Units(newUnits);
        }

        internal ElementId Add(Element element)
        {
            ElementId id = new ElementId(nextId++);
            elements.Add(id, element);
            return id;
        }
    }

    /// <summary>
    /// The location of the project: the transform from the project's own coordinates to the model.
    /// </summary>
    public class ProjectLocation
    {
        private Transform totalTransform = Transform.Identity;

        internal ProjectLocation()
        {
        }

        /// <summary>
        /// A copy of the location's transform; identity unless set.
        /// </summary>
        public Transform GetTotalTransform()
        {
            return new Transform(totalTransform);
        }

        /// <summary>
        /// Moves the project location.
        /// </summary>
        public void SetTotalTransform(Transform transform)
        {
            totalTransform = new Transform(transform);
        }
    }

    /// <summary>
    /// The id of an element or a category; equal ids have equal values.
    /// </summary>
    public class ElementId
    {
        /// <summary>
        /// The id that no element has.
        /// </summary>
        public static readonly ElementId InvalidElementId = new ElementId(-1);

        internal ElementId(long value)
        {
            Value = value;
        }

        /// <summary>
        /// The id of a built-in category.
        /// </summary>
        public ElementId(BuiltInCategory category) : this((long)category)
        {
        }

        internal long Value { get; }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            return obj is ElementId other && other.Value == Value;
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// Value equality.
        /// </summary>
        public static bool operator ==(ElementId left, ElementId right)
        {
            return Equals(left, right);
        }

        /// <summary>
        /// Value inequality.
        /// </summary>
        public static bool operator !=(ElementId left, ElementId right)
        {
            return !Equals(left, right);
        }
    }

    /// <summary>
    /// The built-in categories that the project uses.
    /// </summary>
    public enum BuiltInCategory
    {
        /// <summary>Alignments.</summary>
        OST_Alignments = -2000900
    }

    /// <summary>
    /// The category of an element.
    /// </summary>
    public class Category
    {
        internal Category(BuiltInCategory builtInCategory)
        {
            BuiltInCategory = builtInCategory;
        }

        /// <summary>
        /// The built-in category.
        /// </summary>
        public BuiltInCategory BuiltInCategory { get; }
    }
}
