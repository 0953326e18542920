/*
 * Tests the settings view model and the path conversion. Edits change only the view model's own
 * values and raise its events until Apply writes them into the settings object. ImportSettings
 * reads them back without marking the model dirty, and validation messages come through the
 * indexer. Conversion swaps the shared-folder prefix and escapes spaces. xUnit makes a new
 * instance for each test, so each test starts from empty settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Maps.Avizo.Common.Helpers;
using Maps.Avizo.Common.ViewModels;
using Maps.Plugins.StandIns;
using Maps.Plugins.ViewModels;
using Maps.Plugins.ViewModels.Interfaces;
using Xunit;

namespace Maps.Avizo.Common.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// An existing folder, so it passes the accessibility check that ValidationRules exercises.
        /// </summary>
        readonly string folder = Path.GetTempPath();
        readonly ConnectionSettings settings = new ConnectionSettings();

        [Fact]
        public void ViewModelEditsACopyAndAppliesIt()
        {
            var viewModel = new SettingsViewModel(settings);
            var changed = new List<string>();
            int settingsChanged = 0, verifyChanged = 0;
            viewModel.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            viewModel.AreSettingsChanged += (sender, e) => settingsChanged++;
            viewModel.AreVerifyConnectionChanged += (sender, e) => verifyChanged++;

            viewModel.MapsIpAddress = "maps-pc";
            viewModel.AvizoIpAddress = "avizo-pc";
            viewModel.MapsSharedFolder = folder;
            viewModel.AvizoSharedFolder = "/mnt/exchange";

            Assert.Contains(nameof(SettingsViewModel.AvizoSharedFolder), changed);
            Assert.Contains(nameof(SettingsViewModel.IsValid), changed);
            Assert.True(settingsChanged > 0 && verifyChanged > 0);
            Assert.True(viewModel.IsValid && viewModel.CanVerifyConnection && viewModel.IsDirty);
            // Nothing reaches settings before Apply.
            Assert.Null(settings.MapsHost);

            Assert.Equal(ApplySettingsResult.Success, viewModel.Apply());
            Assert.False(viewModel.IsDirty);
            Assert.Equal(("maps-pc", "avizo-pc", folder, "/mnt/exchange"), (settings.MapsHost, settings.AvizoHost, settings.MapsHostSharedPath, settings.AvizoHostSharedPath));
        }

        [Fact]
        public void ImportSettingsReadsThemBackClean()
        {
            settings.MapsHost = "maps-pc";
            settings.AvizoHost = "avizo-pc";
            settings.MapsHostSharedPath = folder;
            settings.AvizoHostSharedPath = "/mnt/exchange";
            var viewModel = new SettingsViewModel(settings);

            viewModel.ImportSettings();

            Assert.Equal(("maps-pc", "avizo-pc", folder, "/mnt/exchange"), (viewModel.MapsIpAddress, viewModel.AvizoIpAddress, viewModel.MapsSharedFolder, viewModel.AvizoSharedFolder));
            Assert.False(viewModel.IsDirty);
        }

        [Fact]
        public void ValidationRules()
        {
            var viewModel = new SettingsViewModel(settings);
            // With all four values null, the view model counts as valid.
            Assert.True(viewModel.IsValid);

            viewModel.AvizoSharedFolder = "/mnt/exchange";
            // A random folder under temp that does not exist makes IsValid false and gives the
            // indexer's error message.
            viewModel.MapsSharedFolder = Path.Combine(folder, Guid.NewGuid().ToString());
            Assert.False(viewModel.IsValid);
            Assert.Equal("Folder path is not accessible.", viewModel[nameof(SettingsViewModel.MapsSharedFolder)]);

            viewModel.MapsSharedFolder = folder;
            Assert.True(viewModel.IsValid);
            Assert.Equal(string.Empty, viewModel[nameof(SettingsViewModel.MapsSharedFolder)]);
            // A single space makes the setter throw ValidationException, yet the value is kept,
            // and IsDirty is false afterwards.
            Assert.Throws<ValidationException>(() => viewModel.MapsSharedFolder = " ");
            Assert.Equal(" ", viewModel.MapsSharedFolder);
            Assert.False(viewModel.IsDirty);
        }

        [Fact]
        public void ConvertForAvizoSharedFolderSwapsTheSharedPrefix()
        {
            settings.MapsHostSharedPath = "/data/maps share/";
            settings.AvizoHostSharedPath = "/mnt/avizo share";

            // The Maps prefix /data/maps share/ is replaced by /mnt/avizo share, and every space
            // is escaped with a backslash. With isLocal the path keeps its own prefix and only the
            // spaces are escaped.
            Assert.Equal(@"/mnt/avizo\ share/run\ 1/aois.csv", AvizoAppHelper.ConvertForAvizoSharedFolder(settings, "/data/maps share/run 1/aois.csv", " Check."));
            Assert.Equal(@"/tmp/run\ 1/aois.csv", AvizoAppHelper.ConvertForAvizoSharedFolder(settings, "/tmp/run 1/aois.csv", " Check.", isLocal: true));
        }

        [Fact]
        public void ConvertRejectsPathsOutsideTheSharedFolder()
        {
            settings.MapsHostSharedPath = "/x/s";
            settings.AvizoHostSharedPath = "/y";

            // A path outside the shared folder throws, and the hint text appears in the message.
            Assert.Contains(" Check.", Assert.Throws<InvalidOperationException>(() => AvizoAppHelper.ConvertForAvizoSharedFolder(settings, "/other/a.csv", " Check.")).Message);
            // /x/s2 starts with the string /x/s but is not inside that folder, and it is rejected
            // too.
            Assert.Throws<InvalidOperationException>(() => AvizoAppHelper.ConvertForAvizoSharedFolder(settings, "/x/s2/a.csv", " Check."));
        }
    }
}
