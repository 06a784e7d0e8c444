/*
 * Pairs a file size with its hash; the constructor pre-creates hashSHA, so it starts out non-null.
 */
namespace MimeTia.InovoiceSend
{
    public class Invoicehash
    {
        public Invoicehash()
        {
            hashSHA = new Hashsha();
        }
        public int fileSize { get; set; }
        public Hashsha hashSHA { get; set; }
    }
}
