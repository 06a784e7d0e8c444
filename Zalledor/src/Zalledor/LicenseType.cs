namespace Zalledor
{
    /// <summary>
    /// The edition a licence is for.
    /// </summary>
    public enum LicenseType
    {
        Standard,
        Komornik
    }
}
