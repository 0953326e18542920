// Stand-in for the host's unit types (Fei.Types): lengths, angles and points with their units.
using System;

namespace Fei.Types
{
    public enum LinearUnit
    {
        Meters,
        Micrometers
    }

    public enum AngleUnit
    {
        Degrees
    }

    public struct Length
    {
        readonly double meters;

        public Length(double value, LinearUnit unit)
        {
            meters = value * MetersPer(unit);
        }

        public double Meters => meters;

        public double GetValue(LinearUnit unit)
        {
            return meters / MetersPer(unit);
        }

        static double MetersPer(LinearUnit unit)
        {
            return unit == LinearUnit.Micrometers ? 1e-6 : 1d;
        }
    }

    public struct Angle
    {
        public Angle(double value, AngleUnit unit)
        {
            Radians = unit == AngleUnit.Degrees ? value * Math.PI / 180d : value;
        }

        public double Radians { get; }
    }

    public class PointLength
    {
        public PointLength(double x, double y, LinearUnit unit)
        {
            X = new Length(x, unit);
            Y = new Length(y, unit);
        }

        public Length X { get; }
        public Length Y { get; }

        public static PointLength operator -(PointLength a, PointLength b)
        {
            return new PointLength(a.X.Meters - b.X.Meters, a.Y.Meters - b.Y.Meters, LinearUnit.Meters);
        }
    }

    /// <summary>
    /// A layer's place on the stage; an axis that is not known is null.
    /// </summary>
    public class StagePosition
    {
        public Length? X { get; set; }
        public Length? Y { get; set; }
        public Angle? R { get; set; }
    }
}
