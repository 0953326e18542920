// Stand-in for the host application's plug-in SDK (Maps.Plugins): the layer and service
// interfaces that the library calls, and the service locator that the host fills.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Fei.Types;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using Angle = Fei.Applications.Perseus.Base.Types.Angle;
using Length = Fei.Applications.Perseus.Base.Types.Length;

namespace Maps.Plugins.Interfaces
{
    public interface ILayer
    {
    }

    public interface ILayerGroup : ILayer
    {
    }

    public interface IVisibleLayer : ILayer
    {
        StagePosition StagePosition { get; }
        Fei.Types.Angle LayerRotation { get; }
        Matrix AggregatedTransform { get; }
    }
}

namespace Maps.Plugins.Interfaces.Services
{
    public interface IAnnotationManager
    {
    }

    public interface ILayersManagerService
    {
        ILayer CreateAnnotationLayer(string name, ILayerGroup parent, Position position, Angle rotation, Length width, Length height,
            IAnnotationManager annotationManager, bool checkDisplayName = true);
    }
}

namespace Maps.Plugins.Interfaces.Services.DataImportService
{
    public interface IProgressTracker
    {
        void UpdateProgress(double progress);
    }
}

namespace Maps.Plugins.Interfaces.Services.ServiceLocator
{
    public interface IPluginsServiceLocator
    {
        T GetService<T>();
    }
}

namespace Maps.Plugins.Services.ServiceLocator
{
    /// <summary>
    /// What the host registers is kept for the whole process, so every locator instance returns it.
    /// </summary>
    public class ServiceLocator : IPluginsServiceLocator
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static void Register<T>(T service)
        {
            lock (services) services[typeof(T)] = service;
        }

        public T GetService<T>()
        {
            lock (services) return services.TryGetValue(typeof(T), out object service) ? (T)service : default(T);
        }
    }
}
