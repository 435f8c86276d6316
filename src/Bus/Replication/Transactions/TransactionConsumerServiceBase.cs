/*
 * Replicates transaction messages into a database through one DbContext, inserting, updating or
 * deleting rows of TTransaction that are matched by message Id. Each method loads the matching
 * rows first, applies its change in the change tracker, then calls SaveChangesAsync once.
 * AutoMapper either builds new entities from messages or copies message values onto entities that
 * are already tracked.
 */
using dalrimex.Licensing.Core.Domain.Transactions;
using dalrimex.Licensing.Core.Domain.Transactions.Specifications;
using Microsoft.EntityFrameworkCore;
using Ardalis.Specification.EntityFrameworkCore;
using AutoMapper;
using dalrimex.Bus.Contracts;

namespace dalrimex.Licensing.Core.Bus.Replication.Transactions;

public class TransactionConsumerServiceBase<TTransaction> :
    ITransactionConsumerService
    where TTransaction : class, ITransaction
{
    protected readonly IMapper Mapper;
    protected readonly DbContext DbContext;

    public TransactionConsumerServiceBase(DbContext dbContext, IMapper mapper)
    {
        DbContext = dbContext;
        Mapper = mapper;
    }

    /// <inheritdoc  />
    public virtual async Task<ITransaction> AddOrUpdateAsync<TMessage>(TMessage message, CancellationToken cancellationToken)
        where TMessage : ITransaction
    {
        // Looks up the stored row by the message Id. A miss means the message is new and is
        // inserted. A hit means the message values are mapped onto the tracked entity, so the save
        // issues an update.
        var entity = await DbContext.Set<TTransaction>()
            .WithSpecification(new TransactionByIdSpec(message.Id))
            .FirstOrDefaultAsync(cancellationToken);

        if (entity is null)
        {
            entity = Mapper.Map<TTransaction>(message);
            await DbContext.AddAsync(entity, cancellationToken);
        }
        else
        {
            Mapper.Map(message, entity);
        }

        await DbContext.SaveChangesAsync(cancellationToken);
        return entity;
    }

    /// <inheritdoc  />
    public virtual async Task<(IEnumerable<ITransaction>, IEnumerable<ITransaction>)> AddOrUpdateRangeAsync<TMessage, TData>(
        TMessage message, CancellationToken cancellationToken)
        where TMessage : IDataMessage<TData>
        where TData : ITransaction
    {
        // Loads every stored row whose Id appears in the message in one query, so the split below
        // needs no further round trips.
        var dbEntities = await DbContext.Set<TTransaction>()
            .Where(x => message.Data.Select(x => x.Id).Contains(x.Id))
            .ToListAsync(cancellationToken);

        // Items with no stored row become inserts and the rest become updates. For ids A and B
        // with only B stored, A is mapped and added, while B's tracked row is overwritten.
        var newEntries = message.Data.Where(x => !dbEntities.Exists(y => x.Id == y.Id));
        var addedEntities = Mapper.Map<IEnumerable<TTransaction>>(newEntries);

        var updatedEntities = new List<TTransaction>();
        foreach (var entityToUpdate in message.Data.Except(newEntries))
        {
            // First cannot miss here, because every remaining item has a stored match.
            var dbEntity = dbEntities.First(s => s.Id == entityToUpdate.Id);
            Mapper.Map(entityToUpdate, dbEntity);
            updatedEntities.Add(dbEntity);
        }

        // Inserts and updates are committed together by a single save.
        await DbContext.AddRangeAsync(addedEntities, cancellationToken);
        await DbContext.SaveChangesAsync(cancellationToken);

        return (addedEntities, updatedEntities);
    }

    /// <inheritdoc  />
    public virtual async Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken)
    {
        var dbEntity = await DbContext.Set<TTransaction>()
            .WithSpecification(new TransactionByIdSpec(id))
            .FirstOrDefaultAsync(cancellationToken);

        // A missing id is not an error: nothing is saved and the call still returns true.
        if (dbEntity is not null)
        {
            DbContext.Remove(dbEntity);
            await DbContext.SaveChangesAsync(cancellationToken);
        }
        return true;
    }

    /// <inheritdoc  />
    public virtual async Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids, CancellationToken cancellationToken)
    {
        // Ids with no stored row are ignored. Only the rows found are deleted, and the result is
        // true either way.
        var entities = await DbContext.Set<TTransaction>()
            .WithSpecification(new TransactionByIdSpec(ids))
            .ToListAsync(cancellationToken);

        DbContext.RemoveRange(entities);

        await DbContext.SaveChangesAsync(cancellationToken);

        return true;
    }
}
