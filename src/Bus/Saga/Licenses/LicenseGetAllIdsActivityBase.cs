/*
 * Prunes stored licenses of type TLicense that a bus response no longer lists. It reads every
 * stored Id, deletes those absent from the message's Id list, saves, and only then runs the base
 * activity with the next behavior.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Domain.Licenses;
using MassTransit;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Saga.Licenses;

public class LicenseGetAllIdsActivityBase<TLicense> : ActivityBase<LicenseGetAll.IdsResponse>
    where TLicense : class, ILicense
{
    private readonly DbContext _dbContext;

    public LicenseGetAllIdsActivityBase(DbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public override async Task Execute(
        BehaviorContext<SagaState, LicenseGetAll.IdsResponse> context, 
        IBehavior<SagaState, LicenseGetAll.IdsResponse> next)
    {
        List<Guid> dbIds = await _dbContext.Set<TLicense>()
            .AsNoTracking()
            .Select(x => x.Id)
            .ToListAsync(context.CancellationToken);

        // Removes Ids that are stored but missing from the message. For stored {A,B,C} and a
        // message of {B,C,D}, only A is removed and D is not added. An empty message list removes
        // every row.
        _dbContext.RemoveRange(_dbContext.Set<TLicense>()
            .Where(x => dbIds
                .Except(context.Message.Data)
                .Contains(x.Id)));

        await _dbContext.SaveChangesAsync(context.CancellationToken);
        await base.Execute(context, next);
    }
}
