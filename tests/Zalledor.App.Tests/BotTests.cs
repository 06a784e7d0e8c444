using System;
using Xunit;
using Zalledor.App.Bot;
using Zalledor.Data.DB;
using Zalledor.Services.Bot;

namespace Zalledor.App.Tests
{
    /// <summary>
    /// The bot services the developer commands start (they start a web app beside the program),
    /// on a database of the app's own structure, which holds no licence.
    /// </summary>
    public sealed class BotTests : IClassFixture<AppDatabaseFixture>
    {
        public BotTests(AppDatabaseFixture db)
        {
            if (DbManager.ConnectionString != db.ConnectionString)
                DbManager.Initialize(db.ConnectionString);
        }

        [Fact]
        public void AllarenLiteService_WithoutItsLicence_IsRefusedBeforeAnythingStarts()
        {
            var service = new AllarenLiteBotService();
            var arguments = new BotServiceArguments { ["urls"] = "http://localhost:5000" };

            var error = Assert.Throws<Exception>(() => service.Start(arguments));

            Assert.Equal("Brak licencji AllarenLite", error.Message);
            service.Stop();
        }
    }
}
