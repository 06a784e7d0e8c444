/*
 * Event type name for metrics ticks, under the "metrics." prefix.
 */
namespace Foundation.Shell.Contracts.V1.Metrics;

public static class MetricsEventTypes
{
    public const string Tick = "metrics.tick";
}
