/*
 * Replicates contract entities of type TContract from bus messages into an EF Core DbContext.
 * Single and batch upserts look up stored rows by Id, then either map the message onto the tracked
 * entity with AutoMapper or map a new entity and add it. Removals by one or many Ids delete the
 * rows that are found. Each public method calls SaveChangesAsync itself, so each call commits its
 * own changes.
 */
using Ardalis.Specification.EntityFrameworkCore;
using AutoMapper;
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Contracts;
using dalrimex.Licensing.Core.Domain.Contracts.Specifications;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Core.Bus.Replication.Contracts;

/// <summary>
/// Base service for handling messages containing Contract Entity
/// </summary>
/// <typeparam name="TContract">Entity Type</typeparam>
public class ContractConsumerServiceBase<TContract> : IContractConsumerService where TContract : class, IContract
{
	/// <summary>
	/// DbContext instance to act
	/// </summary>
	protected readonly DbContext DbContext;

	/// <summary>
	/// Constructor
	/// </summary>
	/// <param name="dbContext">DbContext instance</param>
	/// <param name="mapper">Mapper instance</param>
	public ContractConsumerServiceBase(DbContext dbContext, IMapper mapper)
	{
		DbContext = dbContext;
		Mapper = mapper;
	}

	/// <summary>
	/// Mapper
	/// </summary>
	protected readonly IMapper Mapper;

	/// <inheritdoc />
	public virtual async Task<IContract?> AddOrUpdateAsync<TMessage>(TMessage message,
		CancellationToken cancellationToken) where TMessage : IContract
	{
		var contractToUpdate =
			await DbContext.Set<TContract>().WithSpecification(new ContractByIdSpec(message.Id))
				.FirstOrDefaultAsync(cancellationToken);
		// When no row has the message Id, a new entity is mapped and added; otherwise the message
		// is mapped onto the tracked entity, so change tracking records the update.
		if (contractToUpdate is null)
		{
			contractToUpdate = Mapper.Map<TContract>(message);
			await DbContext.AddAsync(contractToUpdate, cancellationToken);
		}
		else
			Mapper.Map(message, contractToUpdate);

		await DbContext.SaveChangesAsync(cancellationToken);

		return contractToUpdate;
	}

	/// <inheritdoc />
	public virtual async Task<(IEnumerable<IContract>, IEnumerable<IContract>)>
		AddOrUpdateRangeAsync<TMessage, TData>(TMessage message, CancellationToken cancellationToken)
		where TMessage : IDataMessage<TData> where TData : IContract
	{
		// One query loads every stored row whose Id appears in the message data.
		var dbEntities =
			await DbContext.Set<TContract>().Where(x =>
					message.Data.Select(x => x.Id).Contains(x.Id))
				.ToListAsync(cancellationToken);

		// Items with no loaded row of the same Id become new entities; the rest are mapped onto
		// their loaded rows in the loop below.
		var entitiesToCreate = message.Data.Where(x => !dbEntities.Exists(y => x.Id == y.Id));
		var toCreate = Mapper.Map<IEnumerable<TContract>>(entitiesToCreate);

		var toUpdate = new List<TContract>();
		foreach (var entityToUpdate in message.Data.Except(entitiesToCreate))
		{
			var entityDb = dbEntities.First(s => s.Id == entityToUpdate.Id);
			Mapper.Map(entityToUpdate, entityDb);
			toUpdate.Add(entityDb);
		}

		// Only new entities are added here, since updated rows are already tracked, so one save
		// commits both.
		await DbContext.AddRangeAsync(toCreate, cancellationToken);
		await DbContext.SaveChangesAsync(cancellationToken);

		return (toCreate, toUpdate);
	}

	
	/// <inheritdoc />
	public virtual async Task<bool> RemoveAsync(Guid id, CancellationToken cancellationToken)
	{
		var entityToRemove =
			await DbContext.Set<TContract>()
				.WithSpecification(new ContractByIdSpec(id))
				.FirstOrDefaultAsync(cancellationToken);

		// A missing Id is not an error: nothing is saved and the method still returns true.
		if (entityToRemove is not null)
		{
			DbContext.Remove(entityToRemove);
			await DbContext.SaveChangesAsync(cancellationToken);
		}

		return true;
	}

	/// <inheritdoc />
	public virtual async Task<bool> RemoveRangeAsync(IEnumerable<Guid> ids,
		CancellationToken cancellationToken)
	{
		var entities =
			await DbContext.Set<TContract>()
				.WithSpecification(new ContractByIdSpec(ids)).ToListAsync(cancellationToken);

		// Ids with no stored row are skipped; with empty input nothing is removed, but the save
		// still runs.
		DbContext.RemoveRange(entities);

		await DbContext.SaveChangesAsync(cancellationToken);
		return true;
	}
}
