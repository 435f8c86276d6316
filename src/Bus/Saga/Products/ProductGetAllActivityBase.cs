/*
 * Handles a product get-all response in a saga activity. The whole message goes to the product
 * consumer service, and its two product sequences are returned as an inserted/updated pair after
 * the base activity's Execute has run with the same context and next behavior.
 */
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Bus.Replication.Products;
using dalrimex.Licensing.Core.Domain.Products;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Saga.Products;

public class ProductGetAllActivityBase : ActivityBase<ProductGetAll.Response>
{
    private readonly IProductConsumerService _consumerService;

    public ProductGetAllActivityBase(IProductConsumerService consumerService)
    {
        _consumerService = consumerService;
    }

    public override async Task<(IEnumerable<IProduct>, IEnumerable<IProduct>)> Execute(
        BehaviorContext<SagaState, ProductGetAll.Response> context,
        IBehavior<SagaState, ProductGetAll.Response> next)
    {
        var (entitiesInserted, entitiesUpdated) =
            await _consumerService.AddOrUpdateRangeAsync<ProductGetAll.Response, ProductGetAll.Data>(
                context.Message, context.CancellationToken);

        // Reached only if the consumer service call completed without throwing.
        await base.Execute(context, next);

        return (entitiesInserted, entitiesUpdated);
    }
}
