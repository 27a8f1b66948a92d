namespace Infrastructure.Crosscutting.Framework.Configuration
{
    /// <summary>
    /// Gives the service broker settings.
    /// </summary>
    public interface IServiceBrokerConfigOptions
    {
        ServiceBrokerSettingsCollection GetServiceBrokerSettingsItems();
    }
}
