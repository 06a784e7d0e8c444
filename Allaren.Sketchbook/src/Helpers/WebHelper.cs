/*
 * Builds the single HTML page for the sketch view from text resources embedded in this assembly.
 * The page holds a canvas, an inlined stylesheet, then the fabric script with the main event
 * script, a shape editor script and a long-touch script, so it needs no external files. It also
 * formats colors as CSS rgba strings.
 */
using System.Drawing;
using System.Globalization;
using System.Text;
using Allaren.Sketchbook.Utils;

namespace Allaren.Sketchbook.Helpers
{
    internal static class WebHelper
    {
        internal static string GetContentTxt(string fileName)
        { 
            // The manifest name is the Resources prefix plus fileName, so fileName must match the
            // embedded resource name exactly.
            return AssemblyResourcesHelper.GetResourceAsString(typeof(WebHelper).Assembly, "Allaren.Sketchbook.Resources." + fileName);
        }

        internal static string GetInitScript()
        {
            // This script is not part of the page that BuildMainHtml produces.
            return GetContentTxt("MainInit.js");
        }

        internal static string BuildMainHtml()
        {
            var contentHtmlBuilder = new StringBuilder();
            contentHtmlBuilder.Append("<html>");
            contentHtmlBuilder.Append("<head>");
            contentHtmlBuilder.Append("<meta charset=\"UTF-8\" />");
            contentHtmlBuilder.Append("</head>");

            contentHtmlBuilder.Append("<body>");
            // The scripts come after the canvas in the body, so the element already exists when
            // they run.
            contentHtmlBuilder.Append("<canvas id=\"canvas\"></canvas>");

            //style
            contentHtmlBuilder.Append("<style>");
            contentHtmlBuilder.Append(GetContentTxt("styles.css"));


            contentHtmlBuilder.Append("</style>");

            contentHtmlBuilder.Append("<script>");
            // Scripts run in document order, so anything the later blocks use from this one must
            // already be defined here.
            contentHtmlBuilder.Append(GetContentTxt("fabric_5_3_0.js"));
            contentHtmlBuilder.Append(GetContentTxt("MainEvents.js"));
            contentHtmlBuilder.Append("</script>");

            //Edytor kształtu
            contentHtmlBuilder.Append("<script>");
            contentHtmlBuilder.Append(GetContentTxt("ShapeEditor.js"));
            contentHtmlBuilder.Append("</script>");

            //naciskanie i przytrzymywanie
            contentHtmlBuilder.Append("<script>");
            contentHtmlBuilder.Append(GetContentTxt("LongTouch.js"));
            contentHtmlBuilder.Append("</script>");
            contentHtmlBuilder.Append("</body>");

            contentHtmlBuilder.Append("</html>");
            return contentHtmlBuilder.ToString();
        }

        /// <summary>
        /// InvariantCulture keeps a dot as the decimal mark whatever the host locale is. For
        /// example, A=128 gives an alpha of about 0.502.
        /// </summary>
        internal static string ColorToString(Color color)
        {
            // Alpha is scaled from a byte from 0 to 255 to the value from 0 to 1 that CSS rgba
            // expects.
            return string.Format(CultureInfo.InvariantCulture, "rgba({0},{1},{2},{3})", color.R, color.G, color.B, color.A / 255.0);
        }
    }
}
