/*
 * Runs the library end to end from the command line and prints each result: it fills the
 * connection settings through the settings view model, checks the TCP link to the tool, converts
 * the exchange file's path for the tool, reads the file's areas of interest and turns them into
 * annotation layers. Apply must run before the check and the conversion, because both read the
 * values it writes into settings. The connection factory is registered before the check, which
 * looks it up through the service locator.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using Fei.Types;
using Maps.Avizo.Common.Helpers;
using Maps.Avizo.Common.ViewModels;
using Maps.Common.TcpConnection;
using Maps.Common.TcpConnection.Interfaces;
using Maps.Plugins.Services.ServiceLocator;
using Maps.Plugins.StandIns;

namespace Maps.Avizo.Common.Example
{
    /// <summary>
    /// Plays the host's part: mono Maps.Avizo.Common.Example.exe EXCHANGE_FILE LISTENER_PORT. The
    /// exchange file's folder is the shared folder on both sides.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // With the invariant culture, the :0.### formats below print a dot as the decimal
            // separator whatever the machine's culture is.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // args[0] is the exchange file and args[1] the tool's port. With fewer arguments the
            // indexing throws, and a non-numeric port makes int.Parse throw.
            string exchangeFile = Path.GetFullPath(args[0]);
            string sharedFolder = Path.GetDirectoryName(exchangeFile);
            var settings = new ConnectionSettings { AvizoPort = int.Parse(args[1]) };

            var viewModel = new SettingsViewModel(settings)
            {
                MapsIpAddress = "127.0.0.1",
                AvizoIpAddress = "127.0.0.1",
                MapsSharedFolder = sharedFolder,
                AvizoSharedFolder = sharedFolder
            };
            Console.WriteLine($"Settings valid: {viewModel.IsValid}; apply: {viewModel.Apply()}");

            ServiceLocator.Register<ITcpConnectionFactory>(new TcpConnectionFactory());
            var protocol = new BaseExchangeProtocol<ConnectionSettings>("Avizo", settings);
            bool ready = protocol.IsConnectionReady(CancellationConnection.GetToken(), TimeSpan.FromSeconds(5), out string message);
            Console.WriteLine($"Connection ready: {ready}; {message}");

            // The last argument is a hint that appears in the error thrown for a file outside
            // MapsHostSharedPath. That cannot happen here, since the file's own folder is the
            // shared folder.
            Console.WriteLine("Exchange file as the tool sees it: " + AvizoAppHelper.ConvertForAvizoSharedFolder(settings, exchangeFile, " Put the exchange file in the shared folder."));

            var um = LinearUnit.Micrometers;
            // These are the same arguments the tests use, so a row at (30, 40) µm comes back
            // centred at (−19.5, 9.5) µm.
            var areas = MeasureFileReader.LoadAOIsFrom(exchangeFile, ',', new Length(100, um), new Length(100, um), new Length(0, um), new Length(0, um), 1, um);
            foreach (var area in areas)
            {
                Console.WriteLine($"Area: center ({area.Center.X.GetValue(um):0.###}, {area.Center.Y.GetValue(um):0.###}) um, rotation {area.Rotation.Radians * 180 / Math.PI:0.###} deg, area {area.GetArea(um):0.###} um2");
            }

            var layersManager = new LayersManagerService();
            var tracker = new ProgressTracker();
            var inputLayer = new VisibleLayer { StagePosition = new StagePosition { X = new Length(1000, um), Y = new Length(2000, um) } };
            new BaseAvizoLayersCreator(layersManager, null, Constants.DefaultUnit).AddLayers(inputLayer, areas, inputLayer, "Roi", tracker, CancellationToken.None);
            foreach (var layer in layersManager.CreatedLayers)
            {
                Console.WriteLine($"Layer {layer.Name}: position ({layer.Position.X.Value.Meters * 1e6:0.###}, {layer.Position.Y.Value.Meters * 1e6:0.###}) um, width {layer.Width.Meters * 1e6:0.###} um, height {layer.Height.Meters * 1e6:0.###} um, rotation {layer.Rotation.Degrees:0.###} deg");
            }

            // The tracker gets one value per area, ending at 100 once all areas are handled.
            Console.WriteLine($"Progress: {tracker.Values[tracker.Values.Count - 1]:0.###}");
        }
    }
}
