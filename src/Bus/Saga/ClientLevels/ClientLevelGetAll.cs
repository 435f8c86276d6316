/*
 * Message records for fetching client levels in two forms: IdsCommand pairs with IdsResponse,
 * typed on Guid, while Command pairs with Response, typed on the full Data record.
 */
using dalrimex.Bus.Saga;
using dalrimex.Licensing.Core.Domain.ClientLevels;

namespace dalrimex.Licensing.Core.Bus.Saga.ClientLevels;

public static class ClientLevelGetAll
{
    /// <summary>
    /// Both command records declare no members, so a request carries no filter or paging values.
    /// </summary>
    public sealed record IdsCommand
    {
    }
    public sealed record IdsResponse : EntityResponseGetAllBase<Guid>
    {
    }
    public sealed record Command
    {
    }
    public sealed record Response : EntityResponseGetAllBase<Data>
    {
    }

    public sealed record Data : IClientLevel
    {
        public Guid Id { get; set; }
        public Guid ClientId { get; set; }
        public ClientServiceLevel ServiceLevel { get; set; }
        public DateTime StartDate { get; set; }
        /// <summary>
        /// Nullable, unlike StartDate, so a level can be returned without an end date.
        /// </summary>
        public DateTime? EndDate { get; set; }
    }
}
