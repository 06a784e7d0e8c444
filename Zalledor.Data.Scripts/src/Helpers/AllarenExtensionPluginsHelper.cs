namespace Zalledor.Data.Scripts.Helpers {
	using System;
	using Zalledor.Core.AZ;
	using Zalledor.Data.Scripts.Attributes;
	using System.Linq;

	public static class AllarenExtensionPluginsHelper {
		/// <summary>
		/// Returns the first interface with this full name that carries AllarenExtensionAttribute,
		/// inherited ones included, or null if there is none.
		/// </summary>
		public static Type FindPluginInterfaceByFullName(string name) {
			foreach (var t in MyActivator.FIndTypeByPredicate(x => x.IsInterface && x.FullName == name)) {
				if (t.GetCustomAttributes(typeof(AllarenExtensionAttribute), true).FirstOrDefault() != null) {
					return t;
				}
			}
			return null;
		}
	}
}
