/*
 * Defines the client-level shape carried by replication events and the three service tiers it can
 * hold.
 */
namespace dalrimex.Licensing.Core.Domain.ClientLevels
{
    public interface IClientLevel
    {
        Guid Id { get; set; }
        Guid ClientId { get; set; }
        ClientServiceLevel ServiceLevel { get; set; }
        DateTime StartDate { get; set; }
        DateTime? EndDate { get; set; }
    }

    public enum ClientServiceLevel
    {
        Growth,
        Plus,
        Premium
    }
}
