/*
 * Applies replicated license messages to an Entity Framework Core context by inserting, updating
 * or deleting license entities of one type, matched by id, one at a time or in batches. Each
 * method first loads the existing rows, then uses AutoMapper either to copy a message onto a
 * tracked entity or to build a new one, and saves changes before it returns. Subclasses get the
 * shared context and mapper and can override any of the virtual methods.
 */
using Ardalis.Specification.EntityFrameworkCore;
using AutoMapper;
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Licenses;
using dalrimex.Licensing.Core.Domain.Licenses.Specifications;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Replication.Licenses
{
    public class LicenseConsumerServiceBase<TLicense> : ILicenseConsumerService
        where TLicense : class, ILicense
    {
        protected readonly DbContext DbContext;
        protected readonly IMapper Mapper;

        public LicenseConsumerServiceBase(
            DbContext dbContext,
            IMapper mapper
        )
        {
            DbContext = dbContext;
            Mapper = mapper;
        }

        public virtual async Task<ILicense> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken)
            where TMessage : ILicense
        {
            var entity = await DbContext.Set<TLicense>()
                .WithSpecification(new LicenseByIdSpec(message.Id))
                .FirstOrDefaultAsync(cancellationToken);

            // When a row with the message id exists, mapping onto the tracked entity lets change
            // tracking produce an update; otherwise a new entity is built from the message and
            // added.
            if (entity is not null)
                Mapper.Map(message, entity);
            else
            {
                entity = Mapper.Map<TLicense>(message);
                await DbContext.AddAsync(entity, cancellationToken);
            }

            await DbContext.SaveChangesAsync(cancellationToken);

            return entity;
        }

        public virtual async Task<(IEnumerable<ILicense>, IEnumerable<ILicense>)>
            AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken)
            where TMessage : IDataMessage<TData>
            where TData : ILicense
        {
            // A single query loads every stored row whose id appears in the batch, and ids that
            // are not found become inserts.
            var dbEntities = await DbContext.Set<TLicense>()
                .Where(x => message.Data.Select(x => x.Id).Contains(x.Id))
                .ToListAsync(cancellationToken);

            var toCreate = message.Data.Where(x => !dbEntities.Exists(y => x.Id == y.Id));
            var created = Mapper.Map<IEnumerable<TLicense>>(toCreate);

            // toCreate is a deferred query, so it is evaluated again here against the same loaded
            // list.
            var toUpdate = message.Data.Except(toCreate);
            var updated = new List<TLicense>();
            foreach (var entityToUpdate in toUpdate)
            {
                // First finds a match here because every item left in toUpdate matched a loaded
                // row by id.
                var mapTo = dbEntities.First(s => s.Id == entityToUpdate.Id);
                Mapper.Map(entityToUpdate, mapTo);
                updated.Add(mapTo);
            }

            await DbContext.AddRangeAsync(created, cancellationToken);
            await DbContext.SaveChangesAsync(cancellationToken);

            return (created, updated);
        }

        public virtual async Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken)
        {
            var entityToRemove = await DbContext.Set<TLicense>()
                .WithSpecification(new LicenseByIdSpec(id))
                .FirstOrDefaultAsync(cancellationToken);
            if (entityToRemove is not null)
            {
                DbContext.Remove(entityToRemove);
                await DbContext.SaveChangesAsync(cancellationToken);
            }

            // Returns true whether or not a row was found, so a missing id counts as already
            // removed.
            return true;
        }

        public virtual async Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken)
        {
            var queriedEntities = await DbContext.Set<TLicense>()
                .WithSpecification(new LicenseByIdSpec(ids))
                .ToListAsync(cancellationToken);

            // Ids with no stored row are skipped, and SaveChanges still runs when nothing was
            // found.
            DbContext.RemoveRange(queriedEntities);
            await DbContext.SaveChangesAsync(cancellationToken);

            return true;
        }
    }
}
