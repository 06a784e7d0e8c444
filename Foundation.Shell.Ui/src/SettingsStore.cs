using System.Text.Json;
using System.Text.Json.Serialization;

namespace Foundation.Shell.Ui;

/// <summary>
/// Loads and saves <see cref="UiSettings"/> as JSON in <c>%LOCALAPPDATA%\Foundation.Shell\settings.json</c>.
/// A missing or unreadable file loads as defaults.
/// </summary>
public static class SettingsStore
{
    private static readonly object Gate = new();

    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        WriteIndented = true,
        Converters = { new JsonStringEnumConverter() },
    };

    public static string FilePath => Path.Combine(AppPaths.LocalAppDataRoot, "settings.json");

    public static UiSettings Load()
    {
        lock (Gate)
        {
            try
            {
                if (File.Exists(FilePath))
                    return JsonSerializer.Deserialize<UiSettings>(File.ReadAllText(FilePath), JsonOptions) ?? new UiSettings();
            }
            catch (Exception ex)
            {
                Logger.GetCommonLogger()?.LogWarning("[SettingsStore] settings unreadable, using defaults: " + ex.Message);
            }
            return new UiSettings();
        }
    }

    public static void Save(UiSettings settings)
    {
        lock (Gate)
        {
            Directory.CreateDirectory(AppPaths.LocalAppDataRoot);
            // Written to a temporary file first so a crash mid-write never leaves a torn file.
            var tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(settings, JsonOptions));
            File.Move(tmp, FilePath, overwrite: true);
        }
    }

    /// <summary>Loads the stored settings, applies <paramref name="mutate"/> and saves them.</summary>
    public static UiSettings Update(Action<UiSettings> mutate)
    {
        lock (Gate)
        {
            var settings = Load();
            mutate(settings);
            Save(settings);
            return settings;
        }
    }
}
