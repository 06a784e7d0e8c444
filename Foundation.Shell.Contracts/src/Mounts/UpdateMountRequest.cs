/*
 * Update requests for one mount: shared settings sit in an abstract base record, and S3 or WebDAV
 * specifics sit in derived records. System.Text.Json picks the concrete record from a "kind"
 * property.
 */
using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// JSON with "kind": "s3" becomes UpdateS3MountRequest, and "webdav" becomes
/// UpdateWebDavMountRequest.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(UpdateS3MountRequest), "s3")]
[JsonDerivedType(typeof(UpdateWebDavMountRequest), "webdav")]
public abstract record UpdateMountRequest(
    MountId Id,
    string FriendlyName,
    string MountPoint,
    long CacheBudgetBytes,
    bool ReadOnly);

/// <summary>
/// Endpoint and RootPrefix may be null. Region, Bucket and both keys are non-nullable strings.
/// </summary>
public record UpdateS3MountRequest(
    MountId Id,
    string FriendlyName,
    string MountPoint,
    long CacheBudgetBytes,
    bool ReadOnly,
    string Provider,
    string? Endpoint,
    string Region,
    string Bucket,
    string? RootPrefix,
    string AccessKey,
    string SecretKey) : UpdateMountRequest(Id, FriendlyName, MountPoint, CacheBudgetBytes, ReadOnly);

/// <summary>
/// Credentials takes either WebDavCredentials subtype.
/// </summary>
public record UpdateWebDavMountRequest(
    MountId Id,
    string FriendlyName,
    string MountPoint,
    long CacheBudgetBytes,
    bool ReadOnly,
    string BaseUrl,
    string BasePath,
    WebDavCredentials Credentials) : UpdateMountRequest(Id, FriendlyName, MountPoint, CacheBudgetBytes, ReadOnly);
