namespace Zalledor.Security.Certificates
{
    /// <summary>
    /// A certificate a home-banking format can use as client or server certificate.
    /// </summary>
    public interface ICertificate
    {
    }
}
