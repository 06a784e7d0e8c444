/*
 * Request op names for mounts, all under the "mounts." prefix. The part after the dot is
 * camelCase, matching MountEventTypes and the other op classes.
 */
namespace Foundation.Shell.Contracts.V1.Mounts;

public static class MountOps
{
    public const string List        = "mounts.list";
    public const string Get         = "mounts.get";
    public const string Add         = "mounts.add";
    public const string Remove      = "mounts.remove";
    public const string Rename      = "mounts.rename";
    public const string Subscribe   = "mounts.subscribe";
    public const string GetAudit    = "mounts.getAudit";
    public const string Update      = "mounts.update";
    public const string GetQueue    = "mounts.getQueue";
}
