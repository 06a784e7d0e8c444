/// <summary>
/// Holds build metadata from source control as compile-time constants: the repository, branch,
/// commit identifiers, commit count and tags. It also holds the version split into major, minor and
/// patch parts. Every value is a string except the dirty flag, which also has a string form.
/// </summary>
internal class ThisAssembly
{
	public class Git
	{
		public const bool IsDirty = false;
		public const string IsDirtyString = "false";
		public const string RepositoryUrl = "https://git.example/project/library.git";
		public const string Branch = "master";
		public const string Commit = "cce24dd1";
		public const string Sha = "cce24dd1e2f007ba1c1f05d239f8b06a27885da2";
		public const string CommitDate = "2021-09-28T09:21:35+02:00";
		public const string Commits = "0";
		public const string Tag = "1.0.11-preview.5";
		public const string BaseTag = "1.0.11-preview.5";

		/// <summary>
		/// These are the major, minor and patch parts of the base tag, kept as strings.
		/// </summary>
		public class BaseVersion
		{
			public const string Major = "1";
			public const string Minor = "0";
			public const string Patch = "11";
		}

		/// <summary>
		/// The label is the pre-release part of the tag, and the dashed form can be appended
		/// straight after the patch number.
		/// </summary>
		public class SemVer
		{
			public const string Major = "1";
			public const string Minor = "0";
			public const string Patch = "11";
			public const string Label = "preview.5";
			public const string DashLabel = "-preview.5";
			public const string Source = "Tag";
		}
	}
}
