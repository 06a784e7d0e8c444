namespace Zalledor.Services.Database.Initializers.Controllers
{
    /// <summary>
    /// The controller of the database-creation window; the view model does the work.
    /// </summary>
    public class CreateDatabaseStructureController
    {
    }
}
