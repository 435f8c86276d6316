/*
 * Copies product records from bus messages into an Entity Framework Core context for one product
 * entity type. Each method first loads the stored rows by id, then inserts new entities mapped
 * from the message, updates tracked entities in place through AutoMapper, or removes them. Each
 * call commits its changes with a single SaveChangesAsync.
 */
using Ardalis.Specification.EntityFrameworkCore;
using AutoMapper;
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Products;
using dalrimex.Licensing.Core.Domain.Products.Specifications;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Replication.Products
{
    public class ProductConsumerServiceBase<TProduct> : IProductConsumerService
        where TProduct : class, IProduct
    {
        protected readonly DbContext DbContext;
        protected readonly IMapper Mapper;

        public ProductConsumerServiceBase(DbContext dbContext, IMapper mapper)
        {
            DbContext = dbContext;
            Mapper = mapper;
        }

        public virtual async Task<IProduct> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken)
            where TMessage : IProduct
        {
            // The message Id decides the path: no stored row means insert, a found row is updated,
            // so replaying the same message leaves one row.
            var entity = await DbContext.Set<TProduct>()
                .WithSpecification(new ProductByIdSpec(message.Id))
                .FirstOrDefaultAsync(cancellationToken);

            if (entity == null)
            {
                entity = Mapper.Map<TProduct>(message);
                await DbContext.AddAsync(entity, cancellationToken);
            }
            else
            {
                // Mapping onto the tracked entity lets change tracking detect the modified
                // properties, so no explicit Update call is needed.
                Mapper.Map<TMessage, IProduct>(message, entity);
            }
            
            await DbContext.SaveChangesAsync(cancellationToken);

            return entity;
        }

        public virtual async Task<(IEnumerable<IProduct>, IEnumerable<IProduct>)> AddOrUpdateRangeAsync<TMessage, TData>
            (TMessage message, CancellationToken cancellationToken)
            where TMessage : IDataMessage<TData>
            where TData : IProduct
        {
            // Loads every stored row whose Id appears in the batch in one query.
            var dbEntities = await DbContext.Set<TProduct>()
                .Where(x => message.Data.Select(x => x.Id).Contains(x.Id))
                .ToListAsync(cancellationToken);

            // Example: batch ids A, B, C with only B stored gives A and C as new entities, while B
            // goes to the update loop.
            var entitiesToAdd = Mapper.Map<IEnumerable<TProduct>>(message.Data.Where(x => !dbEntities.Exists(y => x.Id == y.Id)));

            var entitiesToUpdate = new List<TProduct>();
            foreach (var entityToUpdate in message.Data.Except(message.Data.Where(x => !dbEntities.Exists(y => x.Id == y.Id))))
            {
                // First finds a match because every item left after Except has an Id among the
                // loaded rows.
                var dbEntity = dbEntities.First(s => s.Id == entityToUpdate.Id);
                Mapper.Map(entityToUpdate, dbEntity);
                entitiesToUpdate.Add(dbEntity);
            }

            await DbContext.AddRangeAsync(entitiesToAdd, cancellationToken);
            await DbContext.SaveChangesAsync(cancellationToken);
            
            return (entitiesToAdd, entitiesToUpdate);
        }


        public virtual async Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken)
        {
            var entity = await DbContext.Set<TProduct>()
                .WithSpecification(new ProductByIdSpec(id))
                .FirstOrDefaultAsync(cancellationToken);

            // An unknown id is not an error; the method returns true either way.
            if (entity != null)
            {
                DbContext.Remove(entity);
                await DbContext.SaveChangesAsync(cancellationToken);
            }

            return true;
        }


        public virtual async Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken)
        {
            var entities = await DbContext.Set<TProduct>()
                .WithSpecification(new ProductByIdSpec(ids))
                .ToListAsync(cancellationToken);

            // Ids with no stored row are skipped, and SaveChangesAsync still runs when nothing
            // matched.
            DbContext.RemoveRange(entities);
            await DbContext.SaveChangesAsync(cancellationToken);

            return true;
        }
    }
}
