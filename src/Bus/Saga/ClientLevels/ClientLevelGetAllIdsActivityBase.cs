/*
 * Removes stored client levels of type TClientLevel whose ids are missing from a get-all ids
 * response, and saves the removal before the base activity runs.
 */
using System.Linq;
using System.Threading.Tasks;
using MassTransit;
using Microsoft.EntityFrameworkCore;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Domain.ClientLevels;

namespace dalrimex.Licensing.Core.Bus.Saga.ClientLevels
{
    public class ClientLevelGetAllIdsActivityBase<TClientLevel> :
        ActivityBase<ClientLevelGetAll.IdsResponse>
        where TClientLevel : class, IClientLevel
    {
        private readonly DbContext _dbContext;

        public ClientLevelGetAllIdsActivityBase(DbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public override async Task Execute(
            BehaviorContext<SagaState, ClientLevelGetAll.IdsResponse> context,
            IBehavior<SagaState, ClientLevelGetAll.IdsResponse> next)
        {
            // Reads ids without tracking, because only the key list is needed for the comparison.
            var dbIds = await _dbContext.Set<TClientLevel>().AsNoTracking()
                .Select(x => x.Id)
                .ToListAsync(context.CancellationToken);

            // Selects rows that are stored but not in the message: stored A, B, C against message
            // B, C, D removes only A, and an empty message removes every row.
            var removedEntities = _dbContext.Set<TClientLevel>()
                .Where(x => dbIds.Except(context.Message.Data).Contains(x.Id));
            _dbContext.RemoveRange(removedEntities);
            // Saved before base.Execute, so the deletion is committed first.
            await _dbContext.SaveChangesAsync(context.CancellationToken);

            await base.Execute(context, next);
        }
    }
}
