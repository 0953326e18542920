// Stand-in for the host's base types (Fei.Applications.Perseus.Base.Types) and for the
// extensions (Maps.Common.Extensions) that turn the unit types into them.
using System;

namespace Fei.Applications.Perseus.Base.Types
{
    public struct Length
    {
        internal Length(double meters)
        {
            Meters = meters;
        }

        public double Meters { get; }

        public static Length FromNanometers(double nanometers)
        {
            return new Length(nanometers * 1e-9);
        }

        public static bool operator >(Length a, Length b) => a.Meters > b.Meters;

        public static bool operator <(Length a, Length b) => a.Meters < b.Meters;
    }

    public struct Angle
    {
        public enum AngleUnit
        {
            Degrees
        }

        public Angle(double value, AngleUnit unit)
        {
            Radians = unit == AngleUnit.Degrees ? value * Math.PI / 180d : value;
        }

        Angle(double radians)
        {
            Radians = radians;
        }

        public double Radians { get; }

        public double Degrees => Radians * 180d / Math.PI;

        public static Angle FromRadians(double radians)
        {
            return new Angle(radians);
        }

        public static Angle operator +(Angle a, Angle b) => FromRadians(a.Radians + b.Radians);
    }

    public class Position
    {
        public Position(Length? x, Length? y, Length? z, Angle? r, Angle? t, Angle? b)
        {
            X = x;
            Y = y;
            R = r;
        }

        public Length? X { get; }
        public Length? Y { get; }
        public Angle? R { get; }
    }
}

namespace Maps.Common.Extensions
{
    using Fei.Applications.Perseus.Base.Types;

    public static class TypeExtensions
    {
        public static Length ToBaseType(this Fei.Types.Length length)
        {
            return new Length(length.Meters);
        }

        public static Angle ToBaseType(this Fei.Types.Angle angle)
        {
            return Angle.FromRadians(angle.Radians);
        }
    }
}
