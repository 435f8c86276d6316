/*
 * Declares the contract operations that the replication consumers call: single and bulk
 * add-or-update that return contracts, and single and bulk removal by id that return a bool.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Contracts;

namespace dalrimex.Licensing.Core.Bus.Replication.Contracts;

public interface IContractConsumerService
{ 
    Task<IContract> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken) where TMessage : IContract;
    /// <summary>
    /// The bulk form takes the whole message and reads its items as TData through IDataMessage;
    /// callers must name both type arguments.
    /// </summary>
    Task<(IEnumerable<IContract>, IEnumerable<IContract>)> AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken) where TMessage : IDataMessage<TData> where TData : IContract;
    Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken);
    Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken);
}
