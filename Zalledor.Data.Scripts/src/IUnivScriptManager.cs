/*
 * Contract for finding scripts, plugins and plugin type descriptions by type parameter, type, GUID
 * or database script ID. A settable Source of type eScriptSource sits alongside these lookups.
 */
namespace Zalledor.Data.Scripts {
	using System;
	using System.Collections.Generic;
	using Zalledor.Data.Scripts.Plugin;

	public interface IUnivScriptManager {
		eScriptSource Source { get; set; }

		/// <summary>
		/// eScriptSource values are distinct bits, so one result can combine several sources.
		/// </summary>
		eScriptSource GetPotentialTypeSources<T>() where T : class;

		IEnumerable<IScript<T>> GetScripts<T>() where T : class;

		IScript<T> GetScript<T>(Guid objTypeGUID) where T : class;

		IEnumerable<IPlugin> GetPlugins();

		IEnumerable<IPlugin> GetAllPlugins();

		IEnumerable<IPluginTypeInfo> GetTypes<T>() where T : class;

		IEnumerable<IPluginTypeInfo> GetTypes(Type t);

		IPluginTypeInfo GetTypeInfo<T>(Guid objTypeGUID) where T : class;

		IPluginTypeInfo GetTypeInfo(Guid objTypeGUID);
		IScript<T> GetDBScriptByID<T>(int scriptID) where T : class;
	}
}
