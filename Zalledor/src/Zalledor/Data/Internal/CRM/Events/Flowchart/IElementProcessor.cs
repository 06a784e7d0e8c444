namespace Zalledor.Data.Internal.CRM.Events.Flowchart
{
    /// <summary>
    /// The contract of the scripts a flowchart's script element runs (the editor offers the
    /// scripts that implement it, starting new ones from Templates/MyProcessor.cs).
    /// </summary>
    public interface IElementProcessor
    {
    }
}
