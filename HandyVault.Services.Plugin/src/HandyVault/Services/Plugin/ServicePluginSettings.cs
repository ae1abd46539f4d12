/*
 * Keeps a per-user list of opened files in the application settings store under the key
 * "OpenedFiles". The property has no setter, so it cannot be reassigned.
 */
namespace HandyVault.Services.Plugin
{
#region Using Directives

using System.Configuration;

#endregion

public class ServicePluginSettings : ApplicationSettingsBase
{
    [UserScopedSetting]
    [global::System.Configuration.DefaultSettingValue("")]
    public System.Collections.Specialized.StringCollection OpenedFiles
    {
        get
        {
            return ((System.Collections.Specialized.StringCollection)(this["OpenedFiles"]));
        }
    }
}

} // HandyVault.Services.Plugin
