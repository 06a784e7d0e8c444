/*
 * Untyped handle to a script's object and that object's runtime type.
 */
namespace Zalledor.Data.Scripts {
	using System;

	public interface IScript {
		object ScriptObject { get; }
		Type ScriptObjectType { get; }
	}
}
