namespace Foundation.Shell.Ui;

/// <summary>
/// Settings changes that open windows react to (favourites, tags, tour state). Writers go through
/// <see cref="UpdateAndNotify"/>; listeners get the fresh snapshot on the writer's thread.
/// </summary>
public static class SettingsBus
{
    public static event Action<UiSettings>? Changed;

    /// <summary>
    /// Loads, applies <paramref name="mutate"/> and saves; raises <see cref="Changed"/> only when
    /// the mutation returns true (something actually changed).
    /// </summary>
    public static void UpdateAndNotify(Func<UiSettings, bool> mutate)
    {
        bool changed = false;
        var fresh = SettingsStore.Update(s => changed = mutate(s));
        if (changed)
            Changed?.Invoke(fresh);
    }
}
