using Xunit;

namespace Foundation.Shell.Ui.Tests;

public sealed class SettingsTests
{
    [Fact]
    public void Favourites_are_saved_once_each_under_app_data_with_a_notice_per_change()
    {
        Assert.Equal(Sandbox.Data + "/Foundation.Shell/settings.json", SettingsStore.FilePath);
        Assert.True(Directory.Exists(AppPaths.EnsureLogDirectory()));
        SettingsStore.Save(new UiSettings());
        int notices = 0;
        void OnChanged(UiSettings _) => notices++;
        SettingsBus.Changed += OnChanged;
        try
        {
            Assert.True(FavoritesService.Add("/w/Projects/"));
            Assert.False(FavoritesService.Add("/W/projects/"));
            Assert.True(FavoritesService.Add("/w/Music", "Tunes"));
            Assert.Equal(new[] { ("Projects", FavoritesService.DefaultFolderGlyph), ("Tunes", FavoritesService.DefaultFolderGlyph) },
                FavoritesService.GetAll().Select(f => (f.DisplayName, f.Glyph)));
            FavoritesService.Rename("/w/music", "Tunes"); // no change, no notice
            FavoritesService.Rename("/w/music", "Songs");
            FavoritesService.Remove("/w/PROJECTS/");
            FavoritesService.ReplaceAll(new[] { new FinderFavorite { Path = "/w/a" }, new FinderFavorite { Path = " " } });
            Assert.Equal(new[] { "/w/a" }, SettingsStore.Load().FinderFavorites!.Select(f => f.Path));
            Assert.Equal(5, notices);
        }
        finally { SettingsBus.Changed -= OnChanged; }
    }
}
