// A small working replacement of the alignment engine, written for this project.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace Aec.AlignmentCLR
{
    /// <summary>
    /// Reads an alignment from its JSON description.
    /// </summary>
    public static class InfraMapper
    {
        /// <summary>
        /// Builds the (unscaled) alignment described by the JSON, with its "ScaleFactor";
        /// null with a short error message when the text is not a usable alignment.
        /// </summary>
        public static Alignment3d FromInfraJSON(string json, out double scaleFactor, out string error)
        {
            scaleFactor = 1.0;
            error = null;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json))
                {
                    JsonElement root = document.RootElement;
                    if (root.ValueKind != JsonValueKind.Object)
                    {
                        throw new FormatException("The alignment JSON is not an object");
                    }
                    HorizontalGeometry horizontal = ReadHorizontal(root);
                    VerticalProfile vertical = ReadVertical(root);
                    double factor = Number(root, "ScaleFactor", 1.0);
                    Alignment3d alignment = new Alignment3d(Text(root, "Name"), Text(root, "Description"), Text(root, "GUID"),
                        Number(root, "StartStation", 0.0), horizontal, vertical);
                    scaleFactor = factor;
                    return alignment;
                }
            }
            catch (JsonException e)
            {
                error = "Not valid JSON: " + e.Message;
            }
            catch (FormatException e)
            {
                error = e.Message;
            }
            catch (InvalidOperationException e)
            {
                error = "Malformed alignment JSON: " + e.Message;
            }
            return null;
        }

        private static HorizontalGeometry ReadHorizontal(JsonElement root)
        {
            if (!root.TryGetProperty("Horizontal", out JsonElement h) || h.ValueKind != JsonValueKind.Object)
            {
                throw new FormatException("No \"Horizontal\" in the alignment JSON");
            }
            if (!h.TryGetProperty("Curves", out JsonElement items) || items.ValueKind != JsonValueKind.Array || items.GetArrayLength() == 0)
            {
                throw new FormatException("No horizontal curves in the alignment JSON");
            }
            double x = 0.0;
            double y = 0.0;
            if (h.TryGetProperty("StartPoint", out JsonElement start))
            {
                if (start.ValueKind != JsonValueKind.Array || start.GetArrayLength() < 2)
                {
                    throw new FormatException("\"StartPoint\" is not [x, y]");
                }
                x = start[0].GetDouble();
                y = start[1].GetDouble();
            }
            double heading = Number(h, "StartDirection", 0.0);
            double distance = 0.0;
            List<HCurve> curves = new List<HCurve>();
            foreach (JsonElement item in items.EnumerateArray())
            {
                string type = Text(item, "Type");
                double length = PositiveLength(item);
                HCurveType kind;
                double k0;
                double k1;
                if (type == "Line")
                {
                    kind = HCurveType.kLine;
                    k0 = 0.0;
                    k1 = 0.0;
                }
                else if (type == "Arc")
                {
                    kind = HCurveType.kArc;
                    k0 = Curvature(item, "Radius");
                    k1 = k0;
                    if (k0 == 0.0)
                    {
                        throw new FormatException("An \"Arc\" needs a \"Radius\"");
                    }
                }
                else if (type == "Spiral")
                {
                    kind = HCurveType.kSpiral;
                    k0 = Curvature(item, "StartRadius");
                    k1 = Curvature(item, "EndRadius");
                }
                else
                {
                    throw new FormatException("Unknown horizontal curve Type \"" + type + "\"");
                }
                HCurve curve = new HCurve(kind, distance, length, x, y, heading, k0, k1);
                curves.Add(curve);
                curve.PointAt(length, out x, out y);
                heading = curve.HeadingAt(length);
                distance += length;
            }
            return new HorizontalGeometry(curves);
        }

        private static VerticalProfile ReadVertical(JsonElement root)
        {
            if (!root.TryGetProperty("Vertical", out JsonElement v) || v.ValueKind == JsonValueKind.Null)
            {
                return null;
            }
            if (!v.TryGetProperty("Curves", out JsonElement items) || items.ValueKind != JsonValueKind.Array || items.GetArrayLength() == 0)
            {
                return null;
            }
            double elevation = Number(v, "StartElevation", 0.0);
            double distance = 0.0;
            List<VCurve> curves = new List<VCurve>();
            foreach (JsonElement item in items.EnumerateArray())
            {
                string type = Text(item, "Type");
                double length = PositiveLength(item);
                double g0;
                double g1;
                if (type == "Grade")
                {
                    g0 = Number(item, "Grade", 0.0);
                    g1 = g0;
                }
                else if (type == "Parabola")
                {
                    g0 = Number(item, "StartGrade", 0.0);
                    g1 = Number(item, "EndGrade", 0.0);
                }
                else
                {
                    throw new FormatException("Unknown vertical curve Type \"" + type + "\"");
                }
                VCurve curve = new VCurve(distance, length, elevation, g0, g1);
                curves.Add(curve);
                elevation = curve.ElevationAt(length);
                distance += length;
            }
            return new VerticalProfile(curves);
        }

        private static double PositiveLength(JsonElement item)
        {
            double length = Number(item, "Length", 0.0);
            if (!(length > 0.0))
            {
                throw new FormatException("A curve has a non-positive \"Length\"");
            }
            return length;
        }

        private static double Curvature(JsonElement item, string name)
        {
            double radius = Number(item, name, 0.0);
            return radius == 0.0 ? 0.0 : 1.0 / radius;
        }

        private static double Number(JsonElement obj, string name, double fallback)
        {
            return obj.TryGetProperty(name, out JsonElement value) ? value.GetDouble() : fallback;
        }

        private static string Text(JsonElement obj, string name)
        {
            return obj.TryGetProperty(name, out JsonElement value) ? value.GetString() : string.Empty;
        }
    }
}
