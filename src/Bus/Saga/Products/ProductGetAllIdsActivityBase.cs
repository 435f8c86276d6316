/*
 * Deletes stored products of type TProduct whose IDs are not in a received ID list, commits that
 * deletion, then continues with the base activity's Execute.
 */
using Ardalis.Specification;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Bus.Replication.Products;
using dalrimex.Licensing.Core.Domain.Products;
using MassTransit;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Saga.Products;

public class ProductGetAllIdsActivityBase<TProduct> : ActivityBase<ProductGetAll.IdsResponse>
    where TProduct : class, IProduct
{
    private readonly DbContext _dbContext;

    public ProductGetAllIdsActivityBase(DbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public override async Task Execute(
        BehaviorContext<SagaState, ProductGetAll.IdsResponse> context,
        IBehavior<SagaState, ProductGetAll.IdsResponse> next)
    {
        var dbIds = await _dbContext.Set<TProduct>().AsNoTracking().Select(x => x.Id)
            .ToListAsync(context.CancellationToken);

        // Targets rows whose Id is stored but absent from the message. For example, stored {1,2,3}
        // and received {2,3,4} delete only 1, ID 4 is not added, and an empty received list
        // deletes every row.
        var entities = _dbContext.Set<TProduct>().Where(x => dbIds.Except(context.Message.Data).Contains(x.Id));
        _dbContext.RemoveRange(entities);
        await _dbContext.SaveChangesAsync(context.CancellationToken);

        await base.Execute(context, next);
    }
}
