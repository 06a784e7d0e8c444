/// <summary>
/// Holds source-control facts about the build as compile-time constants: the working-tree state,
/// branch, commit, tag, and the version parts split out of that tag.
/// </summary>
internal class ThisAssembly
{
    public class Git
    {
        public const bool IsDirty = false;
        /// <summary>
        /// Same value as IsDirty, as text, for use where a string is needed.
        /// </summary>
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "https://git.example/project/project.git";
        public const string Branch = "master";
        public const string Commit = "cce24dd1";
        public const string Sha = "cce24dd1e2f007ba1c1f05d239f8b06a27885da2";
        public const string CommitDate = "2021-09-28T09:21:35+02:00";
        /// <summary>
        /// Kept as text like the other fields, so callers must parse it to get a number.
        /// </summary>
        public const string Commits = "0";

        public const string Tag = "1.0.11-preview.5";
        public const string BaseTag = "1.0.11-preview.5";

        /// <summary>
        /// The numeric parts of BaseTag, each stored as a string.
        /// </summary>
        public class BaseVersion
        {
            public const string Major = "1";
            public const string Minor = "0";
            public const string Patch = "11";
        }
        public class SemVer
        {
            public const string Major = "1";
            public const string Minor = "0";
            public const string Patch = "11";
            public const string Label = "preview.5";
            /// <summary>
            /// Label with its leading dash, ready to append after Major.Minor.Patch; it matches the
            /// end of Tag.
            /// </summary>
            public const string DashLabel = "-preview.5";

            /// <summary>
            /// Names where the version came from, here the Tag field.
            /// </summary>
            public const string Source = "Tag";
        }
    }
}
