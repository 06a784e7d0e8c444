/// <summary>
/// Build metadata constants from version control, all strings except the dirty flag. They cover
/// whether the working tree is dirty, the repository location, branch, short and full commit hash,
/// commit time, commit count and tag. Base and semantic version parts are included, along with a
/// label and where the version came from.
/// </summary>
internal class ThisAssembly {
    public class Git {
        public const bool IsDirty = false;
        public const string IsDirtyString = "false";
        public const string RepositoryUrl = "https://repo.example/explorer.git";
        public const string Branch = "master";
        public const string Commit = "14251d2";
        public const string Sha = "14251d25a0cc07a0ed205952868069fabf4474a6";
        public const string CommitDate = "2021-10-24T00:56:10+02:00";
        public const string Commits = "0";
        public const string Tag = "1.1.0";
        public const string BaseTag = "1.1.0";
        public class BaseVersion {
            public const string Major = "1";
            public const string Minor = "1";
            public const string Patch = "0";
        }
        public class SemVer {
            public const string Major = "1";
            public const string Minor = "1";
            public const string Patch = "0";
            public const string Label = "";
            public const string DashLabel = "";
            public const string Source = "Tag";
        }
    }
}
