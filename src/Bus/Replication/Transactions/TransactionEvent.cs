/*
 * Defines the transaction replication messages: single Created, Updated and Deleted records, plus
 * bulk wrappers whose generic constraint admits each single type or a derived one. Created and
 * Updated carry the same full field set, while Deleted carries only the Id.
 */
using System.ComponentModel.DataAnnotations;
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Transactions;

namespace dalrimex.Licensing.Core.Bus.Replication.Transactions;

public static class TransactionEvent
{
    public record Created : ITransaction
    {
        /// <summary>
        /// Required on a non-nullable value type rejects only null, so a default Guid.Empty, a zero
        /// CreditAmount or a default Date still passes validation.
        /// </summary>
        [Required] public Guid Id { get; set; }
        [Required] public Guid ClientId { get; set; }
        public Guid? OperationId { get; set; }
        public Guid? ModuleId { get; set; }
        [Required] public TransactionType Type { get; set; }
        [Required] public DateTime Date { get; set; }
        [Required] public int CreditAmount { get; set; }
        public string? User { get; set; }
        public string? Description { get; set; }
    }

    public record Updated : ITransaction
    {
        [Required] public Guid Id { get; set; }
        [Required] public Guid ClientId { get; set; }
        public Guid? OperationId { get; set; }
        public Guid? ModuleId { get; set; }
        [Required] public TransactionType Type { get; set; }
        [Required] public DateTime Date { get; set; }
        [Required] public int CreditAmount { get; set; }
        public string? User { get; set; }
        public string? Description { get; set; }
    }

    /// <summary>
    /// Unlike Created and Updated, this record does not implement ITransaction.
    /// </summary>
    public record Deleted
    {
        [Required] public Guid Id { get; set; }
    }

    public record BulkCreated<TCreated> : IDataMessage<TCreated> where TCreated : Created
    {
        /// <summary>
        /// Starts as an empty list, so Required accepts a bulk message with no items unless Data is
        /// set to null.
        /// </summary>
        [Required] public IList<TCreated> Data { get; set; } = new List<TCreated>();
    }

    public record BulkUpdated<TUpdated> : IDataMessage<TUpdated> where TUpdated : Updated
    {
        [Required] public IList<TUpdated> Data { get; set; } = new List<TUpdated>();
    }

    public record BulkDeleted<TDeleted> : IDataMessage<TDeleted> where TDeleted : Deleted
    {
        [Required] public IList<TDeleted> Data { get; set; } = new List<TDeleted>();
    }

}
