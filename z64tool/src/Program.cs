/*
 * Command-line tool that packs each file matching a path or wildcard into a single-entry ZIP and
 * writes it as Base64 text, or turns such text files back into files. Main reads slash-prefixed
 * arguments, checks mode, source and destination, creates the destination folder if it is absent,
 * lists matching files, then hands each one to Compress or Decompress. The handlers print errors
 * and return 1, or 0 on success, but Main discards their results and returns 0 once the loop ends.
 * Output names are built from a fresh GUID, so successive outputs in one folder do not overwrite
 * each other.
 */
using System;
using System.IO;
using System.Reflection;
using Ionic.Zip;

namespace z64tool {
    /// <summary>
    /// Entry point plus two per-file handlers: Compress writes one Base64 text file holding a
    /// single-entry ZIP, and Decompress reverses it.
    /// </summary>
    class Program {
        /// <summary>
        /// Prints the argument syntax and sample calls; Main calls it when a required argument is
        /// missing or the mode is not recognized.
        /// </summary>
        static void ParametryWywolania() {
            Console.Out.WriteLine("Wywołanie programu: z64tool.exe /mode=... /src=... /dst=... /ext=... /del");
            Console.Out.WriteLine("mode: K-kompresja, D-dekompresja [parametr obowiązkowy]");
            Console.Out.WriteLine("src: ścieżka do pliku wejściowego lub maska [parametr obowiązkowy]");
            Console.Out.WriteLine("dst: katalog w którym zostanie umieszczony plik wynikowy [parametr obowiązkowy]");
            Console.Out.WriteLine("ext: nadaje nową nazwę plikom wypakowanym z odpowiednim rozszerzeniem (wartość parametru) [parametr opcjonalny]");
            Console.Out.WriteLine("del: usuwa pliki źródłowe [parametr opcjonalny]");
            Console.Out.WriteLine();
            Console.Out.WriteLine("Tworzenie archiwum:");
            Console.Out.WriteLine(" z64tool.exe /mode=K /src=c:\\pliki\\*.xml /dst=c:\\wyniki");
            Console.Out.WriteLine(" z64tool.exe /mode=K /src=c:\\pliki\\dokument.xml /dst=c:\\wyniki /del");
            Console.Out.WriteLine();
            Console.Out.WriteLine("Ekstrakcja plików z archiwum:");
            Console.Out.WriteLine(" z64tool.exe /mode=D /src=c:\\pliki\\dokument.z64 /dst=c:\\wyniki");
            Console.Out.WriteLine(" z64tool.exe /mode=D /src=c:\\pliki\\*.z64 /dst=c:\\wyniki /del");
            Console.Out.WriteLine(" z64tool.exe /mode=D /src=c:\\pliki\\*.z64 /dst=c:\\wyniki /del");
            Console.Out.WriteLine(" z64tool.exe /mode=D /src=c:\\pliki\\*.z64 /dst=c:\\wyniki /ext=xml");
        }

        static int Compress(string inFileName, string outDir, bool deleteSrcFile) {
            MemoryStream fsobj = new MemoryStream();
            try {
                ZipFile zip = new ZipFile();
                using(zip) {
                    // The second argument sets the folder the entry is stored under inside the
                    // archive, in place of the source file's own directory path.
                    zip.AddFile(inFileName, @"\");
                    zip.Save(fsobj);
                }
            }
            catch(System.Exception x) {
                Console.Out.WriteLine("Błąd kompresji pliku: {0}", inFileName);
                Console.Out.WriteLine(x.Message);
                return 1;
            }

            string message;
            try {
                // GetBuffer returns the whole backing array, which can be longer than the data
                // written, so the Length bound matters: with a 256-byte buffer holding a 180-byte
                // archive, only 180 bytes are encoded.
                message = System.Convert.ToBase64String(fsobj.GetBuffer(), 0, (int)fsobj.Length);
            }
            catch(System.Exception x) {
                Console.Out.WriteLine("Błąd kodowania pliku: {0}", inFileName);
                Console.Out.WriteLine(x.Message);
                return 1;
            }

            System.Guid uuid = System.Guid.NewGuid();
            // The default GUID format gives names like
            // msg.{xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.z64.
            string outFileName = "msg.{" + uuid.ToString() + "}.z64";
            Console.Out.WriteLine("Zapis do: {0}", outFileName);

            try {
                // The output path is joined with a backslash, so dst is expected in Windows path
                // form.
                using (StreamWriter outputFile = new StreamWriter(outDir + "\\" + outFileName)) {
                    outputFile.Write(message);
                }
            }
            catch(System.Exception x) {
                Console.Out.WriteLine("Błąd zapisu do pliku: {0}", outDir + "\\" + outFileName);
                Console.Out.WriteLine(x.Message);
                return 1;
            }

            // Deletion is attempted only after the output was written; a failed delete is only
            // printed and the method still returns 0.
            try {
                if (deleteSrcFile == true) {
                    File.Delete(inFileName);
                }
            }
            catch(System.Exception x) {
                Console.WriteLine("Błąd usunięcia pliku źródłowego {0}:", inFileName);
                Console.WriteLine(x.Message);
            }

            return 0;
        }

        static int Decompress(string inFileName, string outDir, bool deleteSrcFile, string pNewExt) {
            try {
                using (StreamReader inputFile = new StreamReader(inFileName)) {
                    string line = inputFile.ReadToEnd();
                    // The whole file is read as one string; text that is not valid Base64 throws
                    // here and lands in the outer catch.
                    byte[] Bytes = System.Convert.FromBase64String(line);
                    using (ZipFile zip = ZipFile.Read(new System.IO.MemoryStream(Bytes))) {

                        foreach (ZipEntry e in zip) {
                            string sFileName;
                            // Without ext the entry's name is kept minus any folders; with ext
                            // each entry gets its own GUID name, so entries cannot overwrite each
                            // other.
                            if (pNewExt == null) {
                                sFileName = Path.GetFileName(e.FileName);
                            } else {
                                System.Guid uuid = System.Guid.NewGuid();
                                sFileName = "msg.{" + uuid.ToString() + "}." + pNewExt;
                            }
                            Console.Out.WriteLine("Wypakowywanie: {0}", sFileName);
                            // FileMode.Create replaces any existing file of the same name in dst.
                            using (FileStream fs = new FileStream(outDir + "\\" + sFileName, FileMode.Create)) {
                                e.Extract(fs);

                                fs.Flush();
                                fs.Close();
                            }
                        }
                    }
                }

                // Reached only if every entry was extracted; any earlier exception skips the
                // delete, so the source is kept.
                if (deleteSrcFile == true) {
                    try {
                        File.Delete(inFileName);
                    }
                    catch(System.Exception x) {
                        Console.WriteLine("Błąd usunięcia pliku źródłowego {0}:", inFileName);
                        Console.WriteLine(x.Message);
                    }
                }
            }
            catch(Exception e) {
                Console.WriteLine("The file could not be read:");
                Console.WriteLine(e.Message);
                return 1;
            }

            return 0;
        }

        static int Main(string[] args) {
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Console.WriteLine("z64tool. Wersja: " + version);

            string sMode = null;
            string sSrc = null;
            string sDst = null;
            string sExt = null;
            bool bDel = false;
            int i;
            // Arguments are matched by prefix, unknown ones are ignored and a repeated key keeps
            // its last value; for example "/mode=K".Substring(6) yields "K". Because /del is a
            // prefix test, "/delete" also sets it.
            for (i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("/mode=")) sMode = args[i].Substring(6);
                if (args[i].StartsWith("/src=")) sSrc = args[i].Substring(5);
                if (args[i].StartsWith("/dst=")) sDst = args[i].Substring(5);
                if (args[i].StartsWith("/del")) bDel = true;
                if (args[i].StartsWith("/ext=")) sExt = args[i].Substring(5);
            }

            // The mode test is case-sensitive, so "/mode=k" shows the usage text and returns 1.
            if (sMode == null || (sMode != "K" && sMode != "D") || sSrc == null || sDst == null) {
                ParametryWywolania();
	            return 1;
            }

            if (!Directory.Exists(sDst)) {
                try {
                    Directory.CreateDirectory(sDst);
                }
                catch(System.Exception x) {
                    Console.Out.WriteLine("Błąd utworzenia katalogu dst.");
                    Console.Out.WriteLine(x.Message);
                    return 1;
                }
            }

            string[] files;
            try {
                string directory = Path.GetDirectoryName(sSrc);
                // A bare pattern such as "*.xml" has no directory part and gives an empty string,
                // so the current directory is searched.
                if (directory == "") directory = ".";
                string pattern = Path.GetFileName(sSrc);
                // A pattern that matches nothing gives an empty array, so the loop below does
                // nothing and the program returns 0.
                files = Directory.GetFiles(directory, pattern);
            }
            catch(System.Exception x) {
                Console.WriteLine("Błąd odczytu zawartości katalogu: {0}\nWyjątek: {1}", sSrc, x.Message);
                return 1;
            }

            // Each file is handled independently; a failure in one is printed and the loop moves
            // on to the next.
            foreach (string f in files)
            {
                Console.Out.WriteLine("Przetwarzanie: {0}", f);
                if (sMode == "K")
                {
                    Compress(f, sDst, bDel);
                } else {
                    Decompress(f, sDst, bDel, sExt);
                }
            }

            return 0;
        }
    }
}
