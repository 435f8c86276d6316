/*
 * Deletes stored transactions of type TTransaction whose IDs are missing from a received ID list,
 * saves that deletion, then hands over to the base activity's Execute.
 */
using Ardalis.Specification;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Domain.Transactions;
using MassTransit;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Saga.Transactions;

public class TransactionGetAllIdsActivityBase<TTransaction> : ActivityBase<TransactionGetAll.IdsResponse>
    where TTransaction : class, ITransaction
{
    private readonly DbContext _dbContext;

    public TransactionGetAllIdsActivityBase(DbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public override async Task Execute(
        BehaviorContext<SagaState, TransactionGetAll.IdsResponse> context,
        IBehavior<SagaState, TransactionGetAll.IdsResponse> next)
    {
        var dbIds = await _dbContext.Set<TTransaction>().AsNoTracking().Select(x => x.Id)
            .ToListAsync(context.CancellationToken);

        // Selects IDs present in the database but absent from message Data. For example, stored
        // {5,6} with received {6} removes 5, and an empty Data removes every row.
        var entities = _dbContext.Set<TTransaction>().Where(x => dbIds.Except(context.Message.Data).Contains(x.Id));
        _dbContext.RemoveRange(entities);
        // Saved before base.Execute, so the deletions are already committed when the base step
        // runs.
        await _dbContext.SaveChangesAsync(context.CancellationToken);

        await base.Execute(context, next);
    }
}
