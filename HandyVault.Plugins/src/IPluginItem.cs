namespace HandyVault.Plugins
{
    /// <summary>
    /// An item that a plugin shows in the host's tree or list.
    /// </summary>
    public interface IPluginItem
    {
    }
}
