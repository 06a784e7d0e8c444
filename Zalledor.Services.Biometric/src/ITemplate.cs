namespace Zalledor.Services.Biometric
{
    /// <summary>
    /// A fingerprint template as the device produced it; each device casts it back to its own type.
    /// </summary>
    public interface ITemplate
    {
    }
}
