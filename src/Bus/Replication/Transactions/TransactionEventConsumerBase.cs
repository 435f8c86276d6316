using dalrimex.Bus.Replication;

namespace dalrimex.Licensing.Core.Bus.Replication.Transactions
{
    /// <summary>
    /// Groups one consumer per transaction replication message; each delegates to
    /// ITransactionConsumerService and wraps the call in the base Consume(context, handler) of
    /// MessageConsumerBase.
    /// </summary>
    public static class TransactionEventConsumerBase
    {
        /// <summary>
        /// Base class for message consumers handling transaction 'Created' events.
        /// </summary>
        public class Created : MessageConsumerBase<TransactionEvent.Created, Domain.Transactions.ITransaction>
        {
            /// <summary>
            /// Injected per consumer; the same service instance handles every message this consumer
            /// receives.
            /// </summary>
            private readonly ITransactionConsumerService _consumerService;

            /// <summary>
            /// Initializes a new instance of the <see cref="Created"/> class.
            /// </summary>
            /// <param name="sagaBusContext">The SAGA and service bus context.</param>
            /// <param name="consumerService">The service handling the actual addition of the transaction to the collection.</param>
            public Created(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, ITransactionConsumerService consumerService) : base(sagaBusContext)
            {
                _consumerService = consumerService;
            }

            /// <summary>
            /// Performs the logic for consuming one event. Override and implement this method to consume one event received from the service bus.
            /// </summary>
            /// <param name="context">The message received from the service bus with attachments.</param>
            /// <returns></returns>
            public override Task<Domain.Transactions.ITransaction> Consume(MassTransit.ConsumeContext<TransactionEvent.Created> context)
            {
                // Created is handled as an upsert rather than a pure insert, so a redelivered or
                // reordered message for an existing transaction updates it instead of failing on a
                // duplicate key.
                return Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
            }
        }

        /// <summary>
        /// Base class for message consumers handling transaction 'Updated' events.
        /// </summary>
        public class Updated : MessageConsumerBase<TransactionEvent.Updated, Domain.Transactions.ITransaction>
        {
            private readonly ITransactionConsumerService _consumerService;

            /// <summary>
            /// Initializes a new instance of the <see cref="Updated"/> class.
            /// </summary>
            /// <param name="sagaBusContext">The SAGA and service bus context.</param>
            /// <param name="consumerService">The service handling the actual update of the transaction to the collection.</param>
            public Updated(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, ITransactionConsumerService consumerService) : base(sagaBusContext)
            {
                _consumerService = consumerService;
            }

            /// <summary>
            /// Performs the logic for consuming one event. Override and implement this method to consume one event received from the service bus.
            /// </summary>
            /// <param name="context">The message received from the service bus with attachments.</param>
            /// <returns></returns>
            public override Task<Domain.Transactions.ITransaction> Consume(MassTransit.ConsumeContext<TransactionEvent.Updated> context)
            {
                // Uses the same upsert as Created, so an update that arrives before its create
                // still produces the transaction locally.
                return Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
            }
        }

        /// <summary>
        /// Base class for message consumers handling transaction 'Deleted' events.
        /// </summary>
        public class Deleted : MessageConsumerBase<TransactionEvent.Deleted, bool>
        {
            private readonly ITransactionConsumerService _consumerService;

            /// <summary>
            /// Initializes a new instance of the <see cref="Deleted"/> class.
            /// </summary>
            /// <param name="sagaBusContext">The SAGA and service bus context.</param>
            /// <param name="consumerService">The service handling the actual removal of the transaction from the collection.</param>
            public Deleted(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, ITransactionConsumerService consumerService) : base(sagaBusContext)
            {
                _consumerService = consumerService;
            }

            /// <summary>
            /// Performs the logic for consuming one event. Override and implement this method to consume one event received from the service bus.
            /// </summary>
            /// <param name="context">The message received from the service bus with attachments.</param>
            /// <returns></returns>
            public override Task<bool> Consume(MassTransit.ConsumeContext<TransactionEvent.Deleted> context)
            {
                // Only the Id of the message is used; the result is a bool from the consumer
                // service rather than the removed transaction.
                return Consume(context, ctx => _consumerService.RemoveAsync(ctx.Message.Id, ctx.CancellationToken));
            }
        }

        /// <summary>
        /// Base class for message consumers handling transaction bulk 'Created' events.
        /// </summary>
        public class BulkCreated : MessageConsumerBase<TransactionEvent.BulkCreated<TransactionEvent.Created>, (IEnumerable<Domain.Transactions.ITransaction> added, IEnumerable<Domain.Transactions.ITransaction> updated)>
        {
            private readonly ITransactionConsumerService _consumerService;

            /// <summary>
            /// Initializes a new instance of the <see cref="BulkCreated"/> class.
            /// </summary>
            /// <param name="sagaBusContext">The SAGA and service bus context.</param>
            /// <param name="consumerService">The service handling the actual addition of the range of transactions to the collection.</param>
            public BulkCreated(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, ITransactionConsumerService consumerService) : base(sagaBusContext)
            {
                _consumerService = consumerService;
            }

            /// <summary>
            /// Performs the logic for consuming one event. Override and implement this method to consume one event received from the service bus.
            /// </summary>
            /// <param name="context">The message received from the service bus with attachments.</param>
            /// <returns></returns>
            public override Task<(IEnumerable<Domain.Transactions.ITransaction> added, IEnumerable<Domain.Transactions.ITransaction> updated)> Consume(MassTransit.ConsumeContext<TransactionEvent.BulkCreated<TransactionEvent.Created>> context)
            {
                // Both the batch message type and its item type are passed explicitly so the
                // service can read the Data list of the batch; an empty Data list passes through
                // to the service unchanged.
                return Consume(context, ctx => _consumerService.AddOrUpdateRangeAsync<TransactionEvent.BulkCreated<TransactionEvent.Created>, TransactionEvent.Created>(ctx.Message, ctx.CancellationToken));
            }
        }

        /// <summary>
        /// Base class for message consumers handling transaction bulk 'Updated' events.
        /// </summary>
        public class BulkUpdated : MessageConsumerBase<TransactionEvent.BulkUpdated<TransactionEvent.Updated>, (IEnumerable<Domain.Transactions.ITransaction> added, IEnumerable<Domain.Transactions.ITransaction> updated)>
        {
            private readonly ITransactionConsumerService _consumerService;

            /// <summary>
            /// Initializes a new instance of the <see cref="BulkUpdated"/> class.
            /// </summary>
            /// <param name="sagaBusContext">The SAGA and service bus context.</param>
            /// <param name="consumerService">The service handling the actual update of the range of transactions to the collection.</param>
            public BulkUpdated(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, ITransactionConsumerService consumerService) : base(sagaBusContext)
            {
                _consumerService = consumerService;
            }

            /// <summary>
            /// Performs the logic for consuming one event. Override and implement this method to consume one event received from the service bus.
            /// </summary>
            /// <param name="context">The message received from the service bus with attachments.</param>
            /// <returns></returns>
            public override Task<(IEnumerable<Domain.Transactions.ITransaction> added, IEnumerable<Domain.Transactions.ITransaction> updated)> Consume(MassTransit.ConsumeContext<TransactionEvent.BulkUpdated<TransactionEvent.Updated>> context)
            {
                // Bulk updates also go through the range upsert, so items missing locally are
                // added and reported in the added part of the tuple.
                return Consume(context, ctx => _consumerService.AddOrUpdateRangeAsync<TransactionEvent.BulkUpdated<TransactionEvent.Updated>, TransactionEvent.Updated>(ctx.Message, ctx.CancellationToken));
            }
        }

        /// <summary>
        /// Base class for message consumers handling transaction bulk 'Deleted' events.
        /// </summary>
        public class BulkDeleted : MessageConsumerBase<TransactionEvent.BulkDeleted<TransactionEvent.Deleted>, bool>
        {
            private readonly ITransactionConsumerService _consumerService;

            /// <summary>
            /// Initializes a new instance of the <see cref="BulkDeleted"/> class.
            /// </summary>
            /// <param name="sagaBusContext">The SAGA and service bus context.</param>
            /// <param name="consumerService">The service handling the actual removal of the range of transactions from the collection.</param>
            public BulkDeleted(dalrimex.Bus.Saga.Services.SagaBusContext sagaBusContext, ITransactionConsumerService consumerService) : base(sagaBusContext)
            {
                _consumerService = consumerService;
            }

            /// <summary>
            /// Performs the logic for consuming one event. Override and implement this method to consume one event received from the service bus.
            /// </summary>
            /// <param name="context">The message received from the service bus with attachments.</param>
            /// <returns></returns>
            public override Task<bool> Consume(MassTransit.ConsumeContext<TransactionEvent.BulkDeleted<TransactionEvent.Deleted>> context)
            {
                // Projects the batch to its Ids only; duplicate Ids in Data are passed on as they
                // are, and the projection is lazy, so it is enumerated inside the service.
                return Consume(context, ctx => _consumerService.RemoveRangeAsync(ctx.Message.Data.Select(x => x.Id), ctx.CancellationToken));
            }
        }
    }
}
