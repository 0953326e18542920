/*
 * Turns a list of areas of interest into annotation layers under a parent group. For each area,
 * AddLayers maps the centre and three corners from offsets on the input layer's stage into the
 * layer's transformed space with GetTransformedPointFromStagePosition. It derives width and height
 * from the corners and skips any area under 0.1 nm on either side. It adds up a rotation and hands
 * everything to the overridable CreateLayerFrom, which calls the layers manager service. The first
 * layer keeps the pattern name, the later ones get a numbered name, and progress is reported after
 * each area.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Fei.Types;
using Maps.Avizo.Common.Interfaces;
using Maps.Avizo.Common.Types;
using Maps.Common.Extensions;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DataImportService;
using Angle = Fei.Applications.Perseus.Base.Types.Angle;
using Length = Fei.Applications.Perseus.Base.Types.Length;

namespace Maps.Avizo.Common
{
    public class BaseAvizoLayersCreator : IAvizoLayersCreator
    {
        protected readonly IAnnotationManager annotationManager;
        /// <summary>
        /// Unit used for the intermediate corner arithmetic before sizes are turned back into base
        /// lengths.
        /// </summary>
        protected readonly LinearUnit currentUnit;
        protected readonly ILayersManagerService layersManagerService;

        public BaseAvizoLayersCreator(ILayersManagerService layersManagerService, IAnnotationManager annotationManager, LinearUnit currentUnit)
        {
            this.layersManagerService = layersManagerService;
            this.annotationManager = annotationManager;
            this.currentUnit = currentUnit;
        }

        /// <summary>
        /// Convenience overload with no progress tracking and no cancellation.
        /// </summary>
        public virtual ILayer AddLayers(IVisibleLayer inputLayer, IList<AvizoAreaOfInterest> areas, ILayerGroup parentNewLayer, string patternLayerName)
        {
            return AddLayers(inputLayer, areas, parentNewLayer, patternLayerName, null, CancellationToken.None);
        }

        public ILayer AddLayers(IVisibleLayer inputLayer, IList<AvizoAreaOfInterest> areas, ILayerGroup parentNewLayer, string patternLayerName, IProgressTracker tracker, CancellationToken cancellationToken)
        {
            // Holds only the most recent layer, so the caller gets the last area that passed the
            // size check, or null if none did or the list is empty.
            ILayer lastLayerCreated = null;
            double progress = 0d;
            int i = 1;
            string layerName = patternLayerName;
            foreach (AvizoAreaOfInterest area in areas)
            {
                // Cancelling returns null even when some layers were already created.
                if (cancellationToken.IsCancellationRequested) return null;
                // Each area adds an equal share, skipped ones included, so with 4 areas progress
                // goes 25, 50, 75, 100.
                progress += 100d / areas.Count;
                PointLength center = GetTransformedPointFromStagePosition(inputLayer, area.Center);
                PointLength topRight = GetTransformedPointFromStagePosition(inputLayer, area.CornerTopRight);
                PointLength bottomRight = GetTransformedPointFromStagePosition(inputLayer, area.CornerBottomRight);
                PointLength topLeft = GetTransformedPointFromStagePosition(inputLayer, area.CornerTopLeft);
                // The right edge (top-right minus bottom-right) gives the height, and the top edge
                // (top-right minus top-left) gives the width. For example, top-right (10,5) and
                // bottom-right (10,1) give a height of 4.
                var hVector = new Vector(topRight.X.GetValue(currentUnit) - bottomRight.X.GetValue(currentUnit), topRight.Y.GetValue(currentUnit) - bottomRight.Y.GetValue(currentUnit));

                var wVector = new Vector(topRight.X.GetValue(currentUnit) - topLeft.X.GetValue(currentUnit), topRight.Y.GetValue(currentUnit) - topLeft.Y.GetValue(currentUnit));

                var height = new Fei.Types.Length(hVector.Length, currentUnit).ToBaseType();
                var width = new Fei.Types.Length(wVector.Length, currentUnit).ToBaseType();

                // Degenerate areas are dropped without raising `i`, so numbering counts only the
                // layers actually created.
                if (height > Length.FromNanometers(0.1) && width > Length.FromNanometers(0.1))
                {
                    Angle matrixAngle = GetAngleFromMatrix(inputLayer.AggregatedTransform);

                    // The layer's own rotation, the area's rotation and the rotation in the
                    // aggregated transform are summed into the final layer angle.
                    Angle layerRotation = Angle.FromRadians(inputLayer.LayerRotation.Radians) + area.Rotation.ToBaseType() + matrixAngle;

                    // Only the first layer asks the service to check its display name.
                    lastLayerCreated = CreateLayerFrom(inputLayer, parentNewLayer, layerName, center, width, height, layerRotation, i == 1);

                    if (i == 1)
                    {
                        layerName =
                            $"{layerName} ({i})"; //Format the original name before automatically changing it
                    }
                    else
                    {
                        // Replaces every parenthesised number in the name. The names run "P", "P
                        // (1)", "P (2)", because the new number is written after the current layer
                        // is created.
                        layerName = Regex.Replace(layerName, "\\([0-9]+\\)", $"({i})");
                    }

                    i++;
                }

                tracker?.UpdateProgress(progress);
            }

            return lastLayerCreated;
        }

        /// <summary>
        /// The rotation is passed separately from the position. The position carries only X and Y
        /// from the origin point and R from the input layer's stage.
        /// </summary>
        protected virtual ILayer CreateLayerFrom(IVisibleLayer inputLayer, ILayerGroup parentNewLayer, string realLayerName, PointLength originPoint, Length width, Length height, Angle rotation, bool checkDisplayName = true)
        {
            Angle? angle = inputLayer.StagePosition.R?.ToBaseType();
            Length? xPosition = originPoint.X.ToBaseType();
            Length? yPosition = originPoint.Y.ToBaseType();
            var position = new Position(xPosition, yPosition, null, angle, null, null);

            return layersManagerService.CreateAnnotationLayer(realLayerName, parentNewLayer, position, rotation, width, height, annotationManager, checkDisplayName: checkDisplayName);
        }

        protected PointLength GetTransformedPointFromStagePosition(IVisibleLayer layer, PointLength length)
        {
            // Adds the area offset to the layer's stage position, working in metres.
            double x = layer.StagePosition.X.Value.Meters + length.X.GetValue(LinearUnit.Meters);
            double y = layer.StagePosition.Y.Value.Meters + length.Y.GetValue(LinearUnit.Meters);

            var pt = new Point(x, y);

            var matrix = Matrix.Identity;
            // Rotates about the stage position by the layer rotation, turning the stage-relative
            // point with the layer.
            matrix.RotateAt(Angle.FromRadians(layer.LayerRotation.Radians).Degrees, layer.StagePosition.X.Value.Meters, layer.StagePosition.Y.Value.Meters);

            pt = matrix.Transform(pt);

            // Then applies the layer's aggregated transform. The result is in metres.
            pt = layer.AggregatedTransform.Transform(pt);

            return new PointLength(pt.X, pt.Y, LinearUnit.Meters);
        }

        /// <summary>
        /// Transforms the unit x-vector. Vector multiplication ignores translation, so only
        /// rotation, scale and skew remain. Vector.AngleBetween returns a signed angle in degrees,
        /// for example 30 for a matrix that rotates by 30°.
        /// </summary>
        private Angle GetAngleFromMatrix(Matrix matrix)
        {
            var v0 = new Vector(1, 0);
            Vector v1 = Vector.Multiply(v0, matrix);

            return new Angle(Vector.AngleBetween(v0, v1), Angle.AngleUnit.Degrees);
        }
    }
}
