/*
 * Removes stored modules of type TModule whose Ids the bus response no longer contains. It saves
 * those deletions before handing control to the base activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Domain.Modules;
using MassTransit;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Saga.Modules;

public class ModuleGetAllIdsActivityBase<TModule> : ActivityBase<ModuleGetAll.IdsResponse> where TModule : class, IModule
{
    private readonly DbContext _dbContext;

    public ModuleGetAllIdsActivityBase(DbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public override async Task Execute(
        BehaviorContext<SagaState, ModuleGetAll.IdsResponse> context, 
        IBehavior<SagaState, ModuleGetAll.IdsResponse> next)
    {
        // The Id snapshot is read without change tracking, since it serves only as the comparison
        // set.
        List<Guid> dbIds = await _dbContext.Set<TModule>()
            .AsNoTracking()
            .Select(x => x.Id)
            .ToListAsync(context.CancellationToken);

        _dbContext.RemoveRange(_dbContext.Set<TModule>()
            .Where(x => dbIds
                .Except(context.Message.Data)
                .Contains(x.Id)));

        // Deletions are committed before the base activity runs, so a failed save keeps the step
        // from passing control onward.
        await _dbContext.SaveChangesAsync(context.CancellationToken);
        await base.Execute(context, next);
    }
}
