using System;
using System.Collections.Generic;

namespace Zalledor.Data.Scripts.Plugin
{
    /// <summary>
    /// Interface plugin
    /// </summary>
	public interface IPlugin
	{
        /// <summary>
        /// Identyfikator plugina
        /// </summary>
        Guid GUID { get; }

        /// <summary>
        /// Skąd zostało załadowanie plugin
        /// </summary>
        eScriptSource Source { get; }

        /// <summary>
        /// Nazwa plugina
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Autor plugina
        /// </summary>
        string Author { get; }

        /// <summary>
        /// Informacje o prawidłowości załadowanych typów
        /// </summary>
        bool Valid { get; }

        /// <summary>
        /// Informacje o wyjątku związanym z typami
        /// </summary>
        Exception ValidationException { get; }

        /// <summary>
        /// Informacje o załadowaniu plugina
        /// </summary>
        bool Loaded { get; }

        /// <summary>
        /// Informacje o typach zawartych w plugin
        /// </summary>
        IEnumerable<IPluginTypeInfo> GetTypeInfos();
    }
}
