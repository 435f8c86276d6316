/*
 * Client-level change messages. Created and Updated hold the full record and implement
 * IClientLevel, Deleted holds only the Id, and each bulk form wraps a list of one of them.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.ClientLevels;

namespace dalrimex.Licensing.Core.Bus.Replication.ClientLevels
{
    /// <summary>
    /// Replication messages for client levels, in single and bulk create, update and delete forms.
    /// </summary>
    public static class ClientLevelEvent
    {
        /// <summary>
        /// Implementing IClientLevel lets the AutoMapper map from IClientLevel copy this message
        /// onto the local ClientLevel.
        /// </summary>
        public record Created : IClientLevel
        {
            public Guid Id { get; set; }
            public Guid ClientId { get; set; }
            public ClientServiceLevel ServiceLevel { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime? EndDate { get; set; }
        }

        public record Updated : IClientLevel
        {
            public Guid Id { get; set; }
            public Guid ClientId { get; set; }
            public ClientServiceLevel ServiceLevel { get; set; }
            public DateTime StartDate { get; set; }
            public DateTime? EndDate { get; set; }
        }

        public record Deleted
        {
            public Guid Id { get; set; }
        }

        /// <summary>
        /// The constraint admits Created or a subtype. Data starts empty, so a bulk message built
        /// without items carries an empty list, not null.
        /// </summary>
        public record BulkCreated<TCreated> : IDataMessage<TCreated> where TCreated : Created
        {
            public IList<TCreated> Data { get; set; } = new List<TCreated>();
        }

        public record BulkUpdated<TUpdated> : IDataMessage<TUpdated> where TUpdated : Updated
        {
            public IList<TUpdated> Data { get; set; } = new List<TUpdated>();
        }

        public record BulkDeleted<TDeleted> : IDataMessage<TDeleted> where TDeleted : Deleted
        {
            public IList<TDeleted> Data { get; set; } = new List<TDeleted>();
        }
    }
}
