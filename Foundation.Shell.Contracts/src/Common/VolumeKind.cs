/*
 * Classifies a volume; explicit numbers pin each member, and Unknown is the zero default.
 */
namespace Foundation.Shell.Contracts.V1.Common;

public enum VolumeKind
{
    Unknown          = 0,
    LocalFixed       = 1,
    LocalRemovable   = 2,
    LocalOptical     = 3,
    NetworkShare     = 4,
    FoundationCloud  = 5,
    Ramdisk          = 6,
}
