using System.Text.Json.Serialization;

namespace Foundation.Shell.Contracts.V1.Mounts;

/// <summary>
/// Abstract base for all durable mount configurations.
/// <para>
/// Uses <c>[JsonPolymorphic]</c> with a <c>"kind"</c> discriminator so the backend
/// record and the contract projection can be reliably round-tripped without relying
/// on reflection alone. Derived types: <c>S3MountConfig</c>, <c>WebDavMountConfig</c>.
/// </para>
/// </summary>
[JsonPolymorphic(TypeDiscriminatorPropertyName = "kind")]
[JsonDerivedType(typeof(S3MountConfig),     "s3")]
[JsonDerivedType(typeof(WebDavMountConfig), "webdav")]
public abstract record MountConfig(
    MountId Id              /*primary key for mount*/,
    string  FriendlyName    /*explorer label*/,
    string  MountPoint      /*backend root path folder under root that will access this*/,
    long    CacheBudgetBytes/*backend caching policy - how much space used max*/,
    bool    ReadOnly,
    string? CredentialId /*reference to secrets*/
);
