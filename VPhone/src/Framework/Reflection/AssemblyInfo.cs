using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;

namespace VPhone.Framework.Reflection
{
    /// <summary>
    /// Assembly informations
    /// </summary>
    public class AssemblyInfo
    {
        /// <summary>
        /// Target assembly
        /// </summary>
        public Assembly Assembly { get; }

        /// <summary>
        /// Full assembly name
        /// </summary>
        public string FullName => Assembly.FullName;
        /// <summary>
        /// Assembly name
        /// </summary>
        public string Name => Assembly.GetName().Name;
        /// <summary>
        /// Assembly Titile
        /// </summary>
        public string Title => Assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        /// <summary>
        /// Assembly Version
        /// </summary>
        public Version Version => Assembly.GetName().Version;
        /// <summary>
        /// Assembly description
        /// </summary>
        public string Description => Assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
        /// <summary>
        /// Assembly Product
        /// </summary>
        public string Product => Assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        /// <summary>
        /// Assembly Trademark
        /// </summary>
        public string Trademark => Assembly.GetCustomAttribute<AssemblyTrademarkAttribute>()?.Trademark;
        /// <summary>
        /// Assembly copyright
        /// </summary>
        public string Copyright => Assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
        /// <summary>
        /// Assembly company
        /// </summary>
        public string Company => Assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;

        /// <summary>
        /// Assembly public key token
        /// </summary>
        public string PublicKeyToken
        {
            get
            {
                var fullName = Assembly.FullName;
                const string token = "PublicKeyToken=";

                return fullName.Substring(fullName.LastIndexOf(token) + token.Length);
            }
        }
        /// <summary>
        /// Date time of build based on version
        /// </summary>
        public DateTime? BuildDataTimeFromVersion => TryGetAssemblyBuildDataTimeFromVersion(Version);
        /// <summary>
        /// Is debug build
        /// </summary>
        public bool IsDebugBuild => Assembly.GetCustomAttributes(false).OfType<DebuggableAttribute>().Select(da => da.IsJITTrackingEnabled).FirstOrDefault();

        /// <inheritdoc />
        /// <summary>
        /// Assembly informations
        /// </summary>
        public AssemblyInfo()
        {
            Assembly = Assembly.GetCallingAssembly();
        }
        /// <inheritdoc />
        public AssemblyInfo(Assembly assembly)
        {
            Assembly = assembly;
        }

        /// <inheritdoc />
        /// <summary>
        /// Converts the current object to a string.
        /// </summary>
        /// <returns>
        /// String representation of the current object.
        /// </returns>
        public override string ToString()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append(AllarenDataHelper.FirstNotNullOrEmptyWhiteSpace(Title, Product, Assembly.IsDynamic ? "Dynamic Library" : Name));
            stringBuilder.Append(" v. ");
            stringBuilder.Append(Version.ToString());

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Try get date time of builds based on version
        /// </summary>
        public static DateTime? TryGetAssemblyBuildDataTimeFromVersion(string version)
        {
            if (string.IsNullOrEmpty(version))
                return null;

            if (!Version.TryParse(version, out var versionObject))
                return null;

            return TryGetAssemblyBuildDataTimeFromVersion(versionObject);
        }
        /// <summary>
        /// Try get date time of builds based on version
        /// </summary>
        public static DateTime? TryGetAssemblyBuildDataTimeFromVersion(Version version)
        {
            if (version is null || version.Build == 0)
                return null;

            var dataTime = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Local);
            dataTime = dataTime.ToLocalTime();

            return dataTime.Add(new TimeSpan(TimeSpan.TicksPerDay * version.Build + // days to ticks
                                              TimeSpan.TicksPerSecond * 2 * version.Revision)); // seconds to ticks
        }

        /// <summary>
        /// Assembly Titile
        /// </summary>
        public static string GetTitle(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title;
        }
        /// <summary>
        /// Assembly description
        /// </summary>
        public static string GetDescription(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description;
        }
        /// <summary>
        /// Assembly Product
        /// </summary>
        public static string GetProduct(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product;
        }
        /// <summary>
        /// Assembly Trademark
        /// </summary>
        public static string GetTrademark(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyTrademarkAttribute>()?.Trademark;
        }
        /// <summary>
        /// Assembly Copyright
        /// </summary>
        public static string GetCopyright(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright;
        }
        /// <summary>
        /// Assembly Company
        /// </summary>
        public static string GetCompany(Assembly assembly)
        {
            return assembly.GetCustomAttribute<AssemblyCompanyAttribute>()?.Company;
        }

        /// <summary>
        /// Full friendly assembly name
        /// </summary>
        public static string GetFullFriendlyName(Assembly assembly)
        {
            var name = assembly.GetName();

            var stringBuilder = new StringBuilder();
            stringBuilder.Append(AllarenDataHelper.FirstNotNullOrEmptyWhiteSpace(GetTitle(assembly), GetProduct(assembly), assembly.IsDynamic ? "Dynamic Library" : name.Name));
            stringBuilder.Append(" v. ");
            stringBuilder.Append(name.Version);

            return stringBuilder.ToString();
        }
    }
}
