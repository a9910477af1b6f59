// A small working replacement of the alignment engine, written for this project.
using System;
using System.Collections.Generic;

namespace Aec.AlignmentCLR
{
    /// <summary>
    /// Helpers for building sorted lists of tessellation distances.
    /// </summary>
    public static class TessellationOptions
    {
        /// <summary>
        /// Inserts the distance in sorted order; AlreadyExists (nothing inserted) when an entry lies
        /// strictly closer than minIncrement to it.
        /// </summary>
        public static StatusCode InsertDistance(double distance, double minIncrement, List<double> distances)
        {
            int index = distances.Count;
            for (int i = 0; i < distances.Count; i++)
            {
                if (Math.Abs(distances[i] - distance) < minIncrement)
                {
                    return StatusCode.AlreadyExists;
                }
                if (index == distances.Count && distances[i] > distance)
                {
                    index = i;
                }
            }
            distances.Insert(index, distance);
            return StatusCode.Ok;
        }
    }

    /// <summary>
    /// Station labelling along an alignment.
    /// </summary>
    public static class Stationing
    {
        private const double Tolerance = 1e-6;

        /// <summary>
        /// Collects the stations that are whole multiples of each interval, from the start to the end station
        /// (inclusive): key = distance, value = station. InvalidInput when either interval is not positive.
        /// </summary>
        public static StatusCode GetMajorMinorStations(Alignment3d alignment, double majorInterval, ref Dictionary<double, double> majorStations, double minorInterval, ref Dictionary<double, double> minorStations)
        {
            if (majorInterval <= 0.0 || minorInterval <= 0.0)
            {
                return StatusCode.InvalidInput;
            }
            AddMultiples(alignment, majorInterval, majorStations);
            AddMultiples(alignment, minorInterval, minorStations);
            return StatusCode.Ok;
        }

        private static void AddMultiples(Alignment3d alignment, double interval, Dictionary<double, double> stations)
        {
            double start = alignment.GetStationAtDistance(0.0);
            double end = alignment.GetStationAtDistance(alignment.Length);
            for (double k = Math.Ceiling((start - Tolerance) / interval); k * interval <= end + Tolerance; k++)
            {
                double station = k == 0.0 ? 0.0 : k * interval;
                stations[alignment.GetDistanceAtStation(station)] = station;
            }
        }
    }
}
