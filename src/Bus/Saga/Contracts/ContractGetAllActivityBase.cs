/*
 * Stores a full contract list from a bus response within a saga step. The consumer service inserts
 * or updates each entry of the message, the base activity then runs with the next behavior, and
 * the inserted and updated sets go back to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Bus.Replication.Contracts;
using dalrimex.Licensing.Core.Domain.Contracts;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Saga.Contracts;

public class ContractGetAllActivityBase : ActivityBase<ContractGetAll.Response>
{
    private readonly IContractConsumerService _consumerService;

    public ContractGetAllActivityBase(IContractConsumerService consumerService)
    {
        _consumerService = consumerService;
    }

    public override async Task<(IEnumerable<IContract> EntitiesInserted, IEnumerable<IContract> EntitiesUpdated)> Execute(
        BehaviorContext<SagaState, ContractGetAll.Response> context, 
        IBehavior<SagaState, ContractGetAll.Response> next)
    {
        (IEnumerable<IContract> entitiesInserted, IEnumerable<IContract> entitiesUpdated) = 
            await _consumerService.AddOrUpdateRangeAsync<ContractGetAll.Response, ContractGetAll.Data>(
                context.Message,
                context.CancellationToken);

        // The store step has to finish before this runs. An exception from the service skips the
        // base activity, and the tuple is never returned.
        await base.Execute(context, next);
        return (entitiesInserted, entitiesUpdated);
    }
}
