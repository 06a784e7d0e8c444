/*
 * Holds a hash's algorithm name, encoding and value as strings for JSON.
 */
namespace MimeTia.InovoiceSend
{
    public class Hashsha
    {
        public string algorithm { get; set; }
        public string encoding { get; set; }
        public string value { get; set; }
    }
}
