using Foundation.Shell.Ui.Tags;
using Xunit;

namespace Foundation.Shell.Ui.Tests;

public sealed class TagTests
{
    private readonly string _dir = Sandbox.Tree(("a.txt", "a"), ("b.txt", "b"));
    private string P(string name) => Path.Combine(_dir, name);

    [Fact]
    public void Off_NTFS_tags_go_to_a_sidecar_per_folder()
    {
        var store = new CompositeTagStore();
        store.Write(P("a.txt"), new[] { "Red", " ", "Work" });
        store.Write(P("b.txt"), new[] { "Blue" });
        Assert.Equal(new[] { "Red", "Work" }, store.Read(P("a.txt")));
        Assert.Equal(new[] { "Blue" }, store.Read(P("B.TXT")));
        Assert.Equal(new[] { "a.txt", "b.txt" }, new SidecarTagStore().ReadDirectory(_dir).Keys.Order());

        var sidecar = P(SidecarTagStore.SidecarFileName);
        File.WriteAllText(sidecar, "{broken"); // edited outside, corrupt: no tags
        File.SetLastWriteTimeUtc(sidecar, DateTime.UtcNow.AddMinutes(1));
        Assert.Empty(store.Read(P("a.txt")));
        store.Write(P("a.txt"), new[] { "Red" });
        store.Write(P("a.txt"), Array.Empty<string>());
        Assert.False(File.Exists(sidecar));
    }

    [Fact]
    public void Palette_changes_reach_every_assignment()
    {
        string A = P("a.txt"), B = P("b.txt");
        var store = new CompositeTagStore();
        store.Write(A, new[] { "Urgent" });
        TagAssignmentIndex.Install(store);
        try
        {
            TagAssignmentIndex.HydrateDirectory(_dir, new[] { "a.txt", "b.txt" });
            Assert.True(TagAssignmentIndex.TryGetCached(B, out var tags) && tags!.Count == 0);
            TagsService.Create("Urgent", "#FF0000");

            TagsService.ToggleTagOnPaths("Urgent", new[] { A, B }); // added where missing
            Assert.Equal(new[] { "Urgent" }, store.Read(B));
            TagsService.ToggleTagOnPaths("Urgent", new[] { A, B }); // all had it: removed
            Assert.Empty(store.Read(A));

            TagAssignmentIndex.Write(B, new[] { "Urgent", "Home" });
            TagsService.Rename("Urgent", "Later");
            Assert.Equal(new[] { "Later", "Home" }, store.Read(B));
            TagsService.Delete("Later");
            Assert.Equal(new[] { "Home" }, store.Read(B));
        }
        finally { TagAssignmentIndex.Install(null); }
    }
}
