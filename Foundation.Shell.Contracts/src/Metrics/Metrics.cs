/*
 * Declares metrics message records: a subscribe request wraps a scope of volumes and an interval,
 * its response returns a subscription id string, and tick events carry per-volume readings.
 */
using Foundation.Shell.Contracts.V1.Common;

namespace Foundation.Shell.Contracts.V1.Metrics;

public record PerVolumeMetrics(
    VolumeId Volume,
    long BytesReadPerSec,
    long BytesWrittenPerSec,
    int ReadIoPerSec,
    int WriteIoPerSec,
    double? CacheHitRate,
    int? WriteBackQueueDepth,
    double? SpentDollarsThisSession);
/// <summary>
/// Record equality compares the Volumes array by reference, not by its elements.
/// </summary>
public record MetricsTickEvent(System.DateTime AsOfUtc, PerVolumeMetrics[] Volumes);
public record MetricsSubscriptionScope(VolumeId[] Volumes, int IntervalMs);
public record SubscribeMetricsRequest(MetricsSubscriptionScope Scope);
public record SubscribeMetricsResponse(string SubscriptionId);
