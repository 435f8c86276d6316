/*
 * Stores the client levels carried by a get-all response in a saga step, then runs the base
 * activity and returns which entities were inserted and which were updated.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MassTransit;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Bus.Replication.ClientLevels;
using dalrimex.Licensing.Core.Domain.ClientLevels;

namespace dalrimex.Licensing.Core.Bus.Saga.ClientLevels
{
    public class ClientLevelGetAllActivityBase :
        ActivityBase<ClientLevelGetAll.Response>
    {
        private readonly IClientLevelConsumerService _consumerService;

        public ClientLevelGetAllActivityBase(IClientLevelConsumerService consumerService)
        {
            _consumerService = consumerService;
        }

        /// <summary>
        /// The consumer service takes the whole message and the cancellation token and returns the
        /// new and updated levels; both are passed back unchanged.
        /// </summary>
        public override async Task<(IEnumerable<IClientLevel> entitiesInserted, IEnumerable<IClientLevel> entitiesUpdated)> Execute(
            BehaviorContext<SagaState, ClientLevelGetAll.Response> context,
            IBehavior<SagaState, ClientLevelGetAll.Response> next)
        {
            (IEnumerable<IClientLevel> entitiesInserted, IEnumerable<IClientLevel> entitiesUpdated) =
                await _consumerService.AddOrUpdateRangeAsync<ClientLevelGetAll.Response, ClientLevelGetAll.Data>(context.Message, context.CancellationToken);

            // Awaited only after the upsert, so if the upsert throws, the base step never runs.
            await base.Execute(context, next);

            return (entitiesInserted, entitiesUpdated);
        }
    }
}
