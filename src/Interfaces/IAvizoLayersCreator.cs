/*
 * Defines how new layers are built under a parent group from an input layer, a list of Avizo areas
 * of interest and a name pattern. One overload also reports progress and accepts cancellation.
 */
using Maps.Avizo.Common.Types;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.DataImportService;
using System.Collections.Generic;
using System.Threading;

namespace Maps.Avizo.Common.Interfaces
{
    public interface IAvizoLayersCreator
    {
        ILayer AddLayers(IVisibleLayer inputLayer, IList<AvizoAreaOfInterest> areas, ILayerGroup parentNewLayer, string patternLayerName,
            IProgressTracker tracker, CancellationToken cancellationToken);

        ILayer AddLayers(IVisibleLayer inputLayer, IList<AvizoAreaOfInterest> areas, ILayerGroup parentNewLayer, string patternLayerName);
    }
}
