/*
 * Handles a module get-all response in a saga activity. The message goes to the module consumer
 * service, which yields two module sequences. The base activity's Execute then runs with the same
 * context and next behavior, and the two sequences are returned as an inserted/updated pair.
 */
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Bus.Replication.Modules;
using dalrimex.Licensing.Core.Domain.Modules;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Saga.Modules;

public class ModuleGetAllActivityBase : ActivityBase<ModuleGetAll.Response>
{
    private readonly IModuleConsumerService _consumerService;

    public ModuleGetAllActivityBase(IModuleConsumerService consumerService)
    {
        _consumerService = consumerService;
    }

    public override async Task<(IEnumerable<IModule>, IEnumerable<IModule>)> Execute(
        BehaviorContext<SagaState, ModuleGetAll.Response> context, IBehavior<SagaState, ModuleGetAll.Response> next)
    {
        var (entitiesInserted, entitiesUpdated) =
            await _consumerService.AddOrUpdateRangeAsync<ModuleGetAll.Response, ModuleGetAll.Data>(
                context.Message, context.CancellationToken);

        // Awaited after the service call, so an exception there skips this base step.
        await base.Execute(context, next);

        return (entitiesInserted, entitiesUpdated);
    }
}
