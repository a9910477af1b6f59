// Stand-in for the host application's API, written for this project: extensible storage, named
// fields of data kept on an element under a schema.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Autodesk.Revit.DB.ExtensibleStorage
{
    /// <summary>
    /// A registered schema: a GUID and typed fields.
    /// </summary>
    public class Schema
    {
        private static readonly ConcurrentDictionary<Guid, Schema> registry = new ConcurrentDictionary<Guid, Schema>();

        internal Schema(Guid guid, Dictionary<string, Type> fields)
        {
            GUID = guid;
            Fields = fields;
        }

        internal Guid GUID { get; }

        internal Dictionary<string, Type> Fields { get; }

        /// <summary>
        /// The registered schema with the GUID, or null.
        /// </summary>
        public static Schema Lookup(Guid guid)
        {
            registry.TryGetValue(guid, out Schema schema);
            return schema;
        }

        internal static Schema Register(Schema schema)
        {
            return registry.GetOrAdd(schema.GUID, schema);
        }
    }

    /// <summary>
    /// Builds and registers a schema.
    /// </summary>
    public class SchemaBuilder
    {
        private readonly Guid guid;
        private readonly Dictionary<string, Type> fields = new Dictionary<string, Type>();

        /// <summary>
        /// Starts a schema with the GUID.
        /// </summary>
        public SchemaBuilder(Guid guid)
        {
            this.guid = guid;
        }

        /// <summary>
        /// Adds a field of a simple type.
        /// </summary>
        public void AddSimpleField(string fieldName, Type fieldType)
        {
            fields.Add(fieldName, fieldType);
        }

        /// <summary>
        /// Registers the schema.
        /// </summary>
        public Schema Finish()
        {
            return Schema.Register(new Schema(guid, fields));
        }
    }

    /// <summary>
    /// The values of a schema's fields.
    /// </summary>
    public class Entity
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal Entity()
        {
        }

        internal Entity(Entity source)
        {
            Schema = source.Schema;
            values = new Dictionary<string, object>(source.values);
        }

        /// <summary>
        /// An empty entity of the schema.
        /// </summary>
        public Entity(Schema schema)
        {
            Schema = schema;
        }

        internal Schema Schema { get; }

        /// <summary>
        /// False for the entity of an element that has none.
        /// </summary>
        public bool IsValid()
        {
            return Schema != null;
        }

        /// <summary>
        /// The value of the field.
        /// </summary>
        public T Get<T>(string fieldName)
        {
            CheckField<T>(fieldName);
            return values.TryGetValue(fieldName, out object value) ? (T)value : default;
        }

        /// <summary>
        /// Sets the value of the field.
        /// </summary>
        public void Set<T>(string fieldName, T value)
        {
            CheckField<T>(fieldName);
            values[fieldName] = value;
        }

        private void CheckField<T>(string fieldName)
        {
            if (!Schema.Fields.TryGetValue(fieldName, out Type type) || type != typeof(T))
            {
                throw new Autodesk.Revit.Exceptions.ArgumentException("The schema has no such field of that type.", nameof(fieldName));
            }
        }
    }
}
