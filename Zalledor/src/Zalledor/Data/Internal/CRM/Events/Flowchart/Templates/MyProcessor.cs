/*
 * Starting point for a flowchart script element's processor, which implements IElementProcessor
 * with no members.
 */
using Zalledor.Data.Internal.CRM.Events.Flowchart;

public class MyProcessor : IElementProcessor
{
}
