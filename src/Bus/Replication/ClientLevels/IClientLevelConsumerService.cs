/*
 * Declares the storage operations the client-level consumers call: single and bulk upserts that
 * take IClientLevel messages, and single and bulk removals by Guid id.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.ClientLevels;

namespace dalrimex.Licensing.Core.Bus.Replication.ClientLevels
{
    public interface IClientLevelConsumerService
    {
        Task<IClientLevel> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken) where TMessage : IClientLevel;
        /// <summary>
        /// TMessage carries its TData items through IDataMessage, so callers must name both type
        /// arguments.
        /// </summary>
        Task<(IEnumerable<IClientLevel>, IEnumerable<IClientLevel>)> AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken) where TMessage : IDataMessage<TData> where TData : IClientLevel;
        Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken);
        Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken);
    }
}
