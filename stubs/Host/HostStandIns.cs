// Plain stand-ins for the host application's side of the library, written from its callers: a
// layers manager that records the annotation layers it is asked for, a visible layer that also
// serves as their parent group, a progress tracker and the caller's connection settings.
using System.Collections.Generic;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Fei.Types;
using Maps.Avizo.Common.Interfaces;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using Maps.Plugins.Interfaces.Services.DataImportService;
using Angle = Fei.Applications.Perseus.Base.Types.Angle;
using Length = Fei.Applications.Perseus.Base.Types.Length;

namespace Maps.Plugins.StandIns
{
    public class AnnotationLayer : ILayer
    {
        public string Name { get; set; }
        public ILayerGroup Parent { get; set; }
        public Position Position { get; set; }
        public Angle Rotation { get; set; }
        public Length Width { get; set; }
        public Length Height { get; set; }
        public bool CheckDisplayName { get; set; }
    }

    public class LayersManagerService : ILayersManagerService
    {
        public List<AnnotationLayer> CreatedLayers { get; } = new List<AnnotationLayer>();

        public ILayer CreateAnnotationLayer(string name, ILayerGroup parent, Position position, Angle rotation, Length width, Length height,
            IAnnotationManager annotationManager, bool checkDisplayName = true)
        {
            var layer = new AnnotationLayer { Name = name, Parent = parent, Position = position, Rotation = rotation, Width = width, Height = height, CheckDisplayName = checkDisplayName };
            CreatedLayers.Add(layer);
            return layer;
        }
    }

    public class VisibleLayer : IVisibleLayer, ILayerGroup
    {
        public StagePosition StagePosition { get; set; }
        public Fei.Types.Angle LayerRotation { get; set; }
        public Matrix AggregatedTransform { get; set; } = Matrix.Identity;
    }

    public class ProgressTracker : IProgressTracker
    {
        public List<double> Values { get; } = new List<double>();

        public void UpdateProgress(double progress)
        {
            Values.Add(progress);
        }
    }

    public class ConnectionSettings : IConnectionSettings
    {
        public string AvizoHost { get; set; }
        public string AvizoHostSharedPath { get; set; }
        public int AvizoPort { get; set; }
        public int MapsPort { get; set; }
        public string MapsHost { get; set; }
        public string MapsHostSharedPath { get; set; }
    }
}
