/*
 * Typed script view whose ScriptObject hides the untyped one from IScript.
 */
namespace Zalledor.Data.Scripts {
	public interface IScript<T> : IScript {
		new
		T ScriptObject { get; }
	}
}
