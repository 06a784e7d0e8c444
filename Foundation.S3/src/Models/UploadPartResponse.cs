/*
 * Number and ETag of one uploaded part, sorted and quoted when the completion body is built.
 */
namespace Foundation.S3.Models;

public class UploadPartResponse
{
    public int PartNumber { get; set; }
    public string ETag { get; set; } = null!;
}
