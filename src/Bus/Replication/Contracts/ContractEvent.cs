/*
 * Defines the messages that replicate contract changes: created and updated events carry every
 * contract field, a deletion carries only the Id, and each bulk record wraps a list of one event
 * kind.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Contracts;

namespace dalrimex.Licensing.Core.Bus.Replication.Contracts;

public static class ContractEvent
{
    public record Created(): IContract
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public Guid ClientId { get; set; }
        public ClientServiceLevel ServiceLevel { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public record Updated(): IContract
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = string.Empty;
        public Guid ClientId { get; set; }
        public ClientServiceLevel ServiceLevel { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
    
    /// <summary>
    /// Unlike Created and Updated, this record does not implement IContract.
    /// </summary>
    public record Deleted()
    {
        public Guid Id { get; set; }
    }

    /// <summary>
    /// The constraint admits Created or any record derived from it.
    /// </summary>
    public record BulkCreated<TCreated>() : IDataMessage<TCreated>
        where TCreated : Created
    {
        /// <summary>
        /// Starts empty, so a batch without items arrives as an empty list unless a caller assigns
        /// null.
        /// </summary>
        public IList<TCreated> Data { get; set; } = new List<TCreated>();
    }
    
    public record BulkUpdated<TUpdated>() : IDataMessage<TUpdated>
        where TUpdated : Updated
    {
        public IList<TUpdated> Data { get; set; } = new List<TUpdated>();
    }
    
    public record BulkDeleted<TDeleted>(): IDataMessage<TDeleted>
        where TDeleted : Deleted
    {
        public IList<TDeleted> Data { get; set; } = new List<TDeleted>();
    }
}
