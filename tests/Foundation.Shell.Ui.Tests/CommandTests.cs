/*
 * Covers UI command helpers against a sandbox folder that holds abc.txt and clip.mp4.
 * FileHashService returns digests, or error messages in place of exceptions. CommandTemplate
 * expands wildcards, and CustomCommandRunner starts a program in the folder. RecipeMenu offers
 * conversion recipes only for tools found on PATH and prefills the command bar with the chosen
 * one.
 */
using System.Security.Cryptography;
using Xunit;

namespace Foundation.Shell.Ui.Tests;

public sealed class CommandTests
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own sandbox folder.
    /// </summary>
    private readonly string _dir = Sandbox.Tree(("abc.txt", "abc"), ("clip.mp4", "m"));

    [Fact]
    public void File_hash_gives_four_digests_or_an_error()
    {
        // The three-byte file must give fixed MD5, SHA-1 and SHA-256 digests and a size of 3.
        var r = FileHashService.Compute(_dir + "/abc.txt", default);
        Assert.Equal(("900150983cd24fb0d6963f7d28e17f72", "a9993e364706816aba3e25717850c26c9cd0d89d", 3L), (r.Md5, r.Sha1, r.SizeBytes));
        Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", r.Sha256);
        // The content is random, so the expected SHA-512 is computed with SHA512.HashData instead
        // of being written out.
        var big = RandomNumberGenerator.GetBytes(200_000);
        File.WriteAllBytes(_dir + "/big", big);
        Assert.Equal(Convert.ToHexStringLower(SHA512.HashData(big)), FileHashService.Compute(_dir + "/big", default).Sha512);

        // Errors come back as ErrorMessage in the result: here a folder path, then an
        // already-cancelled token, which leaves the digests null.
        Assert.Equal("Path no longer exists or is not a file.", FileHashService.Compute(_dir, default).ErrorMessage); // a folder
        var cancelled = FileHashService.Compute(_dir + "/big", new CancellationToken(true));
        Assert.Equal(("Cancelled.", (string?)null), (cancelled.ErrorMessage, cancelled.Sha256));
    }

    [Fact]
    public async Task Custom_command_expands_wildcards_and_runs_in_the_folder()
    {
        // The empty selection entry is dropped from the list wildcards. The single-file wildcards
        // use the first item, and the stem stops at the last dot, giving "clip.final". Multi-item
        // forms quote each item and join them with spaces, and an unknown {x} is kept as written.
        var ctx = new CommandContext { Directory = "/w/Data/", Selection = new[] { "/w/Data/clip.final.mp4", "", "/w/Data/b c.txt" } };
        Assert.Equal("Data|/w/Data/|\"clip.final.mp4\" \"b c.txt\"|\"/w/Data/clip.final.mp4\" \"/w/Data/b c.txt\"|clip.final.mp4|clip.final|.mp4|\"/w/Data/clip.final.mp4\"|{x}",
            CommandTemplate.Expand("{dirname}|{dir}|{selname}|{sel}|{filename}|{filestem}|{fileext}|{file}|{x}", ctx));
        // With nothing selected, the single-file wildcards expand to empty strings.
        Assert.Equal(" .", CommandTemplate.Expand("{file} {filestem}.", new CommandContext())); // nothing selected

        ctx = new CommandContext { Directory = _dir, Selection = new[] { _dir + "/clip.mp4" } };
        // Run returns null once the program has started; the program runs on its own, so the test
        // polls for clip.done in the folder. That file proves both the {filestem} expansion and
        // the working directory.
        Assert.Null(CustomCommandRunner.Run(new CustomCommand { Program = "touch", Arguments = "{filestem}.done" }, ctx));
        await Sandbox.Until(() => File.Exists(_dir + "/clip.done"));
        // A program name that is only whitespace is refused with a message and nothing is started.
        Assert.Equal("Command has no program set.", CustomCommandRunner.Run(new CustomCommand { Program = " " }, ctx));
    }

    [Fact]
    public void Convert_offers_the_recipes_whose_tool_is_on_PATH_and_prefills_the_expanded_one()
    {
        // ToolDetection caches per tool for the process: only this test probes ffmpeg and magick.
        var path = Environment.GetEnvironmentVariable("PATH");
        // PATH holds only a sandbox bin folder with an empty file named ffmpeg, so ffmpeg counts
        // as found and magick does not.
        Environment.SetEnvironmentVariable("PATH", Sandbox.Tree(("bin/ffmpeg", "")) + "/bin"); // ImageMagick not installed
        try
        {
            var bar = new CommandBar();
            // Answer 2 picks the third offered entry, "Make GIF", whose template is expanded
            // against the context and placed in the bar.
            ListPickerWindow.Answer = 2;
            RecipeMenu.PickAndPrefill(new System.Windows.Window(), new DirEntryRow { Name = "Clip.MP4", Path = "/w/Clip.MP4" },
                () => new CommandContext { Directory = "/w", Selection = new[] { "/w/Clip.MP4" } }, bar);
            Assert.Equal(new[] { "Extract frames (fps=1)…", "Re-encode H.264 (crf 23)…", "Make GIF (10fps, 480w)…", "Trim clip (00:00:00 → 00:00:10)…", "Extract audio (MP3)…" },
                ListPickerWindow.Offered);
            Assert.Equal("ffmpeg -i \"/w/Clip.MP4\" -vf \"fps=10,scale=480:-1:flags=lanczos\" \"/w/Clip.gif\"", bar.Text);

            Assert.False(RecipeMenu.HasAny(new DirEntryRow { Name = "photo.png" })); // its recipes need magick: the Convert entry is hidden
        }
        finally { Environment.SetEnvironmentVariable("PATH", path); }
    }
}
