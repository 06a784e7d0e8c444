/*
 * Builds a Git repository with LibGit2Sharp in a fresh sandbox for each test and commits a
 * five-line a.txt, b.txt, src/c.txt and src2/e.txt. It then leaves a mix of staged, unstaged,
 * deleted and untracked changes. The tests check the UI's status badges and folder roll-ups,
 * repository-root lookup, including for a linked worktree, and working-tree diff lines with their
 * old and new numbers.
 */
using LibGit2Sharp;
using Xunit;

namespace Foundation.Shell.Ui.Tests;

public sealed class GitTests
{
    private readonly string _root = Sandbox.Tree(("a.txt", "one\ntwo\nthree\nfour\nfive\n"), ("b.txt", "b"), ("src/c.txt", "c"), ("src2/e.txt", "e"));
    /// <summary>
    /// Maps a path relative to the repository root to a full path.
    /// </summary>
    private string P(string rel) => Path.Combine(_root, rel);

    /// <summary>
    /// Renders each diff line as Kind:Text:OldLineNumber:NewLineNumber, joined by "|"; -1 marks a
    /// side that has no number.
    /// </summary>
    private string Diff(string rel) => string.Join("|", GitDiffService.GetWorkingTreeDiff(_root, P(rel)).Select(l => $"{l.Kind}:{l.Text}:{l.OldLineNumber}:{l.NewLineNumber}"));

    // Committed, then: a edited, b deleted, d staged and edited, f and new/ untracked, src2/ edited.
    public GitTests()
    {
        Repository.Init(_root);
        using var repo = new Repository(_root);
        Commands.Stage(repo, "*");
        var me = new Signature("T", "t@t", DateTimeOffset.Now);
        repo.Commit("init", me, me);
        File.WriteAllText(P("a.txt"), "one\nTWO\nthree\nfour\nfive\nsix");
        File.Delete(P("b.txt"));
        File.WriteAllText(P("d.txt"), "d");
        // d.txt is staged as new and then edited again, so it carries both a staged add and an
        // unstaged change, and the tooltip lists both.
        Commands.Stage(repo, "d.txt");
        File.AppendAllText(P("d.txt"), "more");
        File.WriteAllText(P("f.txt"), "f\n");
        File.WriteAllText(P("src2/e.txt"), "e2");
        File.WriteAllText(Directory.CreateDirectory(P("new")).FullName + "/g.txt", "g");
    }

    [Fact]
    public void Status_badges_mark_files_and_roll_up_into_folders()
    {
        Assert.Equal(_root, GitStatusService.FindRepoRoot(P("src/c.txt")));
        Assert.Null(GitStatusService.FindRepoRoot(Sandbox.Tree()));
        var status = GitStatusService.GetStatusesForDirectory(_root, _root, new[] { "a.txt", "b.txt", "d.txt", "f.txt", "src", "src2", "new" }.Select(P).ToList());
        // Clean src gets no entry; src2 rolls up its edited file as M, and the untracked new/
        // folder shows ?.
        Assert.Equal(new[] { "a.txt:M", "b.txt:D", "d.txt:A", "f.txt:?", "new:?", "src2:M" },
            status.Select(kv => Path.GetFileName(kv.Key) + ":" + kv.Value.Code).Order());
        Assert.Equal("Staged: added\nModified", status[P("d.txt")].Tooltip);
        Assert.Equal("1 item(s) with changes", status[P("src2")].Tooltip);
        // Asking directly for a clean file gives an empty code.
        Assert.Equal("", GitStatusService.GetStatusForPath(_root, P("src/c.txt")).Code);
    }

    [Fact]
    public void Working_tree_diff_numbers_old_and_new_lines()
    {
        Assert.Equal("HunkHeader:@@ -1,5 +1,6 @@:-1:-1|Context:one:1:1|Remove:two:2:-1|Add:TWO:-1:2|Context:three:3:3|Context:four:4:4|"
            + "Context:five:5:5|Add:six:-1:6|Notice:\\ No newline at end of file:-1:-1", Diff("a.txt"));
        Assert.EndsWith("|Add:f:-1:1", Diff("f.txt")); // untracked: all added
        Assert.Empty(Diff("src/c.txt"));
        Assert.Empty(Diff(Sandbox.Tree(("x", "x")) + "/x")); // outside the repository
    }

    [Fact]
    public void Working_tree_diff_keeps_a_removed_line_that_starts_with_two_dashes()
    {
        File.WriteAllText(P("q.sql"), "-- note\nselect 1;\n");
        using (var repo = new Repository(_root))
        {
            Commands.Stage(repo, "q.sql");
            var me = new Signature("T", "t@t", DateTimeOffset.Now);
            repo.Commit("sql", me, me);
        }
        File.WriteAllText(P("q.sql"), "select 1;\n");
        Assert.Equal("HunkHeader:@@ -1,2 +1 @@:-1:-1|Remove:-- note:1:-1|Context:select 1;:2:1", Diff("q.sql"));
    }

    [Fact]
    public void A_linked_worktree_is_its_own_repo_root()
    {
        var wt = Path.Combine(Sandbox.Tree(), "wt");
        // Adds a linked worktree; FindRepoRoot must return the worktree folder, not the main
        // repository.
        using (var repo = new Repository(_root)) repo.Worktrees.Add("wt", wt, false);
        Assert.Equal(wt, GitStatusService.FindRepoRoot(Path.Combine(wt, "a.txt")));
    }
}
