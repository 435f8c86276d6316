/*
 * Declares add-or-update and removal operations for modules, each in a single and a bulk form,
 * with removal keyed by Guid ids.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Modules;

namespace dalrimex.Licensing.Core.Bus.Replication.Modules;

public interface IModuleConsumerService
{
    Task<IModule> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken) where TMessage : IModule;
    /// <summary>
    /// The bulk add-or-update returns a pair of module sequences, and its item type TData must be
    /// named explicitly at the call.
    /// </summary>
    Task<(IEnumerable<IModule>, IEnumerable<IModule>)> AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken) where TMessage : IDataMessage<TData> where TData : IModule;
    Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken);
    Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken);
}
