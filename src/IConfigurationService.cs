namespace Infrastructure.Crosscutting.Framework.Configuration
{
    /// <summary>
    /// The program's configuration service.
    /// </summary>
    public interface IConfigurationService
    {
    }
}
