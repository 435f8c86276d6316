/*
 * Replicates module records from bus messages into an Entity Framework store for one module entity
 * type. Each method looks up stored rows by Id, then inserts, updates in place through AutoMapper,
 * or deletes. Each call that changes rows saves before returning. The single and range variants
 * share the injected context and mapper.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Modules;
using dalrimex.Licensing.Core.Domain.Modules.Specifications;
using AutoMapper;
using Ardalis.Specification.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Replication.Modules;

public class ModuleConsumerServiceBase<TModule> : IModuleConsumerService
    where TModule : class, IModule
{
    protected readonly DbContext DbContext;
    protected readonly IMapper Mapper;

    public ModuleConsumerServiceBase(DbContext dbContext, IMapper mapper)
    {
        DbContext = dbContext;
        Mapper = mapper;
    }
    
    public virtual async Task<IModule> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken) where TMessage : IModule
    {
        // The query is shaped by ModuleByIdSpec for the message's Id; null means no stored row
        // exists yet.
        var entity = await DbContext.Set<TModule>().WithSpecification(new ModuleByIdSpec(message.Id)).FirstOrDefaultAsync(cancellationToken);

        if (entity is null)
        {
            entity = Mapper.Map<TModule>(message);
            await DbContext.AddAsync(entity, cancellationToken);
        }
        else
        {
            // Existing rows are updated by mapping onto the tracked instance, so the context picks
            // up the changes without an explicit Update call.
            Mapper.Map<TMessage, IModule>(message, entity);
        }

        await DbContext.SaveChangesAsync(cancellationToken);
        return entity;
    }

    public virtual async Task<(IEnumerable<IModule>, IEnumerable<IModule>)> AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken) where TMessage : IDataMessage<TData> where TData : IModule
    {
        // One query loads every stored row whose Id appears in the message data.
        var dbEntities = await DbContext.Set<TModule>().Where(x => message.Data.Select(x => x.Id).Contains(x.Id)).ToListAsync(cancellationToken);
        // This is a deferred query of the items with no loaded row. For example, data Ids A and B
        // with only B stored puts A here and B in the update loop below.
        var entitiesToBeAdded = message.Data.Where(x => !dbEntities.Exists(y => x.Id == y.Id));

        var added = Mapper.Map<IEnumerable<TModule>>(entitiesToBeAdded);
        
        var updated = new List<TModule>();
        // Removing the add set leaves items whose Id matched a loaded row, so First below finds
        // it.
        foreach (var entityToUpdate in message.Data.Except(entitiesToBeAdded))
        {
            var dbEntity = dbEntities.First(s => s.Id == entityToUpdate.Id);
            Mapper.Map<TData, TModule>(entityToUpdate, dbEntity);
            updated.Add(dbEntity);
        }

        // Only new entities are added here; updated ones are already tracked, so the single
        // SaveChanges commits both.
        await DbContext.AddRangeAsync(added, cancellationToken);
        await DbContext.SaveChangesAsync(cancellationToken);

        return (added, updated);
    }

    public virtual async Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken)
    {
        var entity = await DbContext.Set<TModule>().WithSpecification(new ModuleByIdSpec(id)).FirstOrDefaultAsync(cancellationToken);
        if (entity is not null)
        {
            DbContext.Remove(entity);
            await DbContext.SaveChangesAsync(cancellationToken);
        }
        // This returns true even when no row had the Id, so a repeated delete is not reported as
        // failure.
        return true;
    }

    public virtual async Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken)
    {
        // Ids with no stored row are skipped; if none match, SaveChanges still runs with nothing
        // to write.
        var entities = await DbContext.Set<TModule>().WithSpecification(new ModuleByIdSpec(ids)).ToListAsync(cancellationToken);
        DbContext.RemoveRange(entities);
        await DbContext.SaveChangesAsync(cancellationToken);
        return true;
    }
}
