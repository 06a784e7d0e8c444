/*
 * Marks a class or interface with the targets it extends. The targets come either from two flags
 * or from the bit values of Target. FindPluginInterfaceByFullName returns an interface only if it
 * carries this attribute.
 */
namespace Zalledor.Data.Scripts.Attributes {
	using System;

	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
	public class AllarenExtensionAttribute : Attribute, IAllarenExtensionDetails {
		private bool _ForDBScript;
		private bool _ForPlugin;
		private string _DetailsDescription;
		public AllarenExtensionAttribute(bool ForDBScript, bool ForPlugin) {
			_ForDBScript = ForDBScript;
			_ForPlugin = ForPlugin;
		}

		public enum Target {
			DBSCRIPT=0x1,
			PLUGIN=0x2
		}

		public AllarenExtensionAttribute(Target target) {
			// Each flag tests its own bit, so Target.DBSCRIPT | Target.PLUGIN (value 3) sets both.
			_ForDBScript = (target & Target.DBSCRIPT) != 0;
			_ForPlugin = (target & Target.PLUGIN) != 0;
		}

		public bool ForPlugin => _ForPlugin;

		public bool ForDBScript => _ForDBScript;

		public string Description {
			get => _DetailsDescription;
			set => _DetailsDescription = value;
		}
	}
}
