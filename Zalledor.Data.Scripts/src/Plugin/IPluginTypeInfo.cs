using Zalledor.Data.Scripts.Interfaces;
using System;

namespace Zalledor.Data.Scripts.Plugin
{
    /// <summary>
    /// Interface informacje o typie
    /// </summary>
	public interface IPluginTypeInfo
    {
        /// <summary>
        /// Klucz
        /// </summary>
        Guid Key { get; }

        /// <summary>
        /// Czy typ dostępny w aplikacji
        /// </summary>
        bool AvailableInMainDomain { get; }

        /// <summary>
        /// Typ bazowy
        /// </summary>
        Type BaseType { get; }

        /// <summary>
        /// Opis typu bazowego
        /// </summary>
        string BaseTypeDescription { get; }

        /// <summary>
        /// GUID typu konkretnego
        /// </summary>
        Guid ConcreteTypeGUID { get; }

        /// <summary>
        /// Nazwa typu konkretnego
        /// </summary>
        string ConcreteTypeName { get; }

        /// <summary>
        /// Opis typu konkretnego
        /// </summary>
        string ConcreteTypeDescription { get; }

        /// <summary>
        /// Metoda fabrykująca
        /// </summary>
        IScript<T> ObjClassFactory<T>() where T : class;
    }
}
