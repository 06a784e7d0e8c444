/*
 * Request op name for a metrics subscription, under the "metrics." prefix.
 */
namespace Foundation.Shell.Contracts.V1.Metrics;

public static class MetricsOps
{
    public const string Subscribe = "metrics.subscribe";
}
