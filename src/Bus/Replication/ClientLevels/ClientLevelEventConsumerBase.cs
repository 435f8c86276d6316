/*
 * Maps each client-level replication event received over MassTransit onto one call of
 * IClientLevelConsumerService, with one nested consumer class per event kind. Each consumer gets
 * the saga bus context for its base class and the service through its constructor. Its Consume
 * passes the base class a delegate that reads the message and cancellation token from the consume
 * context. Created and Updated share one upsert path, as do their bulk forms, while the delete
 * consumers reduce messages to ids before removal.
 */
using dalrimex.Bus.Replication;
using dalrimex.Licensing.Core.Domain.ClientLevels;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Replication.ClientLevels
{
    /// <summary>
    /// Static holder that only groups the consumers and keeps no state of its own.
    /// </summary>
    public static class ClientLevelEventConsumerBase
    {
        public class Created : MessageConsumerBase<ClientLevelEvent.Created, IClientLevel>
        {
            private readonly IClientLevelConsumerService _consumerService;

            public Created(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, IClientLevelConsumerService consumerService) : base(sagaBusContext) =>
                _consumerService = consumerService;

            /// <summary>
            /// The event message is handed to AddOrUpdateAsync as it is, which compiles only
            /// because ClientLevelEvent.Created satisfies that method's IClientLevel constraint.
            /// </summary>
            public override Task<IClientLevel> Consume(ConsumeContext<ClientLevelEvent.Created> context) =>
                base.Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
        }

        public class Updated : MessageConsumerBase<ClientLevelEvent.Updated, IClientLevel>
        {
            private readonly IClientLevelConsumerService _consumerService;

            public Updated(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, IClientLevelConsumerService consumerService) : base(sagaBusContext) =>
                _consumerService = consumerService;

            /// <summary>
            /// Makes the same upsert call as Created, so a change to AddOrUpdateAsync affects both
            /// event kinds.
            /// </summary>
            public override Task<IClientLevel> Consume(ConsumeContext<ClientLevelEvent.Updated> context) =>
                base.Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
        }

        public class Deleted : MessageConsumerBase<ClientLevelEvent.Deleted, bool>
        {
            private readonly IClientLevelConsumerService _consumerService;

            public Deleted(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, IClientLevelConsumerService consumerService) : base(sagaBusContext) =>
                _consumerService = consumerService;

            public override Task<bool> Consume(ConsumeContext<ClientLevelEvent.Deleted> context) =>
                base.Consume(context, ctx => _consumerService.RemoveAsync(ctx.Message.Id, ctx.CancellationToken));
        }

        public class BulkCreated : MessageConsumerBase<ClientLevelEvent.BulkCreated<ClientLevelEvent.Created>, (IEnumerable<IClientLevel>, IEnumerable<IClientLevel>)>
        {
            private readonly IClientLevelConsumerService _consumerService;

            public BulkCreated(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, IClientLevelConsumerService consumerService) : base(sagaBusContext) =>
                _consumerService = consumerService;

            public override Task<(IEnumerable<IClientLevel>, IEnumerable<IClientLevel>)> Consume(ConsumeContext<ClientLevelEvent.BulkCreated<ClientLevelEvent.Created>> context) =>
                base.Consume(context, ctx => _consumerService.AddOrUpdateRangeAsync<ClientLevelEvent.BulkCreated<ClientLevelEvent.Created>, ClientLevelEvent.Created>(ctx.Message, ctx.CancellationToken));
        }

        public class BulkUpdated : MessageConsumerBase<ClientLevelEvent.BulkUpdated<ClientLevelEvent.Updated>, (IEnumerable<IClientLevel>, IEnumerable<IClientLevel>)>
        {
            private readonly IClientLevelConsumerService _consumerService;

            public BulkUpdated(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, IClientLevelConsumerService consumerService) : base(sagaBusContext) =>
                _consumerService = consumerService;

            public override Task<(IEnumerable<IClientLevel>, IEnumerable<IClientLevel>)> Consume(ConsumeContext<ClientLevelEvent.BulkUpdated<ClientLevelEvent.Updated>> context) =>
                base.Consume(context, ctx => _consumerService.AddOrUpdateRangeAsync<ClientLevelEvent.BulkUpdated<ClientLevelEvent.Updated>, ClientLevelEvent.Updated>(ctx.Message, ctx.CancellationToken));
        }

        public class BulkDeleted : MessageConsumerBase<ClientLevelEvent.BulkDeleted<ClientLevelEvent.Deleted>, bool>
        {
            private readonly IClientLevelConsumerService _consumerService;

            public BulkDeleted(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, IClientLevelConsumerService consumerService) : base(sagaBusContext) =>
                _consumerService = consumerService;

            public override Task<bool> Consume(ConsumeContext<ClientLevelEvent.BulkDeleted<ClientLevelEvent.Deleted>> context) =>
                base.Consume(context, ctx => _consumerService.RemoveRangeAsync(ctx.Message.Data.Select(x => x.Id), ctx.CancellationToken));
        }
    }
}
