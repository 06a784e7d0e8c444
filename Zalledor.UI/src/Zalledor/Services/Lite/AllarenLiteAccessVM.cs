namespace Zalledor.Services.Lite
{
    /// <summary>
    /// Stand-in for the access screen of the Allaren Lite service. That service is another
    /// program, not part of this one, so the screen only says that it is not available.
    /// </summary>
    public class AllarenLiteAccessVM
    {
        public string Info => "The screen \"Allaren Lite access\" is not available.";

        public override string ToString() => "Allaren Lite";
    }
}
