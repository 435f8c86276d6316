/*
 * Declares add-or-update and removal operations for licenses, each in a single and a bulk form,
 * mirroring the contract consumer service.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Licenses;

namespace dalrimex.Licensing.Core.Bus.Replication.Licenses;

public interface ILicenseConsumerService
{
    Task<ILicense> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken) where TMessage : ILicense;
    /// <summary>
    /// The message carries its items through IDataMessage of TData; TData cannot be inferred, so
    /// both type arguments must be supplied.
    /// </summary>
    Task<(IEnumerable<ILicense>, IEnumerable<ILicense>)> AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken) where TMessage : IDataMessage<TData> where TData : ILicense;
    Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken);
    Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken);
}
