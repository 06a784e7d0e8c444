/*
 * Exposes the description text that AllarenExtensionAttribute implements.
 */
namespace Zalledor.Data.Scripts.Attributes {
	public interface IAllarenExtensionDetails {
		string Description { get; }
	}
}
