/*
 * Command base that adds nothing to AllarenAppCommand.
 */
namespace Zalledor.App.Commands
{
    public abstract class AllarenReaderAppCommandBase : AllarenAppCommand
    {
    }
}
