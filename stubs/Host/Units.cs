// Stand-in for the host application's API, written for this project: unit and spec ids, a
// document's units, and conversion between units.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The id of a unit or a spec.
    /// </summary>
    public class ForgeTypeId
    {
        /// <summary>
        /// The id of the given text.
        /// </summary>
        public ForgeTypeId(string typeId)
        {
            TypeId = typeId;
        }

        /// <summary>The id's text.</summary>
        public string TypeId { get; }

        /// <summary>
        /// True when both name the same unit or spec.
        /// </summary>
        public bool NameEquals(ForgeTypeId other)
        {
            return other != null && TypeId == other.TypeId;
        }
    }

    /// <summary>
    /// The units the project uses.
    /// </summary>
    public static class UnitTypeId
    {
        /// <summary>Metres.</summary>
        public static ForgeTypeId Meters { get; } = new ForgeTypeId("unit:meters");

        /// <summary>Feet.</summary>
        public static ForgeTypeId Feet { get; } = new ForgeTypeId("unit:feet");
    }

    /// <summary>
    /// The specs the project uses.
    /// </summary>
    public static class SpecTypeId
    {
        /// <summary>Stations along an alignment.</summary>
        public static ForgeTypeId Stationing { get; } = new ForgeTypeId("spec:stationing");
    }

    /// <summary>
    /// Converts values between units.
    /// </summary>
    public static class UnitUtils
    {
        private static readonly Dictionary<string, double> metersPerUnit = new Dictionary<string, double>()
        {
            { UnitTypeId.Meters.TypeId, 1.0 },
            { UnitTypeId.Feet.TypeId, 0.3048 },
        };

        /// <summary>
        /// The value, given in one unit, in another.
        /// </summary>
        public static double Convert(double value, ForgeTypeId currentUnitTypeId, ForgeTypeId desiredUnitTypeId)
        {
            return value * metersPerUnit[currentUnitTypeId.TypeId] / metersPerUnit[desiredUnitTypeId.TypeId];
        }
    }

    /// <summary>
    /// How a spec's values are shown: its unit.
    /// </summary>
    public class FormatOptions
    {
        private readonly ForgeTypeId unitTypeId;

        /// <summary>
        /// Shows values in the unit.
        /// </summary>
        public FormatOptions(ForgeTypeId unitTypeId)
        {
            this.unitTypeId = unitTypeId;
        }

        /// <summary>
        /// The unit.
        /// </summary>
        public ForgeTypeId GetUnitTypeId()
        {
            return unitTypeId;
        }
    }

    /// <summary>
    /// A document's units: the format of each spec. Stationing is in feet at first.
    /// </summary>
    public class Units
    {
        private readonly Dictionary<string, FormatOptions> formats = new Dictionary<string, FormatOptions>();

        internal Units()
        {
            formats[SpecTypeId.Stationing.TypeId] = new FormatOptions(UnitTypeId.Feet);
        }

        internal Units(Units source)
        {
            formats = new Dictionary<string, FormatOptions>(source.formats);
        }

        /// <summary>
        /// The format of the spec.
        /// </summary>
        public FormatOptions GetFormatOptions(ForgeTypeId specTypeId)
        {
            return formats[specTypeId.TypeId];
        }

        /// <summary>
        /// Sets the format of the spec.
        /// </summary>
        public void SetFormatOptions(ForgeTypeId specTypeId, FormatOptions options)
        {
            formats[specTypeId.TypeId] = options;
        }
    }
}
