/*
 * Builds browser script that saves a file from base64 content. The file name and content type are
 * JSON-serialized into quoted script strings, while the base64 text goes directly between quotes.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace FenraNix.UI.BlazorForms;

internal static class BlazorFormsScripts
{

    #region Files


    public static async Task<string> DownloadFileAsync(UIFileSaveRequest request)
    {
        // The whole content is read as base64 and embedded in the script text, so the script grows
        // with the file.
        var base64 = await request.Source.GetContentAsBase64Async();
        return DownloadFileUsingBase64(request.Source.FileName, base64);
    }
    /// <summary>
    /// The generated script uses navigator.msSaveBlob when it exists. Otherwise it clicks a hidden
    /// link whose href is a data URL built from the content type and base64 text.
    /// </summary>
    public static string DownloadFileUsingBase64(string fileName, string bytesBase64, string contentType = "application/octet-stream")
    {
        var fileNameJs = JsonSerializer.Serialize(fileName ?? string.Empty);
        var contentTypeJs = JsonSerializer.Serialize(contentType ?? string.Empty);

        return $@"
if (navigator.msSaveBlob) // Edge
{{
    var data = window.atob(""{bytesBase64}"");
    var bytes = new Uint8Array(data.length);
    for (var i = 0; i < data.length; i++) {{
        bytes[i] = data.charCodeAt(i);
    }}
    var blob = new Blob([bytes.buffer], {{ type: {contentTypeJs} }});
    navigator.msSaveBlob(blob, {fileNameJs});
}}
else 
{{
    var link = document.createElement('a');
    link.download = {fileNameJs};
    link.style.display = ""none"";
    link.href = ""data:"" + {contentTypeJs} + "";base64,"" + ""{bytesBase64}"";
    document.body.appendChild(link); // Firefox
    link.click();
    document.body.removeChild(link);
}}";
    }
    private static async Task<byte[]> ToByteArray(Stream stream)
    {
        int intLength = (int)stream.Length;
        byte[] data = new byte[intLength + 1];
        await stream.ReadAsync(data, 0, intLength);
        stream.Close();
        stream.Dispose();
        return data;
    }

    #endregion

}
