/*
 * Upserts a full license list from a bus response within a saga step. The consumer service handles
 * every entry, then the base activity continues with the next behavior, and the caller gets the
 * split between newly inserted and updated licenses.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Bus.Replication.Licenses;
using dalrimex.Licensing.Core.Domain.Licenses;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Saga.Licenses;

public class LicenseGetAllActivityBase : ActivityBase<LicenseGetAll.Response>
{
    private readonly ILicenseConsumerService _consumerService;

    public LicenseGetAllActivityBase(ILicenseConsumerService consumerService)
    {
        _consumerService = consumerService;
    }

    public override async Task<(IEnumerable<ILicense> EntitiesInserted, IEnumerable<ILicense> EntitiesUpdated)> Execute(
        BehaviorContext<SagaState, LicenseGetAll.Response> context, 
        IBehavior<SagaState, LicenseGetAll.Response> next)
    {
        (IEnumerable<ILicense> entitiesInserted, IEnumerable<ILicense> entitiesUpdated) = 
            await _consumerService.AddOrUpdateRangeAsync<LicenseGetAll.Response, LicenseGetAll.Data>(
                context.Message,
                context.CancellationToken);

        // This is reached only after the upsert completes, so a failing upsert never passes
        // control onward.
        await base.Execute(context, next);
        return (entitiesInserted, entitiesUpdated);
    }
}
