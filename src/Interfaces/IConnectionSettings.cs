/*
 * Holds the host names and shared-folder paths for both the Avizo and Maps sides, plus their
 * ports, which are read-only here.
 */
namespace Maps.Avizo.Common.Interfaces
{
    public interface IConnectionSettings
    {
        string AvizoHost { get; set; }
        string AvizoHostSharedPath { get; set; }
        int AvizoPort { get; }
        int MapsPort { get; }
        string MapsHost { get; set; }
        string MapsHostSharedPath { get; set; }
    }
}
