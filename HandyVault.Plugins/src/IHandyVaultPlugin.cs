/*
 * Contract for a plugin, which receives its IPluginHost through Initialize and also exposes Close.
 */
namespace HandyVault.Plugins
{
    public interface IHandyVaultPlugin
    {
        void Initialize(IPluginHost host);

        void Close();
    }
}
