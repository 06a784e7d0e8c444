namespace Zalledor.Logic
{
    /// <summary>
    /// Who may call a controller of the API.
    /// </summary>
    public enum ApiLevel
    {
        User
    }

    /// <summary>
    /// How a call of a controller is secured.
    /// </summary>
    public enum ApiSecurityLevel
    {
        Eskalation
    }
}
