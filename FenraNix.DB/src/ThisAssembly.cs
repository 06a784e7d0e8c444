class ThisAssembly
{
    /// <summary>
    /// Provides information from the Git repository.
    /// </summary>
    public class Git
    {
        /// <summary>
        /// Indicates if the repository had pending changes, either due to extra repository files or changed/added files.
        /// </summary>
        public const bool IsDirty = true;
        /// <summary>
        /// Text form of IsDirty; keep both values in step.
        /// </summary>
        public const string IsDirtyString = "true";
        public const string RepositoryUrl = "https://github.com/FenraNix/FenraNix.DB.git";
        public const string Branch = "master";
        public const string Commit = "4ba85d7";
        public const string Sha = "4ba85d793a1313537073d102627fbbd1a6a006cd";
        public const string CommitDate = "2021-10-04T12:29:33+02:00";
        public const string Commits = "1";
        /// <summary>
        /// Tag has the form of git describe output: the base tag, the commits since it, then "g"
        /// and the short commit.
        /// </summary>
        public const string Tag = "1.0.8-1-g4ba85d7";
        public const string BaseTag = "1.0.8";

        public class BaseVersion
        {
            public const string Major = "1";
            public const string Minor = "0";
            public const string Patch = "8";
        }

        public class SemVer
        {
            public const string Major = "1";
            public const string Minor = "0";
            /// <summary>
            /// Patch is the base tag's patch plus the Commits count since that tag, so 8 + 1 = 9.
            /// </summary>
            public const string Patch = "9";
            /// <summary>
            /// An empty label means there is no pre-release suffix, so DashLabel is empty too.
            /// </summary>
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }
}
