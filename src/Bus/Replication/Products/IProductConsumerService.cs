/*
 * Declares add-or-update and removal operations for products, singly and in bulk, in the same
 * shape as the other consumer services.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Products;

namespace dalrimex.Licensing.Core.Bus.Replication.Products;

public interface IProductConsumerService
{
    Task<IProduct> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken) where TMessage : IProduct;
    /// <summary>
    /// The whole bulk message is passed in, and its items are reached as TData through
    /// IDataMessage; both type arguments must be given.
    /// </summary>
    Task<(IEnumerable<IProduct>, IEnumerable<IProduct>)> AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken) where TMessage : IDataMessage<TData> where TData : IProduct;
    Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken);
    Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken);
}
