using System;
using System.Collections.Generic;
using System.Linq;
using Zalledor.Data.DB.Entity.Models;
using Zalledor.Settings;

namespace Zalledor.Logic.Authorization
{
    /// <summary>
    /// The API access profiles, kept as a global setting of this class ("Profiles").
    /// </summary>
    public static class AuthorizationManager
    {
        /// <summary>
        /// The profile of that name (case-insensitive); null when there is none.
        /// </summary>
        public static ApiProfil GetProfile(string name) =>
            SettingsManager.GetValue(typeof(AuthorizationManager), "Profiles", SettingOwnerType.Global, new List<ApiProfil>())
                .FirstOrDefault(x => string.Equals(x.Nazwa, name, StringComparison.OrdinalIgnoreCase));
    }
}
