/*
 * Checks how rows of a comma-separated exchange file become areas of interest, and how those areas
 * become annotation layers. For areas it checks center, corners, rotation and area; for layers it
 * checks placement, naming, size and progress. It also checks how a missing column or a cancelled
 * token is handled. xUnit builds a new instance for each test, so each test writes its own
 * temporary file through Load and Dispose removes it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using Fei.Types;
using Maps.Avizo.Common;
using Maps.Avizo.Common.Helpers;
using Maps.Avizo.Common.Types;
using Maps.Plugins.StandIns;
using Xunit;

namespace Maps.Avizo.Common.Tests
{
    public class AreasAndLayersTests : IDisposable
    {
        const string Header = "BaryCenterX,BaryCenterY,EigenVec1X,EigenVec1Y,ExtentMin1,ExtentMax1,ExtentMin2,ExtentMax2";
        // Regions in the file's micrometers: a 6 x 2 axis-aligned one with an extent signed '+',
        // one only 0.04 nm tall, a 4 x 2 one whose axis turns counter-clockwise once Y is flipped,
        // and a 2 x 2 one.
        static readonly string[] Regions =
        {
            "30,40,1,0,-3,+3,-1,1",
            "50,50,1,0,-3,3,-0.00002,0.00002",
            "60,50,0.8,-0.6,-2,2,-1,1",
            "20,70,1,0,-1,1,-1,1"
        };
        /// <summary>
        /// This is the angle of region 2's axis (0.8, −0.6) once Y is flipped to (0.8, 0.6):
        /// atan2(0.6, 0.8) is about 36.87°, given here in degrees.
        /// </summary>
        static readonly double BRotation = Math.Atan2(0.6, 0.8) * 180 / Math.PI;

        readonly string exchangeFile = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(exchangeFile);
        }

        /// <summary>
        /// Writes a title line, then the header, then the rows. It loads them with the same 100 by
        /// 100 µm arguments the example program uses.
        /// </summary>
        IList<AvizoAreaOfInterest> Load(string header, params string[] rows)
        {
            File.WriteAllLines(exchangeFile, new[] { "Shape analysis", header }.Concat(rows));
            var um = LinearUnit.Micrometers;
            return MeasureFileReader.LoadAOIsFrom(exchangeFile, ',', new Length(100, um), new Length(100, um), new Length(0, um), new Length(0, um), 1, um);
        }

        static void AssertPoint(double x, double y, PointLength point)
        {
            Assert.Equal(x, point.X.GetValue(LinearUnit.Micrometers), 6);
            Assert.Equal(y, point.Y.GetValue(LinearUnit.Micrometers), 6);
        }

        static void AssertLayer(string name, double x, double y, double width, double height, double rotation, bool checkDisplayName, AnnotationLayer layer)
        {
            Assert.Equal(name, layer.Name);
            Assert.Equal(x, layer.Position.X.Value.Meters * 1e6, 6);
            Assert.Equal(y, layer.Position.Y.Value.Meters * 1e6, 6);
            // Every layer's position carries the input stage's rotation rather than the layer's
            // own rotation; that is 10° in the one test that calls this helper.
            Assert.Equal(10, layer.Position.R.Value.Degrees, 6);
            Assert.Equal(width, layer.Width.Meters * 1e6, 6);
            Assert.Equal(height, layer.Height.Meters * 1e6, 6);
            Assert.Equal(rotation, layer.Rotation.Degrees, 6);
            Assert.Equal(checkDisplayName, layer.CheckDisplayName);
        }

        [Fact]
        public void LoadAOIsFromPlacesEachRegionRelativeToTheLayer()
        {
            // The host may run under a culture whose decimal separator is a comma.
            CultureInfo previous = Thread.CurrentThread.CurrentCulture;
            // Under de-DE the comma is the decimal separator, but the rows use dots, as in 0.8, so
            // parsing must not follow the thread's culture.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                IList<AvizoAreaOfInterest> areas = Load(Header, Regions);

                Assert.Equal(4, areas.Count);
                // Region 0 sits at (30, 40) with half extents 3 and 1. Its corners lie around (30
                // − 50, 50 − 40) = (−20, 10), so the top right corner is (−17, 11). The expected
                // center is half a micrometre off, at (−19.5, 9.5). The area is 6 × 2 = 12.
                AssertPoint(-19.5, 9.5, areas[0].Center);
                AssertPoint(-17, 11, areas[0].CornerTopRight);
                AssertPoint(-17, 9, areas[0].CornerBottomRight);
                AssertPoint(-23, 11, areas[0].CornerTopLeft);
                Assert.Equal(0, areas[0].Rotation.Radians, 9);
                Assert.Equal(12, areas[0].GetArea(LinearUnit.Micrometers), 6);
                // Region 2's corners lie around (60 − 50, 50 − 50) = (10, 0), and its axis becomes
                // (0.8, 0.6). The top right corner is (10, 0) + 2·(0.8, 0.6) + 1·(−0.6, 0.8) =
                // (11, 2), and the bottom right is (12.2, 0.4).
                AssertPoint(10.5, -0.5, areas[2].Center);
                AssertPoint(11, 2, areas[2].CornerTopRight);
                AssertPoint(12.2, 0.4, areas[2].CornerBottomRight);
                AssertPoint(7.8, -0.4, areas[2].CornerTopLeft);
                Assert.Equal(BRotation * Math.PI / 180, areas[2].Rotation.Radians, 9);
                Assert.Equal(3.52, areas[2].GetArea(LinearUnit.Micrometers), 6);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = previous;
            }
        }

        [Fact]
        public void AddLayersCreatesOneLayerForEachAreaLargeEnough()
        {
            var manager = new LayersManagerService();
            var tracker = new ProgressTracker();
            var inputLayer = new VisibleLayer
            {
                StagePosition = new StagePosition { X = new Length(1000, LinearUnit.Micrometers), Y = new Length(2000, LinearUnit.Micrometers), R = new Angle(10, AngleUnit.Degrees) },
                LayerRotation = new Angle(90, AngleUnit.Degrees),
                AggregatedTransform = new Matrix(1, 0, 0, 1, 500e-6, 0)
            };
            var creator = new BaseAvizoLayersCreator(manager, null, Constants.DefaultUnit);

            // AddLayers returns the last layer it created, here the one made from region 3.
            var last = creator.AddLayers(inputLayer, Load(Header, Regions), inputLayer, "Roi", tracker, CancellationToken.None);

            // The 0.04 nm tall region is skipped and takes no name.
            Assert.Equal(3, manager.CreatedLayers.Count);
            Assert.Same(manager.CreatedLayers[2], last);
            Assert.All(manager.CreatedLayers, layer => Assert.Same(inputLayer, layer.Parent));
            // The expected positions fit this path: turn each area's center by the 90° layer
            // rotation, then add the stage (1000, 2000) µm and the transform's 500 µm shift in X.
            // So (−19.5, 9.5) becomes (−9.5, −19.5) and then (1490.5, 1980.5). A layer's rotation
            // is 90° plus the area's own angle, and only the first layer is created with
            // CheckDisplayName.
            AssertLayer("Roi", 1490.5, 1980.5, 6, 2, 90, true, manager.CreatedLayers[0]);
            AssertLayer("Roi (1)", 1500.5, 2010.5, 4, 2, 90 + BRotation, false, manager.CreatedLayers[1]);
            AssertLayer("Roi (2)", 1520.5, 1970.5, 2, 2, 90, false, manager.CreatedLayers[2]);
            // Progress is reported once per area, the skipped one included, in steps of 100 / 4.
            Assert.Equal(new[] { 25d, 50d, 75d, 100d }, tracker.Values);
        }

        [Fact]
        public void AxisAlignedAreaGivesALayerAsWideAsItIs()
        {
            var manager = new LayersManagerService();
            var inputLayer = new VisibleLayer { StagePosition = new StagePosition { X = new Length(0, LinearUnit.Meters), Y = new Length(0, LinearUnit.Meters) } };

            // No tracker or token is passed, and neither the stage nor the layer turns, so width
            // and height come straight from the extents: 6 and 2 µm.
            new BaseAvizoLayersCreator(manager, null, LinearUnit.Micrometers).AddLayers(inputLayer, Load(Header, Regions[0]), inputLayer, "Roi");

            AnnotationLayer layer = Assert.Single(manager.CreatedLayers);
            Assert.Equal(6e-6, layer.Width.Meters, 12);
            Assert.Equal(2e-6, layer.Height.Meters, 12);
            Assert.Equal(0, layer.Rotation.Degrees, 9);
        }

        [Fact]
        public void MissingColumnIsRejected()
        {
            // The header lacks ExtentMin2 and the row has seven values; the error message names
            // the missing column.
            var error = Assert.Throws<ArgumentException>(() => Load(Header.Replace(",ExtentMin2", ""), "30,40,1,0,-3,3,1"));
            Assert.Contains("ExtentMin2", error.Message);
        }

        [Fact]
        public void CancelledTokenGivesNoLayer()
        {
            var manager = new LayersManagerService();
            var inputLayer = new VisibleLayer { StagePosition = new StagePosition { X = new Length(0, LinearUnit.Meters), Y = new Length(0, LinearUnit.Meters) } };

            // An already cancelled token gives null and no layers, and the null tracker is
            // accepted.
            var last = new BaseAvizoLayersCreator(manager, null, LinearUnit.Micrometers).AddLayers(inputLayer, Load(Header, Regions), inputLayer, "Roi", null, new CancellationToken(true));

            Assert.Null(last);
            Assert.Empty(manager.CreatedLayers);
        }
    }
}
