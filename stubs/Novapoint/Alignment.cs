// Stand-in for Novapoint/Quadri (task connector API): alignments and their horizontal and vertical elements.
using System;
using System.Collections.Generic;
using Vianova.Novapoint.Service;

namespace Novapoint.Service.TaskConnector
{
    public class Alignment
    {
        public enum CalcOption
        {
            Precision
        }

        /// <summary>
        /// Elevation given where no vertical element covers a station.
        /// </summary>
        private const double NoElevation = -999999;

        internal Task Task { get; set; }

        public string Name { get; set; } = "";
        public Guid TaskGUID => Task?.GUID ?? Guid.Empty;
        public List<HorizontalAlignmentElement> HorizontalAlignmentElementList { get; } = new List<HorizontalAlignmentElement>();
        public List<VerticalAlignmentElement> VerticalAlignmentElementList { get; } = new List<VerticalAlignmentElement>();
        public List<VerticalAlignmentPIElement> VerticalAlignmentPIElementList { get; } = new List<VerticalAlignmentPIElement>();

        /// <summary>
        /// Chainage and 3d point at each horizontal element's start and at the last element's end, each element taken
        /// as straight; Z from the vertical element covering the chainage.
        /// </summary>
        public List<KeyValuePair<double, Point>> GetFullGeometry(CalcOption option, double chordHeight)
        {
            var result = new List<KeyValuePair<double, Point>>();
            foreach (var element in HorizontalAlignmentElementList)
            {
                result.Add(Pair(element.FromStation, element.StartX, element.StartY));
            }
            if (HorizontalAlignmentElementList.Count > 0)
            {
                var last = HorizontalAlignmentElementList[HorizontalAlignmentElementList.Count - 1];
                result.Add(Pair(last.ToStation, last.EndX, last.EndY));
            }
            return result;
        }

        private KeyValuePair<double, Point> Pair(double station, double x, double y)
        {
            return new KeyValuePair<double, Point>(station, new Point(x, y, Elevation(station)));
        }

        private double Elevation(double station)
        {
            foreach (var element in VerticalAlignmentElementList)
            {
                if (station >= element.StartStation && station <= element.EndStation)
                {
                    double length = element.EndStation - element.StartStation;
                    if (length == 0)
                    {
                        return element.StartElevation;
                    }
                    double t = (station - element.StartStation) / length;
                    return element.StartElevation + t * (element.EndElevation - element.StartElevation);
                }
            }
            return NoElevation;
        }
    }
}

namespace Vianova.Novapoint.Service
{
    public enum HorizontalElementType
    {
        Line,
        Arc,
        Clothoid
    }

    public enum VerticalElementType
    {
        Line,
        Arc,
        Parabola
    }

    public class HorizontalAlignmentElement
    {
        public HorizontalElementType HorizontalElementType { get; set; }
        public double FromRadius { get; set; }
        public double ToRadius { get; set; }
        public double FromStation { get; set; }
        public double ToStation { get; set; }
        public double Param { get; set; }
        public double StartX { get; set; }
        public double EndX { get; set; }
        public double StartY { get; set; }
        public double EndY { get; set; }
    }

    public class VerticalAlignmentElement
    {
        public VerticalElementType VerticalElementType { get; set; }
        public bool Convex { get; set; }
        public double Constant { get; set; }
        public double StartStation { get; set; }
        public double EndStation { get; set; }
        public double StartElevation { get; set; }
        public double EndElevation { get; set; }
        public double StartGradient { get; set; }
    }

    public class VerticalAlignmentPIElement
    {
        public int ElementsNo { get; set; }
        public double Station { get; set; }
        public double Height { get; set; }
        public double Radius { get; set; }
    }
}
