/*
 * Keeps a local copy of license data in step with license events received through MassTransit. The
 * static outer class only groups six consumers, one for each single or bulk create, update and
 * delete event. Each consumer gets a SagaBusContext for its base class and an
 * ILicenseConsumerService from its constructor. Its Consume override hands base.Consume a delegate
 * that calls the service with the message and the context's cancellation token. Create and update
 * events, single or bulk, go to the same add-or-update service calls, while delete events give the
 * service only license ids.
 */
using dalrimex.Bus.Replication;
using dalrimex.Bus.Saga.Services;
using dalrimex.Core;
using dalrimex.Licensing.Core.Domain.Licenses;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Replication.Licenses;

/// <summary>
/// The class is static and is never instantiated; all behaviour sits in the nested consumer
/// classes.
/// </summary>
public static class LicenseEventConsumerBase
{
    /// <summary>
    /// <see cref="Created"/> event handler for the local copies of a license.
    /// </summary>
    public class Created : MessageConsumerBase<LicenseEvent.Created, ILicense>
    {
        /// <summary>
        /// Set once by the constructor and read only inside the delegate given to base.Consume.
        /// </summary>
        private readonly ILicenseConsumerService _consumerService;

        public Created(SagaBusContext sagaBusContext,
                       ILicenseConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<ILicense> Consume(ConsumeContext<LicenseEvent.Created> context)
        {
            // Calls AddOrUpdateAsync, the same call Updated makes, so a create and an update for
            // one license take one code path. Passing ctx.CancellationToken lets the service stop
            // when the consume is cancelled.
            return base.Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
        }
    }

    /// <summary>
    /// <see cref="Updated"/> event handler for the local copies of a license.
    /// </summary>
    public class Updated : MessageConsumerBase<LicenseEvent.Updated, ILicense>
    {
        private readonly ILicenseConsumerService _consumerService;

        public Updated(SagaBusContext sagaBusContext,
                       ILicenseConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<ILicense> Consume(ConsumeContext<LicenseEvent.Updated> context)
        {
            // Makes the same service call as Created; only the message type differs, and that type
            // argument of MessageConsumerBase is what keeps the two events in separate consumers.
            return base.Consume(context, ctx => _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken));
        }
    }

    /// <summary>
    /// <see cref="Deleted"/> event handler for the local copies of a license.
    /// </summary>
    public class Deleted : MessageConsumerBase<LicenseEvent.Deleted, bool>
    {
        private readonly ILicenseConsumerService _consumerService;

        public Deleted(SagaBusContext sagaBusContext,
                       ILicenseConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<bool> Consume(ConsumeContext<LicenseEvent.Deleted> context)
        {
            // Only the Id reaches the service and the rest of the Deleted message is ignored; the
            // bool result comes straight from RemoveAsync.
            return base.Consume(context, ctx => _consumerService.RemoveAsync(ctx.Message.Id, ctx.CancellationToken));
        }
    }

    /// <summary>
    /// Bulk <see cref="BulkCreated{TMessage}"/> event handler for the local copies of a license.
    /// </summary>
    public class BulkCreated : MessageConsumerBase<LicenseEvent.BulkCreated<LicenseEvent.Created>,
                                                   (IEnumerable<ILicense> Added, IEnumerable<ILicense> Updated)>
    {
        private readonly ILicenseConsumerService _consumerService;

        public BulkCreated(SagaBusContext sagaBusContext,
                           ILicenseConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<(IEnumerable<ILicense> Added, IEnumerable<ILicense> Updated)> Consume(ConsumeContext<LicenseEvent.BulkCreated<LicenseEvent.Created>> context)
        {
            // Both generic arguments are given explicitly: the bulk envelope type and the Created
            // item type it carries. The returned tuple keeps the licenses reported as Added apart
            // from those reported as Updated.
            return base.Consume(context, ctx => _consumerService.AddOrUpdateRangeAsync<LicenseEvent.BulkCreated<LicenseEvent.Created>, LicenseEvent.Created>(ctx.Message, ctx.CancellationToken));
        }
    }

    /// <summary>
    /// Bulk <see cref="BulkUpdated{TMessage}"/> event handler for the local copies of a license.
    /// </summary>
    public class BulkUpdated : MessageConsumerBase<LicenseEvent.BulkUpdated<LicenseEvent.Updated>,
                                                   (IEnumerable<ILicense> Added, IEnumerable<ILicense> Updated)>
    {
        private readonly ILicenseConsumerService _consumerService;

        public BulkUpdated(SagaBusContext sagaBusContext,
                           ILicenseConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<(IEnumerable<ILicense> Added, IEnumerable<ILicense> Updated)> Consume(ConsumeContext<LicenseEvent.BulkUpdated<LicenseEvent.Updated>> context)
        {
            // Mirrors BulkCreated with the Updated envelope and item types and returns the same
            // Added/Updated tuple shape.
            return base.Consume(context, ctx => _consumerService.AddOrUpdateRangeAsync<LicenseEvent.BulkUpdated<LicenseEvent.Updated>, LicenseEvent.Updated>(ctx.Message, ctx.CancellationToken));
        }
    }

    /// <summary>
    /// Bulk <see cref="BulkDeleted{TMessage}"/> event handler for the local copies of a license.
    /// </summary>
    public class BulkDeleted : MessageConsumerBase<LicenseEvent.BulkDeleted<LicenseEvent.Deleted>, bool>
    {
        private readonly ILicenseConsumerService _consumerService;

        public BulkDeleted(SagaBusContext sagaBusContext,
                           ILicenseConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }

        public override Task<bool> Consume(ConsumeContext<LicenseEvent.BulkDeleted<LicenseEvent.Deleted>> context)
        {
            // Select is deferred, so ids are read from Data only as RemoveRangeAsync enumerates
            // them. An empty Data gives an empty id sequence, and duplicate ids are passed on as
            // they are.
            return base.Consume(context, ctx => _consumerService.RemoveRangeAsync(ctx.Message.Data.Select(x => x.Id), ctx.CancellationToken));
        }
    }
}
