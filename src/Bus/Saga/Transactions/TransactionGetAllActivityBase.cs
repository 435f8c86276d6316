/*
 * Saga activity for a TransactionGetAll.Response: it passes the whole message to the consumer
 * service, which inserts new transactions and updates existing ones, then runs the base activity
 * and returns the inserted and updated sets separately.
 */
using MassTransit;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Bus.Replication.Transactions;
using dalrimex.Licensing.Core.Domain.Transactions;

namespace dalrimex.Licensing.Core.Bus.Saga.Transactions;

public class TransactionGetAllActivityBase : ActivityBase<TransactionGetAll.Response>
{
    private readonly ITransactionConsumerService _consumerService;

    public TransactionGetAllActivityBase(ITransactionConsumerService consumerService)
    {
         _consumerService = consumerService;
    }
    public override async Task<(IEnumerable<ITransaction> entitiesInserted, IEnumerable<ITransaction> entitiesUpdated)> Execute(
        BehaviorContext<SagaState, TransactionGetAll.Response> context, 
        IBehavior<SagaState, TransactionGetAll.Response> next)
    {
        var (entitiesInserted, entitiesUpdated) = await _consumerService.AddOrUpdateRangeAsync<TransactionGetAll.Response, TransactionGetAll.Data>(context.Message, context.CancellationToken);

        // Runs only after the upsert has finished; if AddOrUpdateRangeAsync throws, the base step
        // is never reached.
        await base.Execute(context, next); 

        return (entitiesInserted, entitiesUpdated);
    }
}
