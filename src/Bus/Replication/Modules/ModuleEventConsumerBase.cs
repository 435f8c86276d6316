/*
 * Applies module events from the bus through IModuleConsumerService, with one MassTransit consumer
 * for each of single and bulk create, update and delete. Each consumer gets a SagaBusContext,
 * which it hands to MessageConsumerBase, and the service, which it keeps in a field. Its Consume
 * override passes base.Consume a lambda that calls the service with the message and that context's
 * cancellation token. The base result type differs by consumer: IModule for single upserts, a
 * created/updated tuple for bulk upserts, and bool for deletes.
 */
using dalrimex.Bus.Replication;
using dalrimex.Bus.Saga.Services;
using dalrimex.Licensing.Core.Domain.Modules;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Replication.Modules;

/// <summary>
/// Only a container that groups the nested consumer types; it declares no fields or state of its
/// own.
/// </summary>
public static class ModuleEventConsumerBase
{
    public class
        Created : MessageConsumerBase<ModuleEvent.Created, IModule>
    {
        /// <summary>
        /// The service that changes modules; every consumer here gets the same dependency from its
        /// constructor and only uses it inside the lambda.
        /// </summary>
        private readonly IModuleConsumerService _consumerService;

        public Created(SagaBusContext sagaBusContext,
            IModuleConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        /// <summary>
        /// The lambda reads the message and token from the ctx that base.Consume passes in, not
        /// from the outer context variable.
        /// </summary>
        public override Task<IModule?> Consume(
            ConsumeContext<ModuleEvent.Created> context)
        {
            // Created and Updated call the same AddOrUpdateAsync and differ only in the generic
            // argument that names the event type, so a create is handled as an upsert.
            return base.Consume(context,
                ctx => _consumerService.AddOrUpdateAsync<ModuleEvent.Created>(
                    ctx.Message,
                    ctx.CancellationToken));
        }
    }

    public class
        Updated : MessageConsumerBase<ModuleEvent.Updated, IModule>
    {
        private readonly IModuleConsumerService _consumerService;

        public Updated(SagaBusContext sagaBusContext,
            IModuleConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        public override Task<IModule?> Consume(
            ConsumeContext<ModuleEvent.Updated> context)
        {
            // Same call as in Created; only the type argument changes to ModuleEvent.Updated.
            return base.Consume(context,
                ctx => _consumerService.AddOrUpdateAsync<ModuleEvent.Updated>(
                    ctx.Message,
                    ctx.CancellationToken));
        }
    }


    public class Deleted : MessageConsumerBase<ModuleEvent.Deleted, bool>
    {
        private readonly IModuleConsumerService _consumerService;

        public Deleted(SagaBusContext sagaBusContext,
            IModuleConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<bool> Consume(
            ConsumeContext<ModuleEvent.Deleted> context)
        {
            // Only the Id of the message reaches the service; no other field of the Deleted
            // payload is read here.
            return base.Consume(context,
                ctx => _consumerService.RemoveAsync(ctx.Message.Id,
                    ctx.CancellationToken));
        }
    }

    /// <summary>
    /// The result tuple keeps the created and updated modules apart, so callers can tell which
    /// were inserted and which already existed.
    /// </summary>
    public class
        BulkCreated : MessageConsumerBase<ModuleEvent.BulkCreated<ModuleEvent.Created>,
            (IEnumerable<IModule> created, IEnumerable<IModule> updated)>
    {
        private readonly IModuleConsumerService _consumerService;

        public BulkCreated(SagaBusContext sagaBusContext,
            IModuleConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        public override Task<(IEnumerable<IModule> created,
                IEnumerable<IModule> updated)>
            Consume(ConsumeContext<ModuleEvent.BulkCreated<ModuleEvent.Created>> context)
        {
            // The first type argument is the bulk envelope and the second is its element type,
            // which lets the service go through the envelope's items.
            return base.Consume(context,
                ctx => _consumerService
                    .AddOrUpdateRangeAsync<ModuleEvent.BulkCreated<ModuleEvent.Created>,
                        ModuleEvent.Created>(ctx.Message, ctx.CancellationToken));
        }
    }

    public class
        BulkUpdated : MessageConsumerBase<ModuleEvent.BulkUpdated<ModuleEvent.Updated>,
            (IEnumerable<IModule> created, IEnumerable<IModule> updated)>
    {
        private readonly IModuleConsumerService _consumerService;

        public BulkUpdated(SagaBusContext sagaBusContext,
            IModuleConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        public override Task<(IEnumerable<IModule> created,
                IEnumerable<IModule> updated)>
            Consume(ConsumeContext<ModuleEvent.BulkUpdated<ModuleEvent.Updated>> context)
        {
            // Bulk updates also use AddOrUpdateRangeAsync, so the result has the same created and
            // updated shape as BulkCreated.
            return base.Consume(context,
                ctx => _consumerService
                    .AddOrUpdateRangeAsync<ModuleEvent.BulkUpdated<ModuleEvent.Updated>,
                        ModuleEvent.Updated>(ctx.Message, ctx.CancellationToken));
        }
    }

    public class
        BulkDeleted : MessageConsumerBase<ModuleEvent.BulkDeleted<ModuleEvent.Deleted>, bool>
    {
        private readonly IModuleConsumerService _consumerService;

        public BulkDeleted(SagaBusContext sagaBusContext,
            IModuleConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<bool> Consume(
            ConsumeContext<ModuleEvent.BulkDeleted<ModuleEvent.Deleted>> context)
        {
            // Select is deferred, so the ids are read from Data only when RemoveRangeAsync
            // enumerates the sequence; an empty Data yields an empty id sequence.
            return base.Consume(context,
                ctx => _consumerService.RemoveRangeAsync(
                        ctx.Message.Data
                            .Select(x => x.Id),
                    ctx.CancellationToken));
        }
    }
}
