/*
 * Base for window definitions that always open as documents, with a menu identifier that
 * subclasses can override.
 */
using ELMEVEX.App.Windows;

namespace Zalledor.App.Windows.Documents
{
	public abstract class AllarenAppDocumentDefinitionBase : AllarenAppWindowDefinitionBase
	{
		public override AppWindowType WindowType => AppWindowType.Document;
		public virtual string MenuId => "";
	}
}
