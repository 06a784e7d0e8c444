/*
 * Stores which version of the map-window hint the user has already seen.
 */
namespace GoogleMapsPlugin.Models
{
    public class MapDialogInfoVersionModel
    {
        public int Version { get; set; } = 0;
    }
}
