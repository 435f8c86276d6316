/*
 * Declares add-or-update and removal operations for transactions, singly and in bulk; both removal
 * methods take Guid ids and report a bool.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Transactions;

namespace dalrimex.Licensing.Core.Bus.Replication.Transactions;

public interface ITransactionConsumerService
{
    Task<ITransaction> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken) where TMessage : ITransaction;
    /// <summary>
    /// The bulk message must implement IDataMessage of TData, where TData is an ITransaction type;
    /// because TData cannot be inferred, callers name both type arguments.
    /// </summary>
    Task<(IEnumerable<ITransaction>, IEnumerable<ITransaction>)> AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken) where TMessage : IDataMessage<TData> where TData : ITransaction;
    Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken);
    Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken);
}
