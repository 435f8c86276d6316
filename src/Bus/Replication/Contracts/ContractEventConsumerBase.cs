/*
 * Replicated contract events arriving over MassTransit are handled by six nested consumers, one
 * for each of created, updated and deleted, singly and in bulk. Each consumer keeps the injected
 * IContractConsumerService. In Consume, it hands the MassTransit context to the inherited
 * MessageConsumerBase.Consume together with a lambda. That lambda calls one service method with
 * the message and the context's cancellation token. Created and updated events reach the same
 * service method, so any difference in how they are handled has to come from the service.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Bus.Replication;
using dalrimex.Bus.Saga.Services;
using dalrimex.Licensing.Core.Domain.Contracts;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Replication.Contracts;

/// <summary>
/// The static class has no members of its own and only groups the consumer classes under one name.
/// </summary>
public static class ContractEventConsumerBase
{
    public class Created : MessageConsumerBase<ContractEvent.Created, IContract>
    {
        private readonly IContractConsumerService _consumerService;

        public Created(SagaBusContext sagaBusContext, IContractConsumerService consumerService) : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<IContract> Consume(ConsumeContext<ContractEvent.Created> context)
        {
            // The message itself is passed as the contract, which compiles only because
            // ContractEvent.Created satisfies the IContract constraint of AddOrUpdateAsync; the
            // IContract it yields becomes this consumer's result.
            return base.Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
        }
    }

    public class Updated : MessageConsumerBase<ContractEvent.Updated, IContract>
    {
        private readonly IContractConsumerService _consumerService;

        public Updated(SagaBusContext sagaBusContext, IContractConsumerService consumerService) : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<IContract> Consume(ConsumeContext<ContractEvent.Updated> context)
        {
            // Updated events go through the same AddOrUpdateAsync call as Created ones.
            return base.Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
        }
    }

    public class Deleted : MessageConsumerBase<ContractEvent.Deleted, bool>
    {
        private readonly IContractConsumerService _consumerService;

        public Deleted(SagaBusContext sagaBusContext, IContractConsumerService consumerService) : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<bool> Consume(ConsumeContext<ContractEvent.Deleted> context)
        {
            // Only the message's Id reaches the service, and the bool from RemoveAsync becomes the
            // consumer's result.
            return base.Consume(context, ctx => _consumerService.RemoveAsync(ctx.Message.Id, ctx.CancellationToken));
        }
    }

    public class BulkCreated : MessageConsumerBase<ContractEvent.BulkCreated<ContractEvent.Created>, (IEnumerable<IContract>, IEnumerable<IContract>)>
    {
        private readonly IContractConsumerService _consumerService;

        public BulkCreated(SagaBusContext sagaBusContext, IContractConsumerService consumerService) : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<(IEnumerable<IContract>, IEnumerable<IContract>)> Consume(ConsumeContext<ContractEvent.BulkCreated<ContractEvent.Created>> context)
        {
            // Both type arguments are written out because TData appears only in a constraint and
            // cannot be inferred; the bulk message must implement IDataMessage of
            // ContractEvent.Created.
            return base.Consume(context,ctx => _consumerService.AddOrUpdateRangeAsync<ContractEvent.BulkCreated<ContractEvent.Created>, ContractEvent.Created>(ctx.Message, ctx.CancellationToken));
        }
    }

    public class BulkUpdated : MessageConsumerBase<ContractEvent.BulkUpdated<ContractEvent.Updated>, (IEnumerable<IContract>, IEnumerable<IContract>)>
    {
        private readonly IContractConsumerService _consumerService;

        public BulkUpdated(SagaBusContext sagaBusContext, IContractConsumerService consumerService) : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<(IEnumerable<IContract>, IEnumerable<IContract>)> Consume(ConsumeContext<ContractEvent.BulkUpdated<ContractEvent.Updated>> context)
        {
            return base.Consume(context,ctx => _consumerService.AddOrUpdateRangeAsync<ContractEvent.BulkUpdated<ContractEvent.Updated>, ContractEvent.Updated>(ctx.Message, ctx.CancellationToken));
        }
    }

    public class BulkDeleted : MessageConsumerBase<ContractEvent.BulkDeleted<ContractEvent.Deleted>, bool>
    {
        private readonly IContractConsumerService _consumerService;

        public BulkDeleted(SagaBusContext sagaBusContext, IContractConsumerService consumerService) : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<bool> Consume(ConsumeContext<ContractEvent.BulkDeleted<ContractEvent.Deleted>> context)
        {
            // The ids are projected lazily from Data, so the sequence is evaluated only when
            // RemoveRangeAsync enumerates it; an empty Data yields an empty id sequence.
            return base.Consume(context, ctx => _consumerService.RemoveRangeAsync(ctx.Message.Data.Select(x => x.Id), ctx.CancellationToken));
        }
    }
}
