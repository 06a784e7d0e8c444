using System;
using System.IO;
using VPhone.Framework.Reflection;

namespace VPhone.Framework.Settings
{
    /// <inheritdoc />
    /// <summary>
    /// Local Settings Context Provider
    /// </summary>
    public class LocalSettingsContextProvider : ISettingsContextProvider
    {
        /// <summary>
        /// Settings Directory
        /// </summary>
        public string SettingsDirectory { get; }
        /// <inheritdoc />
        /// <summary>
        /// Local Settings
        /// </summary>
        /// <param name="settingsDirectory">Path</param>
        /// <exception cref="T:System.IO.DirectoryNotFoundException">Directory not exists</exception>
        public LocalSettingsContextProvider(string settingsDirectory) : this(settingsDirectory, true)
        {
        }
        /// <summary>
        /// Local Settings
        /// </summary>
        /// <param name="settingsDirectory">Path</param>
        /// <param name="createIfNotExists">Create directory if not exists</param>
        /// <exception cref="T:System.IO.DirectoryNotFoundException">Directory not exists</exception>
        public LocalSettingsContextProvider(string settingsDirectory, bool createIfNotExists)
        {
            AllarenGuard.ArgumentValidDirectoryName(settingsDirectory, nameof(settingsDirectory));

            SettingsDirectory = settingsDirectory;

            if (!Directory.Exists(settingsDirectory))
            {
                if (!createIfNotExists)
                    throw new DirectoryNotFoundException();

                Directory.CreateDirectory(settingsDirectory);
            }
        }

        ISettingsContext ISettingsContextProvider.CreateContext(string contextName)
        {
            return CreateContext(contextName);
        }
        /// <summary>
        /// Creates context for given file.
        /// </summary>
        /// <param name="contextName">File name</param>
        public SettingsContext CreateContext(string contextName)
        {
            AllarenGuard.ArgumentValidFileName(contextName, nameof(contextName));

            return new LocalSettingsContext(Path.Combine(SettingsDirectory, contextName));
        }
        /// <summary>
        /// Creates local settings context for specific type
        /// </summary>
        public LocalSettingsContext CreateContext(Type type)
        {
            return CreateContext(type, (string)null);
        }
        /// <summary>
        /// Creates local settings context for specific type
        /// </summary>
        public LocalSettingsContext CreateContext(Type type, Guid guid)
        {
            return CreateContext(type, guid.ToString());
        }
        /// <summary>
        /// Creates local settings context for specific type
        /// </summary>
        public LocalSettingsContext CreateContext(Type type, string contextName)
        {
            AllarenGuard.ArgumentNotNull(type, nameof(type));

            var typeDirectoryName = PathHelper.CorrectDirectoryName(type.GetFullGenericName());
            var typeDirectory = Path.Combine(SettingsDirectory, typeDirectoryName);

            if (!string.IsNullOrEmpty(contextName))
                contextName = contextName.Trim();

            if (string.IsNullOrEmpty(contextName))
            {
                contextName = "Default.config";
            }
            else
            {
                contextName = PathHelper.CorrectFileName(contextName);

                if (!contextName.EndsWith(".config"))
                    contextName += ".config";
            }

            return new LocalSettingsContext(Path.Combine(typeDirectory, contextName));
        }
    }
}
