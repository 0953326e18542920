/*
 * Reads the rows of an Avizo shape-analysis export and turns each one into a rotated rectangular
 * area of interest. It first waits until the file can be opened with no sharing. It then finds
 * each needed column in the header and parses the values with the invariant culture. It builds the
 * rectangle's corners from the barycenter, the first eigenvector and the extents, then shifts them
 * into coordinates centred on the input layer with the y axis flipped.
 */
using Fei.Types;
using Maps.Avizo.Common.Types;
using Maps.Common.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using LinearUnit = Fei.Types.LinearUnit;

// ReSharper disable StringLiteralTypo

namespace Maps.Avizo.Common.Helpers
{
    public static class MeasureFileReader
    {
        public static IList<AvizoAreaOfInterest> LoadAOIsFrom(string measuresFilePath, char separatorField, Length inputLayerWidth, Length inputLayerHeight,
            Length offsetX, Length offsetY, double voxelSize, LinearUnit exchangeUnit)
        {
            var areas = new List<AvizoAreaOfInterest>();

            // This spins with no delay until an exclusive open succeeds; a missing file also
            // raises an IOException subclass, so the loop keeps waiting for it.
            bool isFileReady = false;
            // Keep trying until the file is written
            do
            {
                try
                {
                    using (File.Open(measuresFilePath, FileMode.Open, FileAccess.Read, FileShare.None))
                    {
                        isFileReady = true;
                    }
                }
                catch (IOException)
                {
                }
            } while (!isFileReady);

            using (CultureBlock.UseInvariantCulture())
            {
                // The first line of the file is dropped, the second is the header, and data rows
                // start at the third line; a file with fewer than two lines makes First throw.
                var lines = File.ReadAllLines(measuresFilePath, Encoding.UTF8).Skip(1);
                var header = lines.First().Split(separatorField);

                foreach (var line in lines.Skip(1))
                {
                    var row = line.Split(separatorField);
                    var barycenter = new Vector(GetCellValue(row, header, MeasureShapeAnalysisFields.BarycenterX), GetCellValue(row, header, MeasureShapeAnalysisFields.BarycenterY));
                    var coordSysVectorX = GetCellValue(row, header, MeasureShapeAnalysisFields.Vector1X);
                    var coordSysVectorY = GetCellValue(row, header, MeasureShapeAnalysisFields.Vector1Y);
                    var eigenVec1 = new Vector(coordSysVectorX, coordSysVectorY);
                    // The second axis is the first rotated by +90°, so (1,0) gives (0,1).
                    var eigenVec2 = new Vector(-coordSysVectorY, coordSysVectorX);
                    var extentMin1 = GetCellValue(row, header, MeasureShapeAnalysisFields.ExtentMin1);
                    var extentMin2 = GetCellValue(row, header, MeasureShapeAnalysisFields.ExtentMin2);
                    var extentMax1 = GetCellValue(row, header, MeasureShapeAnalysisFields.ExtentMax1);
                    var extentMax2 = GetCellValue(row, header, MeasureShapeAnalysisFields.ExtentMax2);
                    // The y component is negated to match the flipped y of
                    // GetPointRelativeToTileset; for an eigenvector (0,1) the result is -90
                    // degrees.
                    var angle = Vector.AngleBetween(new Vector(1, 0), new Vector(coordSysVectorX, -coordSysVectorY));

                    // With barycenter (0,0), axes (1,0) and (0,1), and extents -2..2 and -1..1,
                    // the corners are TR (2,-1), BR (2,1) and TL (-2,-1), and the center is (0,0).
                    var aoiTopRight = barycenter + extentMax1 * eigenVec1 + extentMin2 * eigenVec2;
                    var aoiBottomRight = barycenter + extentMax1 * eigenVec1 + extentMax2 * eigenVec2;
                    var aoiTopLeft = barycenter + extentMin1 * eigenVec1 + extentMin2 * eigenVec2;
                    var aoiCenter = (aoiTopLeft + aoiBottomRight) / 2;

                    // Only the center gets the half-voxel shift; the corners are passed unshifted.
                    var area = new AvizoAreaOfInterest
                    {
                        Center = 
                            GetPointRelativeToTileset(inputLayerWidth, inputLayerHeight, offsetX, offsetY, aoiCenter.X + voxelSize / 2, aoiCenter.Y + voxelSize / 2, exchangeUnit),
                        CornerTopRight = GetPointRelativeToTileset(inputLayerWidth, inputLayerHeight, offsetX, offsetY, aoiTopRight.X, aoiTopRight.Y, exchangeUnit),
                        CornerBottomRight = GetPointRelativeToTileset(inputLayerWidth, inputLayerHeight, offsetX, offsetY, aoiBottomRight.X, aoiBottomRight.Y, exchangeUnit),
                        CornerTopLeft = GetPointRelativeToTileset(inputLayerWidth, inputLayerHeight, offsetX, offsetY, aoiTopLeft.X, aoiTopLeft.Y, exchangeUnit),
                        Rotation = new Angle(angle, AngleUnit.Degrees)
                    };
                    areas.Add(area);
                }
            }
            return areas;
        }

        private static double GetCellValue(string[] row, string[] columnNamesList, string columnName)
        {
            // Parsing runs inside the caller's invariant-culture block; a short row throws
            // IndexOutOfRangeException and non-numeric text throws FormatException.
            return double.Parse(row[GetPosition(columnNamesList, columnName)]);
        }

        private static int GetPosition(string[] columnNamesList, string columnName)
        {
            for (var index = 0; index < columnNamesList.Length; index++)
            {
                // This is a substring match and the first matching column wins, so a header with
                // extra text around the field name is still found.
                if (columnNamesList[index].Contains(columnName))
                {
                    return index;
                }
            }
            throw new ArgumentException("Column " + columnName + " not found in Avizo/Amira exchange file");
        }

        private static PointLength GetPointRelativeToTileset(Length layerWidth, Length layerHeight, Length offsetX, Length offsetY, double x
            , double y, LinearUnit unit)
        {
            // This moves the origin to the layer center and points y upward; with width 10, height
            // 6 and zero offsets, point (5,3) maps to (0,0) and (0,0) maps to (-5,3).
            return new PointLength(
                offsetX.GetValue(unit) + x - layerWidth.GetValue(unit) / 2,
                layerHeight.GetValue(unit) / 2 - y - offsetY.GetValue(unit), unit);
        }
    }
}
