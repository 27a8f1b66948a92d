namespace Example
{
    using Infrastructure.Crosscutting.Framework.Configuration;

    /// <summary>
    /// The configuration service the factory is handed; it is not called.
    /// </summary>
    public class ConfigurationService : IConfigurationService
    {
    }
}
