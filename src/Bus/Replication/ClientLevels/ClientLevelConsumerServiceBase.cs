/*
 * Applies replicated client level messages to the database through EF Core. Each method looks rows
 * up by id, then inserts, updates or deletes them and saves. AutoMapper copies message fields
 * either into a new TClientLevel or onto the tracked row, so an update changes the existing entity
 * in place. The methods share only the injected context and mapper, so each SaveChangesAsync also
 * writes any other pending changes that context tracks.
 */
using Ardalis.Specification.EntityFrameworkCore;
using AutoMapper;
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.ClientLevels;
using dalrimex.Licensing.Core.Domain.ClientLevels.Specifications;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Replication.ClientLevels;

public class ClientLevelConsumerServiceBase<TClientLevel> : IClientLevelConsumerService
    where TClientLevel : class, IClientLevel
{
    protected readonly DbContext DbContext;
    protected readonly IMapper Mapper;

    public ClientLevelConsumerServiceBase(DbContext dbContext, IMapper mapper)
    {
        DbContext = dbContext;
        Mapper = mapper;
    }

    public virtual async Task<IClientLevel> AddOrUpdateAsync<TMessage>
        (TMessage message, CancellationToken cancellationToken) where TMessage : IClientLevel
    {
        var entityToUpdate = await DbContext.Set<TClientLevel>()
            .WithSpecification(new ClientLevelByIdSpec(message.Id))
            .FirstOrDefaultAsync(cancellationToken: cancellationToken);

        // A missing id means the record is new, so it is mapped into a fresh entity and added.
        // Otherwise the mapper overwrites the tracked entity, and change tracking turns that into
        // an update on save.
        if (entityToUpdate == null)
        {
            entityToUpdate = Mapper.Map<TClientLevel>(message);
            await DbContext.AddAsync(entityToUpdate, cancellationToken);
        }
        else
        {
            Mapper.Map(message, entityToUpdate);
        }

        await DbContext.SaveChangesAsync(cancellationToken);

        return entityToUpdate;
    }

    public virtual async Task<(IEnumerable<IClientLevel>, IEnumerable<IClientLevel>)>
        AddOrUpdateRangeAsync<TMessage, TData>
        (TMessage message, CancellationToken cancellationToken)
        where TMessage : IDataMessage<TData> where TData : IClientLevel
    {
        // Loads every stored row whose id appears in the message in one query, so the later
        // lookups run in memory.
        var dbEntities = await DbContext.Set<TClientLevel>()
            .Where(x => message.Data.Select(x => x.Id).Contains(x.Id))
            .ToListAsync(cancellationToken);

        // Messages with no stored row are new: for ids A and B with only A stored, B is added and
        // A is updated.
        var entitiesToAdd = message.Data.Where(x => !dbEntities.Exists(y => x.Id == y.Id));

        var entities = Mapper.Map<IEnumerable<TClientLevel>>(entitiesToAdd);

        var entitiesToUpdate = new List<TClientLevel>();

        foreach (TData entityToUpdate in message.Data.Except(entitiesToAdd))
        {
            // First cannot fail here, since every item outside entitiesToAdd has a stored row with
            // its id.
            var dbEntity = dbEntities.First(s => s.Id == entityToUpdate.Id);
            Mapper.Map(entityToUpdate, dbEntity);
            entitiesToUpdate.Add(dbEntity);
        }

        await DbContext.AddRangeAsync(entities, cancellationToken);

        await DbContext.SaveChangesAsync(cancellationToken);

        // Returns the added entities first, then the updated ones.
        return (entities, entitiesToUpdate);
    }

    public virtual async Task<bool> RemoveAsync
        (Guid id, CancellationToken cancellationToken)
    {
        var entityToDelete = await DbContext.Set<TClientLevel>()
            .WithSpecification(new ClientLevelByIdSpec(id))
            .FirstOrDefaultAsync(cancellationToken: cancellationToken);

        // A missing id is not an error: nothing is saved and the result is still true.
        if (entityToDelete != null)
        {
            DbContext.Remove(entityToDelete);

            await DbContext.SaveChangesAsync(cancellationToken);
        }

        return true;
    }

    public virtual async Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids,
        CancellationToken cancellationToken)
    {
        var entitiesToDelete = await DbContext.Set<TClientLevel>()
            .WithSpecification(new ClientLevelByIdSpec(ids))
            .ToListAsync(cancellationToken);

        // With no matching rows this removes nothing, but SaveChangesAsync is still called.
        DbContext.RemoveRange(entitiesToDelete);

        await DbContext.SaveChangesAsync(cancellationToken);

        return true;
    }
}
