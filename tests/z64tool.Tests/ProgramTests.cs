/*
 * Exercises the packing tool end to end by invoking its Main through reflection, each test in a
 * fresh temporary folder that the constructor creates and Dispose removes. Tests cover packing
 * files into Base64 text holding a single-entry ZIP, unpacking by entry name or a new GUID name,
 * deleting sources, bare file names, bad input and the usage text. Main returns 0 even when single
 * files fail, so results are checked through the files left behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using Xunit;

namespace z64tool.Tests {
    // Runs the tool through its own Main, as the command line does (MONO_IOMAP=all lets its
    // backslash paths work under Mono).
    public class ProgramTests : IDisposable {
        /// <summary>
        /// A GUID per instance keeps tests apart, since xUnit builds a new instance for each test.
        /// </summary>
        readonly string root = Path.Combine(Path.GetTempPath(), "z64-" + Guid.NewGuid().ToString("N"));
        string In => Path.Combine(root, "in");
        string Out => Path.Combine(root, "out");

        public ProgramTests() { Directory.CreateDirectory(In); }
        public void Dispose() { Directory.Delete(root, true); }

        static int Run(params string[] args) {
            // Main is static and not public, hence the NonPublic flag; its return value is the
            // exit code.
            var main = Assembly.Load("z64tool").GetType("z64tool.Program").GetMethod("Main", BindingFlags.Static | BindingFlags.NonPublic);
            return (int)main.Invoke(null, new object[] { args });
        }

        [Fact]
        public void PackWritesOneBase64ZipPerMatchingFileAndDeletesSources() {
            File.WriteAllText(Path.Combine(In, "a.xml"), "alpha");
            File.WriteAllText(Path.Combine(In, "b.xml"), "beta");
            File.WriteAllText(Path.Combine(In, "c.txt"), "not matched");

            // Only the two .xml files match the mask, so two outputs are expected and /del must
            // leave c.txt in place.
            Assert.Equal(0, Run("/mode=K", "/src=" + Path.Combine(In, "*.xml"), "/dst=" + Out, "/del"));

            var made = Directory.GetFiles(Out);
            Assert.Equal(2, made.Length);
            // The 36 characters are a GUID's 32 hex digits plus 4 hyphens.
            Assert.All(made, f => Assert.Matches(@"^msg\.\{[0-9a-f-]{36}\}\.z64$", Path.GetFileName(f)));
            var entries = made.Select(f => {
                // Each output is decoded from Base64 and read as a ZIP that must hold exactly one
                // entry, stored under its bare file name.
                using (var zip = ZipFile.Read(new MemoryStream(Convert.FromBase64String(File.ReadAllText(f)))))
                    return Assert.Single(zip.Entries).FileName;
            }).OrderBy(n => n);
            Assert.Equal(new[] { "a.xml", "b.xml" }, entries);
            Assert.Equal(new[] { "c.txt" }, Directory.GetFiles(In).Select(Path.GetFileName));
        }

        [Fact]
        public void UnpackRestoresFilesByEntryNameOrNewExtension() {
            File.WriteAllText(Path.Combine(In, "doc.xml"), "<x>1</x>");
            Run("/mode=K", "/src=" + Path.Combine(In, "doc.xml"), "/dst=" + Out);

            Assert.Equal(0, Run("/mode=D", "/src=" + Path.Combine(Out, "*.z64"), "/dst=" + Path.Combine(root, "plain")));
            Assert.Equal("<x>1</x>", File.ReadAllText(Path.Combine(root, "plain", "doc.xml")));

            // The same archive is unpacked again, this time under a GUID name ending in .txt, and
            // /del then removes the .z64.
            Assert.Equal(0, Run("/mode=D", "/src=" + Path.Combine(Out, "*.z64"), "/dst=" + Path.Combine(root, "ext"), "/ext=txt", "/del"));
            var renamed = Assert.Single(Directory.GetFiles(Path.Combine(root, "ext")));
            Assert.Matches(@"^msg\.\{[0-9a-f-]{36}\}\.txt$", Path.GetFileName(renamed));
            Assert.Equal("<x>1</x>", File.ReadAllText(renamed));
            Assert.Empty(Directory.GetFiles(Out));
        }

        [Fact]
        public void PackTakesABareFileNameFromTheCurrentFolder() {
            File.WriteAllText(Path.Combine(In, "a.xml"), "alpha");
            var current = Environment.CurrentDirectory;
            // A bare name has an empty directory part, which Main turns into ".", so the current
            // folder is searched.
            Environment.CurrentDirectory = In;
            try { Assert.Equal(0, Run("/mode=K", "/src=a.xml", "/dst=" + Out)); } finally { Environment.CurrentDirectory = current; }
            Assert.Single(Directory.GetFiles(Out));
        }

        [Fact]
        public void UnpackKeepsASourceThatIsNotBase64() {
            File.WriteAllText(Path.Combine(In, "bad.z64"), "*** not base64 ***");
            // The exit code is 0 although decoding fails, because Main ignores per-file results;
            // the failure shows only as a kept source and an empty dst.
            Assert.Equal(0, Run("/mode=D", "/src=" + Path.Combine(In, "bad.z64"), "/dst=" + Out, "/del"));
            Assert.True(File.Exists(Path.Combine(In, "bad.z64")));
            Assert.Empty(Directory.GetFiles(Out));
        }

        /// <summary>
        /// The cases are: no mode, lowercase mode (the check is case-sensitive), no src, and no
        /// dst.
        /// </summary>
        [Theory]
        [InlineData("/src=x", "/dst=y")]
        [InlineData("/mode=k", "/src=x", "/dst=y")]
        [InlineData("/mode=K", "/dst=y")]
        [InlineData("/mode=D", "/src=x")]
        public void MissingOrBadArgumentsPrintUsageAndFail(params string[] args) {
            var console = Console.Out;
            var text = new StringWriter();
            Console.SetOut(text);
            try { Assert.Equal(1, Run(args)); } finally { Console.SetOut(console); }
            Assert.Contains("mode: K-kompresja, D-dekompresja", text.ToString());
        }

        [Fact]
        public void MissingSourceFolderFails() {
            Assert.Equal(1, Run("/mode=K", "/src=" + Path.Combine(root, "none", "*.xml"), "/dst=" + Out));
            // Main creates dst before listing the source, so the folder exists even though listing
            // fails.
            Assert.True(Directory.Exists(Out));
        }
    }
}
