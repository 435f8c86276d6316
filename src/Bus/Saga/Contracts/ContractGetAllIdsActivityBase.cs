/*
 * Deletes each stored contract of the given type whose id is missing from the id list in the
 * incoming message, saves, then passes the message to the next saga step.
 */
using static dalrimex.Licensing.Core.Bus.Saga.Contracts.ContractGetAll;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core.Domain.Contracts;
using MassTransit;

using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;

namespace dalrimex.Licensing.Core.Bus.Saga.Contracts
{
    public class ContractGetAllIdsActivityBase<TContract> : ActivityBase<IdsResponse> where TContract : class, IContract
    {
        private readonly DbContext _dbContext;

        public ContractGetAllIdsActivityBase(DbContext dbContext)
        {
            _dbContext = dbContext;
        }

        public override async Task Execute(BehaviorContext<SagaState, IdsResponse> context, IBehavior<SagaState, IdsResponse> next)
        {
            // Reads every existing id without tracking, so only the removal query below attaches
            // entities to the context.
            var dbIds = await _dbContext.Set<TContract>()
           .AsNoTracking()
           .Select(x => x.Id)
           .ToListAsync(context.CancellationToken);

            // Keeps ids that are stored but absent from the message; e.g. stored 1,2,3 against
            // message 2,3 removes contract 1.
            var toRemove = _dbContext.Set<TContract>().Where(x => dbIds.Except(context.Message.Data).Contains(x.Id));
            _dbContext.RemoveRange(toRemove);

            await _dbContext.SaveChangesAsync(context.CancellationToken);


            // Runs only after the save completes, so a failed save stops the chain.
            await base.Execute(context, next);
        }
    }
}
