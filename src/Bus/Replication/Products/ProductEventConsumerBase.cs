/*
 * Holds the MassTransit consumers for product replication messages. Each of the six nested classes
 * takes a SagaBusContext for its base class and an IProductConsumerService. In Consume, each one
 * hands the incoming context and a delegate to MessageConsumerBase.Consume. The delegate calls the
 * service with data from the message and the context's cancellation token. The result type of each
 * consumer matches the service call it makes: a product, a bool, or a tuple of created and updated
 * products.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using dalrimex.Bus.Replication;
using dalrimex.Bus.Saga.Services;
using dalrimex.Licensing.Core.Domain.Products;

using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Replication.Products;

public static class ProductEventConsumerBase
{
    public class Created : MessageConsumerBase<ProductEvent.Created, IProduct>
    {
        private readonly IProductConsumerService _consumerService;


        public Created(SagaBusContext sagaBusContext, IProductConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        /// <summary>
        /// The whole message is passed to AddOrUpdateAsync, not just its id, and the IProduct it
        /// returns becomes the consumer's result.
        /// </summary>
        public override Task<IProduct> Consume(ConsumeContext<ProductEvent.Created> context)
        {
            return base.Consume(context, ctx =>
            {
                return _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken);
            });
        }
    }

    public class Updated : MessageConsumerBase<ProductEvent.Updated, IProduct>
    {
        private readonly IProductConsumerService _consumerService;


        public Updated(SagaBusContext sagaBusContext, IProductConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        /// <summary>
        /// This is the same call Created makes, so here the two events differ only in their message
        /// type.
        /// </summary>
        public override Task<IProduct> Consume(ConsumeContext<ProductEvent.Updated> context)
        {
            return base.Consume(context, ctx =>
            {
                return _consumerService.AddOrUpdateAsync(ctx.Message, ctx.CancellationToken);
            });
        }
    }

    public class Deleted : MessageConsumerBase<ProductEvent.Deleted, bool>
    {
        private readonly IProductConsumerService _consumerService;


        public Deleted(SagaBusContext sagaBusContext, IProductConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        /// <summary>
        /// Only the message Id goes to RemoveAsync, which supplies the bool result.
        /// </summary>
        public override Task<bool> Consume(ConsumeContext<ProductEvent.Deleted> context)
        {
            return base.Consume(context, ctx =>
            {
                return _consumerService.RemoveAsync(ctx.Message.Id, ctx.CancellationToken);
            });
        }
    }

    /// <summary>
    /// The result tuple keeps the products returned by the range call in two sequences, one named
    /// Created and one named Updated.
    /// </summary>
    public class BulkCreated : MessageConsumerBase<ProductEvent.BulkCreated<ProductEvent.Created>, (IEnumerable<IProduct> Created, IEnumerable<IProduct> Updated)>
    {
        private readonly IProductConsumerService _consumerService;


        public BulkCreated(SagaBusContext sagaBusContext, IProductConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        public override Task<(IEnumerable<IProduct> Created, IEnumerable<IProduct> Updated)> Consume(ConsumeContext<ProductEvent.BulkCreated<ProductEvent.Created>> context)
        {
            return base.Consume(context, ctx =>
            {
                // The explicit type arguments give both the bulk message type and its item type,
                // because the service is called with the whole bulk message.
                return _consumerService.AddOrUpdateRangeAsync<ProductEvent.BulkCreated<ProductEvent.Created>, ProductEvent.Created>(ctx.Message, ctx.CancellationToken);
            });
        }
    }

    public class BulkUpdated : MessageConsumerBase<ProductEvent.BulkUpdated<ProductEvent.Updated>, (IEnumerable<IProduct> Created, IEnumerable<IProduct> Updated)>
    {
        private readonly IProductConsumerService _consumerService;


        public BulkUpdated(SagaBusContext sagaBusContext, IProductConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        public override Task<(IEnumerable<IProduct> Created, IEnumerable<IProduct> Updated)> Consume(ConsumeContext<ProductEvent.BulkUpdated<ProductEvent.Updated>> context)
        {
            return base.Consume(context, ctx =>
            {
                // Updated items go through the same range call as created items, with only the
                // type arguments changed.
                return _consumerService.AddOrUpdateRangeAsync<ProductEvent.BulkUpdated<ProductEvent.Updated>, ProductEvent.Updated>(ctx.Message, ctx.CancellationToken);
            });
        }
    }

    public class BulkDeleted : MessageConsumerBase<ProductEvent.BulkDeleted<ProductEvent.Deleted>, bool>
    {
        private readonly IProductConsumerService _consumerService;


        public BulkDeleted(SagaBusContext sagaBusContext, IProductConsumerService consumerService)
            : base(sagaBusContext)
        {
            _consumerService = consumerService;
        }


        /// <summary>
        /// Unlike the other bulk consumers, this one passes ids rather than the message itself.
        /// </summary>
        public override Task<bool> Consume(ConsumeContext<ProductEvent.BulkDeleted<ProductEvent.Deleted>> context)
        {
            return base.Consume(context, ctx =>
            {
                // Select is lazy, so the ids are produced only when RemoveRangeAsync enumerates
                // them. For example, Data with three items yields three ids, and an empty Data
                // yields an empty sequence.
                return _consumerService.RemoveRangeAsync(ctx.Message.Data.Select(x => x.Id), ctx.CancellationToken);
            });
        }
    }
}
