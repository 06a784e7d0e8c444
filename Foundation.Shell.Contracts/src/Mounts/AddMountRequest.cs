/*
 * Defines the JSON body for adding a mount, with an S3 or a WebDAV variant. The "kind" field picks
 * the variant. Both variants carry the shared friendly name, mount point, cache budget in bytes
 * and read-only flag.
 */
using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// When System.Text.Json deserializes this abstract type, it uses the "kind" value ("s3" or
/// "webdav") to pick the concrete record.
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(AddS3MountRequest), "s3")]
[JsonDerivedType(typeof(AddWebDavMountRequest), "webdav")]
public abstract record AddMountRequest(
    [property: JsonPropertyName("friendlyName")] string FriendlyName,
    [property: JsonPropertyName("mountPoint")] string MountPoint,
    [property: JsonPropertyName("cacheBudgetBytes")] long CacheBudgetBytes,
    [property: JsonPropertyName("readOnly")] bool ReadOnly);

/// <summary>
/// The shared parameters are passed to the base record and reuse its inherited properties, so their
/// JSON names come from the base attributes. Only the S3-specific fields are named here.
/// </summary>
public record AddS3MountRequest(
    string FriendlyName,
    string MountPoint,
    long CacheBudgetBytes,
    bool ReadOnly,
    [property: JsonPropertyName("provider")] string Provider,
    [property: JsonPropertyName("endpoint")] string Endpoint,
    [property: JsonPropertyName("region")] string Region,
    [property: JsonPropertyName("bucket")] string Bucket,
    [property: JsonPropertyName("rootPrefix")] string RootPrefix,
    [property: JsonPropertyName("accessKey")] string AccessKey,
    [property: JsonPropertyName("secretKey")] string SecretKey)
    : AddMountRequest(FriendlyName, MountPoint, CacheBudgetBytes, ReadOnly);

public record AddWebDavMountRequest(
    string FriendlyName,
    string MountPoint,
    long CacheBudgetBytes,
    bool ReadOnly,
    [property: JsonPropertyName("baseUrl")] string BaseUrl,
    [property: JsonPropertyName("basePath")] string BasePath,
    [property: JsonPropertyName("credentials")] WebDavCredentials Credentials)
    : AddMountRequest(FriendlyName, MountPoint, CacheBudgetBytes, ReadOnly);

/// <summary>
/// Inside a WebDAV request, credentials carry their own "kind" discriminator, "basic" or "bearer".
/// It is separate from the outer request's "kind".
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(WebDavBasicCredentials), "basic")]
[JsonDerivedType(typeof(WebDavBearerCredentials), "bearer")]
public abstract record WebDavCredentials;
