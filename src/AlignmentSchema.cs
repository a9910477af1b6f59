using System;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB.Infrastructure
{
    /// <summary>
    /// The data kept on an alignment element in extensible storage: its GUID, its JSON, and the
    /// stationing units its geometry was built in.
    /// </summary>
    internal static class AlignmentSchema
    {
        private static readonly Guid SchemaGuid = new Guid("7d57fc4c-d463-4375-97ec-82078f4d670f");
        private const string GUIDField = "GUID";
        private const string JSONField = "JSON";
        private const string GeometryStationingUnitsField = "GeometryStationingUnits";

        /// <summary>
        /// Gets the stored GUID, or an empty string when the element has none.
        /// </summary>
        internal static string GetGUID(Element element)
        {
            return GetField(element, GUIDField);
        }

        /// <summary>
        /// Stores the GUID.
        /// </summary>
        internal static void SetGUID(Element element, string guid)
        {
            SetField(element, GUIDField, guid);
        }

        /// <summary>
        /// Gets the stored JSON, or an empty string when the element has none.
        /// </summary>
        internal static string GetJSON(Element element)
        {
            return GetField(element, JSONField);
        }

        /// <summary>
        /// Stores the JSON.
        /// </summary>
        internal static void SetJSON(Element element, string json)
        {
            SetField(element, JSONField, json);
        }

        /// <summary>
        /// Gets the stored stationing units id, or an empty string when the element has none.
        /// </summary>
        internal static string GetGeometryStationingUnits(Element element)
        {
            return GetField(element, GeometryStationingUnitsField);
        }

        /// <summary>
        /// Stores the stationing units id.
        /// </summary>
        internal static void SetGeometryStationingUnits(Element element, string unitsTypeId)
        {
            SetField(element, GeometryStationingUnitsField, unitsTypeId);
        }

        /// <summary>
        /// The registered schema, registered on first use.
        /// </summary>
        private static Schema GetSchema()
        {
            Schema schema = Schema.Lookup(SchemaGuid);
            if (schema == null)
            {
                SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
                builder.AddSimpleField(GUIDField, typeof(string));
                builder.AddSimpleField(JSONField, typeof(string));
                builder.AddSimpleField(GeometryStationingUnitsField, typeof(string));
                schema = builder.Finish();
            }
            return schema;
        }

        private static string GetField(Element element, string fieldName)
        {
            Entity entity = element.GetEntity(GetSchema());
            if (!entity.IsValid())
            {
                return string.Empty;
            }
            return entity.Get<string>(fieldName) ?? string.Empty;
        }

        private static void SetField(Element element, string fieldName, string value)
        {
            Schema schema = GetSchema();
            Entity entity = element.GetEntity(schema);
            if (!entity.IsValid())
            {
                entity = new Entity(schema);
            }
            entity.Set(fieldName, value);
            element.SetEntity(entity);
        }
    }
}
