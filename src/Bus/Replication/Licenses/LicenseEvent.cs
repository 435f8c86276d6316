/*
 * Licence change messages in the same shape as the client-level ones: full-record Created and
 * Updated implementing ILicense, an Id-only Deleted, and a list-wrapping bulk form over each.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Licenses;

namespace dalrimex.Licensing.Core.Bus.Replication.Licenses;

/// <summary>
/// Replication messages for licences, in single and bulk create, update and delete forms.
/// </summary>
public static class LicenseEvent
{
    public record Created : ILicense
    {
        public Guid Id { get; set; }
        public Guid ContractId { get; set; }
        public Guid ModuleId { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    /// <summary>
    /// Has the same properties as Created; being a separate type, an update travels as its own
    /// message.
    /// </summary>
    public record Updated : ILicense
    {
        public Guid Id { get; set; }
        public Guid ContractId { get; set; }
        public Guid ModuleId { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    public record Deleted
    {
        public Guid Id { get; set; }
    }

    public record BulkCreated<TCreated> : IDataMessage<TCreated> where TCreated : Created
    {
        public IList<TCreated> Data { get; set; } = new List<TCreated>();
    }

    public record BulkUpdated<TUpdated> : IDataMessage<TUpdated> where TUpdated : Updated
    {
        public IList<TUpdated> Data { get; set; } = new List<TUpdated>();
    }

    /// <summary>
    /// Data defaults to an empty list; the tests fill it from a collection expression of Deleted
    /// items.
    /// </summary>
    public record BulkDeleted<TDeleted> : IDataMessage<TDeleted> where TDeleted : Deleted
    {
        public IList<TDeleted> Data { get; set; } = new List<TDeleted>();
    }
}
