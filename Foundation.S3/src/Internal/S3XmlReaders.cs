/*
 * Turns S3 XML response bodies into the model objects, and builds the one request body that
 * completes a multipart upload. Every parser loads the text with XDocument.Parse and reads
 * elements through Child and Children, which match on local name only. Optional numbers and
 * timestamps are read with TryParse, so a missing or malformed value leaves the property at its
 * default instead of failing. Several parsers return an empty result for blank input, and some
 * also catch parse errors. ParseListObjectsV2, ParseInitiateMultipart and ParseCompleteMultipart
 * let XDocument.Parse throw on blank or malformed text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Foundation.S3.Models;

namespace Foundation.S3.Internal;

internal static class S3XmlReaders
{
    /// <summary>
    /// Returns the first direct child whose local name matches. The XML namespace is ignored, so
    /// elements under a default namespace are still found by bare name. Returns null when parent is
    /// null or no child matches.
    /// </summary>
    private static XElement? Child(this XElement parent, string localName) =>
        parent?.Elements().FirstOrDefault(e => e.Name.LocalName == localName);

    /// <summary>
    /// Does the same match over all direct children, not descendants, in document order. It yields
    /// an empty sequence rather than null, so the foreach loops need no null check.
    /// </summary>
    private static IEnumerable<XElement> Children(this XElement parent, string localName) =>
        parent?.Elements().Where(e => e.Name.LocalName == localName) ?? Enumerable.Empty<XElement>();

    /// <summary>
    /// Reads one ListObjectsV2 page. There is no blank-input guard, so empty or malformed text
    /// throws from XDocument.Parse.
    /// </summary>
    public static ListObjectsV2Response ParseListObjectsV2(string xml)
    {
        var doc = XDocument.Parse(xml);
        var root = doc.Root!;
        // IsTruncated is true only for the text "true" in any letter case, and false when the
        // element is missing. Missing string elements stay null.
        var response = new ListObjectsV2Response
        {
            BucketName = root.Child("Name")?.Value,
            Prefix = root.Child("Prefix")?.Value,
            Delimiter = root.Child("Delimiter")?.Value,
            IsTruncated = string.Equals(root.Child("IsTruncated")?.Value, "true", StringComparison.OrdinalIgnoreCase),
            NextContinuationToken = root.Child("NextContinuationToken")?.Value
        };

        // KeyCount and MaxKeys stay 0 when the element is absent or is not an invariant-culture
        // integer.
        if (int.TryParse(root.Child("KeyCount")?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var keyCount))
            response.KeyCount = keyCount;
        if (int.TryParse(root.Child("MaxKeys")?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var maxKeys))
            response.MaxKeys = maxKeys;

        foreach (var contentEl in root.Children("Contents"))
        {
            // Key is null when its element is absent; the ! only silences the nullable warning.
            // ETag becomes "" when absent and otherwise loses its surrounding quotes, so a quoted
            // "abc" is stored as abc.
            var obj = new S3Object
            {
                Key = contentEl.Child("Key")?.Value!,
                ETag = (contentEl.Child("ETag")?.Value ?? "").Trim('"'),
                StorageClass = contentEl.Child("StorageClass")?.Value
            };
            // Size stays 0 when it is missing or unparsable. The long type holds sizes above the
            // int range.
            if (long.TryParse(contentEl.Child("Size")?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var size))
                obj.Size = size;

            var lastModified = contentEl.Child("LastModified")?.Value;
            // AssumeUniversal treats a timestamp without an offset as UTC, and AdjustToUniversal
            // converts one that has an offset, so a value at +02:00 moves back two hours. An
            // unparsable value leaves LastModified at default(DateTime).
            if (DateTime.TryParse(lastModified, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
                obj.LastModified = dt;

            response.Contents.Add(obj);
        }

        // Only the Prefix child of each CommonPrefixes element is read, and missing or empty
        // prefixes are skipped.
        foreach (var prefEl in root.Children("CommonPrefixes"))
        {
            var p = prefEl.Child("Prefix")?.Value;
            if (!string.IsNullOrEmpty(p))
                response.CommonPrefixes.Add(p!);
        }

        return response;
    }

    /// <summary>
    /// Blank input returns an empty response. Malformed text still throws, because there is no try
    /// block.
    /// </summary>
    public static ListObjectVersionsResponse ParseListObjectVersions(string xml)
    {
        var response = new ListObjectVersionsResponse();
        if (string.IsNullOrWhiteSpace(xml)) return response;

        var root = XDocument.Parse(xml).Root!;
        response.BucketName = root.Child("Name")?.Value;
        response.Prefix = root.Child("Prefix")?.Value;
        response.Delimiter = root.Child("Delimiter")?.Value;
        response.KeyMarker = root.Child("KeyMarker")?.Value;
        response.VersionIdMarker = root.Child("VersionIdMarker")?.Value;
        response.NextKeyMarker = root.Child("NextKeyMarker")?.Value;
        response.NextVersionIdMarker = root.Child("NextVersionIdMarker")?.Value;
        response.IsTruncated = string.Equals(root.Child("IsTruncated")?.Value, "true", StringComparison.OrdinalIgnoreCase);
        if (int.TryParse(root.Child("MaxKeys")?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var maxKeys))
            response.MaxKeys = maxKeys;

        // Versions and delete markers go into separate lists, so their interleaved order in the
        // document is lost, though order within each list is kept.
        foreach (var versionEl in root.Children("Version"))
        {
            var v = new S3ObjectVersion
            {
                Key = versionEl.Child("Key")?.Value!,
                VersionId = versionEl.Child("VersionId")?.Value,
                IsLatest = string.Equals(versionEl.Child("IsLatest")?.Value, "true", StringComparison.OrdinalIgnoreCase),
                ETag = (versionEl.Child("ETag")?.Value ?? "").Trim('"'),
                StorageClass = versionEl.Child("StorageClass")?.Value
            };
            if (long.TryParse(versionEl.Child("Size")?.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var size))
                v.Size = size;
            var lastModified = versionEl.Child("LastModified")?.Value;
            if (DateTime.TryParse(lastModified, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
                v.LastModified = dt;
            response.Versions.Add(v);
        }

        foreach (var dmEl in root.Children("DeleteMarker"))
        {
            // Only key, version id, latest flag and time are read for a delete marker.
            var dm = new S3DeleteMarker
            {
                Key = dmEl.Child("Key")?.Value!,
                VersionId = dmEl.Child("VersionId")?.Value,
                IsLatest = string.Equals(dmEl.Child("IsLatest")?.Value, "true", StringComparison.OrdinalIgnoreCase)
            };
            var lastModified = dmEl.Child("LastModified")?.Value;
            if (DateTime.TryParse(lastModified, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
                dm.LastModified = dt;
            response.DeleteMarkers.Add(dm);
        }

        foreach (var prefEl in root.Children("CommonPrefixes"))
        {
            var p = prefEl.Child("Prefix")?.Value;
            if (!string.IsNullOrEmpty(p))
                response.CommonPrefixes.Add(p!);
        }

        return response;
    }

    /// <summary>
    /// Bucket elements are found with Descendants at any depth, so no wrapping element has to be
    /// walked. Entries without a name are skipped, and CreationDate stays default when it cannot be
    /// parsed.
    /// </summary>
    public static ListBucketsResponse ParseListBuckets(string xml)
    {
        var response = new ListBucketsResponse();
        if (string.IsNullOrWhiteSpace(xml)) return response;
        var doc = XDocument.Parse(xml);

        foreach (var bucket in doc.Descendants().Where(e => e.Name.LocalName == "Bucket"))
        {
            var name = bucket.Child("Name")?.Value;
            if (string.IsNullOrEmpty(name)) continue;
            var creation = bucket.Child("CreationDate")?.Value;
            var b = new S3Bucket
            {
                Name = name!,
            };
            if (DateTime.TryParse(creation, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var created))
                b.CreationDate = created;
            response.Buckets.Add(b);
        }
        return response;
    }

    /// <summary>
    /// Has no blank-input guard. It fills only Bucket, Key and UploadId from the body and leaves
    /// the other properties at their defaults.
    /// </summary>
    public static InitiateMultipartUploadResponse ParseInitiateMultipart(string xml)
    {
        var root = XDocument.Parse(xml).Root!;
        return new InitiateMultipartUploadResponse
        {
            Bucket = root.Child("Bucket")?.Value,
            Key = root.Child("Key")?.Value,
            UploadId = root.Child("UploadId")?.Value
        };
    }

    /// <summary>
    /// A blank body or any parse error yields a response with null ETag and LastModified. A parsed
    /// body without an ETag element yields "" instead.
    /// </summary>
    public static CopyObjectResponse ParseCopyObject(string xml)
    {
        var response = new CopyObjectResponse();
        if (string.IsNullOrWhiteSpace(xml)) return response;
        try
        {
            var root = XDocument.Parse(xml).Root!;
            response.ETag = (root.Child("ETag")?.Value ?? "").Trim('"');
            var lastModified = root.Child("LastModified")?.Value;
            if (DateTime.TryParse(lastModified, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
                response.LastModified = dt;
        }
        catch
        {
            // Non-XML body on a 2xx copy response leaves ETag null.
        }
        return response;
    }

    /// <summary>
    /// Throws on blank or malformed text. ETag is unquoted the same way as in the listings.
    /// </summary>
    public static CompleteMultipartUploadResponse ParseCompleteMultipart(string xml)
    {
        var root = XDocument.Parse(xml).Root!;
        return new CompleteMultipartUploadResponse
        {
            Bucket = root.Child("Bucket")?.Value,
            Key = root.Child("Key")?.Value,
            Location = root.Child("Location")?.Value,
            ETag = (root.Child("ETag")?.Value ?? "").Trim('"')
        };
    }

    public static ListMultipartUploadsResponse ParseListMultipartUploads(string xml)
    {
        var response = new ListMultipartUploadsResponse();
        if (string.IsNullOrWhiteSpace(xml)) return response;
        var root = XDocument.Parse(xml).Root!;
        response.IsTruncated = string.Equals(root.Child("IsTruncated")?.Value, "true", StringComparison.OrdinalIgnoreCase);
        response.NextKeyMarker = root.Child("NextKeyMarker")?.Value;
        response.NextUploadIdMarker = root.Child("NextUploadIdMarker")?.Value;

        // A missing Key or UploadId becomes "", and that upload is then dropped, so every listed
        // upload has both values. InitiatedUtc stays default when unparsable.
        foreach (var upEl in root.Children("Upload"))
        {
            var u = new MultipartUpload
            {
                Key = upEl.Child("Key")?.Value ?? string.Empty,
                UploadId = upEl.Child("UploadId")?.Value ?? string.Empty
            };
            var initiated = upEl.Child("Initiated")?.Value;
            if (DateTime.TryParse(initiated, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var dt))
                u.InitiatedUtc = dt;
            if (!string.IsNullOrEmpty(u.Key) && !string.IsNullOrEmpty(u.UploadId))
                response.Uploads.Add(u);
        }
        return response;
    }

    /// <summary>
    /// Returns a null status for blank input, a parse failure, or a missing or whitespace-only
    /// Status. Otherwise it returns the trimmed text, which IsEnabled compares without regard to
    /// case.
    /// </summary>
    public static GetBucketVersioningResponse ParseBucketVersioning(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml)) return new GetBucketVersioningResponse(null);
        try
        {
            var root = XDocument.Parse(xml).Root!;
            var status = root.Child("Status")?.Value;
            return new GetBucketVersioningResponse(string.IsNullOrWhiteSpace(status) ? null : status!.Trim());
        }
        catch
        {
            return new GetBucketVersioningResponse(null);
        }
    }

    /// <summary>
    /// Ordinal comparison keeps keys that differ only by case as separate tags, and a repeated key
    /// keeps its last value. Tags with empty keys are skipped, a missing Value becomes "", and Tag
    /// elements are found at any depth. Malformed XML yields an empty dictionary.
    /// </summary>
    public static IReadOnlyDictionary<string, string> ParseTagging(string xml)
    {
        var tags = new Dictionary<string, string>(StringComparer.Ordinal);
        if (string.IsNullOrWhiteSpace(xml)) return tags;
        try
        {
            var doc = XDocument.Parse(xml);
            foreach (var tagEl in doc.Descendants().Where(e => e.Name.LocalName == "Tag"))
            {
                var k = tagEl.Child("Key")?.Value;
                var v = tagEl.Child("Value")?.Value;
                if (!string.IsNullOrEmpty(k))
                    tags[k!] = v ?? string.Empty;
            }
        }
        catch { }
        return tags;
    }

    /// <summary>
    /// Returns null for blank input, a parse failure, or a missing or empty Mode.
    /// </summary>
    public static S3Retention? ParseRetention(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml)) return null;
        try
        {
            var root = XDocument.Parse(xml).Root!;
            var mode = root.Child("Mode")?.Value;
            if (string.IsNullOrEmpty(mode)) return null;
            // A missing or unparsable date gives RetainUntilDate DateTime.MinValue. Mode alone
            // decides whether a retention is returned.
            DateTime.TryParse(root.Child("RetainUntilDate")?.Value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var retainUntil);
            return new S3Retention { Mode = mode, RetainUntilDate = retainUntil };
        }
        catch { return null; }
    }

    /// <summary>
    /// Returns true only when Status reads "ON" in any letter case. Blank input or a parse failure
    /// gives false.
    /// </summary>
    public static bool ParseLegalHoldOn(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml)) return false;
        try
        {
            var root = XDocument.Parse(xml).Root!;
            return string.Equals(root.Child("Status")?.Value, "ON", StringComparison.OrdinalIgnoreCase);
        }
        catch { return false; }
    }

    /// <summary>
    /// Enabled is true only for "Enabled" in any letter case. DefaultRetention is searched at any
    /// depth, and Days and Years stay null when absent or not integers. Blank input or a parse
    /// failure returns the configuration with every property at its default.
    /// </summary>
    public static S3ObjectLockConfiguration ParseObjectLockConfiguration(string xml)
    {
        var config = new S3ObjectLockConfiguration();
        if (string.IsNullOrWhiteSpace(xml)) return config;
        try
        {
            var root = XDocument.Parse(xml).Root!;
            config.Enabled = string.Equals(root.Child("ObjectLockEnabled")?.Value, "Enabled", StringComparison.OrdinalIgnoreCase);
            var defaultRetention = root.Descendants().FirstOrDefault(e => e.Name.LocalName == "DefaultRetention");
            if (defaultRetention is not null)
            {
                config.DefaultMode = defaultRetention.Child("Mode")?.Value;
                if (int.TryParse(defaultRetention.Child("Days")?.Value, out var days))
                    config.DefaultDays = days;
                if (int.TryParse(defaultRetention.Child("Years")?.Value, out var years))
                    config.DefaultYears = years;
            }
        }
        catch { }
        return config;
    }

    /// <summary>
    /// Returns the text of the first SSEAlgorithm element at any depth. It returns null when there
    /// is none, the input is blank, or parsing fails.
    /// </summary>
    public static string? ParseBucketEncryptionAlgorithm(string xml)
    {
        if (string.IsNullOrWhiteSpace(xml)) return null;
        try
        {
            var doc = XDocument.Parse(xml);
            var rule = doc.Descendants().FirstOrDefault(e => e.Name.LocalName == "SSEAlgorithm");
            return rule?.Value;
        }
        catch { return null; }
    }

    /// <summary>
    /// A missing Code becomes "Unknown" and a missing Message becomes "". If the body is not XML,
    /// the raw body itself becomes the message, or "" when the body is null.
    /// </summary>
    public static (string Code, string Message) ParseError(string xml)
    {
        try
        {
            var root = XDocument.Parse(xml).Root!;
            var code = root.Child("Code")?.Value ?? "Unknown";
            var message = root.Child("Message")?.Value ?? string.Empty;
            return (code, message);
        }
        catch
        {
            return ("Unknown", xml ?? string.Empty);
        }
    }

    /// <summary>
    /// Parts are sorted by PartNumber, so parts 3, 1, 2 are written as 1, 2, 3, and duplicates are
    /// kept. Each ETag is unquoted and then quoted again, so abc and a quoted "abc" both come out
    /// quoted once; a null ETag throws. DisableFormatting writes the XML on one line with no
    /// indentation, and no XML declaration is added.
    /// </summary>
    public static string BuildCompleteMultipartBody(IEnumerable<UploadPartResponse> parts)
    {
        var doc = new XElement("CompleteMultipartUpload");
        foreach (var part in parts.OrderBy(p => p.PartNumber))
        {
            doc.Add(new XElement("Part",
                new XElement("PartNumber", part.PartNumber.ToString(CultureInfo.InvariantCulture)),
                new XElement("ETag", $"\"{part.ETag.Trim('"')}\"")));
        }
        return new XDocument(doc).ToString(SaveOptions.DisableFormatting);
    }
}
