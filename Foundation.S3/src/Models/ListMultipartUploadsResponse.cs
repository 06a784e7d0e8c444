/*
 * One page of pending multipart uploads with its truncation flag and next-page markers.
 * InitiatedUtc is default(DateTime) when the timestamp could not be parsed.
 */
using System;
using System.Collections.Generic;

namespace Foundation.S3.Models;

public class MultipartUpload
{
    public string Key { get; set; } = null!;
    public string UploadId { get; set; } = null!;
    public DateTime InitiatedUtc { get; set; }
}

public class ListMultipartUploadsResponse
{
    public List<MultipartUpload> Uploads { get; } = new();
    public bool IsTruncated { get; set; }
    public string? NextKeyMarker { get; set; }
    public string? NextUploadIdMarker { get; set; }
}
