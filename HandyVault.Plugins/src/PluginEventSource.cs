/*
 * Identifies which view raised an event; Unknown is zero, so it is the default value.
 */
namespace HandyVault.Plugins
{
    public enum PluginEventSource
    {
        Unknown = 0,
        TreeView,
        ListView
    }
}
