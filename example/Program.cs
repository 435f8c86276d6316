/*
 * Runs the calling service end to end on the in-memory transport. It builds the container from the
 * shared registrations and creates the schema. It then starts the bus with a receive observer that
 * releases a semaphore per finished consumption. Every message is published under one
 * CorrelationId and awaited until consumed, so steps happen strictly in order. The first phase
 * replicates each kind through single and bulk events; the second starts the saga and sends each
 * kind's ids and full get-all answers. The tables are printed after each phase.
 */
using dalrimex.Licensing.Core;
using dalrimex.Licensing.Core.Bus.Replication.ClientLevels;
using dalrimex.Licensing.Core.Bus.Replication.Contracts;
using dalrimex.Licensing.Core.Bus.Replication.Licenses;
using dalrimex.Licensing.Core.Bus.Replication.Modules;
using dalrimex.Licensing.Core.Bus.Replication.Products;
using dalrimex.Licensing.Core.Bus.Replication.Transactions;
using dalrimex.Licensing.Core.Bus.Saga.ClientLevels;
using dalrimex.Licensing.Core.Bus.Saga.Contracts;
using dalrimex.Licensing.Core.Bus.Saga.Licenses;
using dalrimex.Licensing.Core.Bus.Saga.Modules;
using dalrimex.Licensing.Core.Bus.Saga.Products;
using dalrimex.Licensing.Core.Bus.Saga.Transactions;
using dalrimex.Licensing.Core.Domain.Transactions;
using dalrimex.Licensing.Example;
using MassTransit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using ClientServiceLevel = dalrimex.Licensing.Core.Domain.Contracts.ClientServiceLevel;
using LevelOfClient = dalrimex.Licensing.Core.Domain.ClientLevels.ClientServiceLevel;

// The calling service's part: make the schema, start the bus, publish each kind's replication events,
// then LicensingIsUp and each kind's get-all answers, and print the tables.
var services = new ServiceCollection()
    .AddLicensing(LicensingRegistrations.ConnectionString)
    .AddMassTransit(bus =>
    {
        bus.AddLicensingBus();
        // ConfigureEndpoints creates a receive endpoint for each registered consumer and for the
        // saga.
        bus.UsingInMemory((context, cfg) => cfg.ConfigureEndpoints(context));
    });
await using var provider = services.BuildServiceProvider();

// Creates the database and its tables only when they are missing; an existing schema is left as it
// is, so rows from earlier runs can appear in the first print.
using (var scope = provider.CreateScope())
    await scope.ServiceProvider.GetRequiredService<DbContext>().Database.EnsureCreatedAsync();

var busControl = provider.GetRequiredService<IBusControl>();
// The semaphore starts at zero. The observer releases it once per consumed or faulted message, and
// Send takes one release per publish, so each Send returns only after a consumption has finished.
var consumed = new SemaphoreSlim(0);
// Connected before StartAsync, so no consumption can happen before the observer is counting.
busControl.ConnectReceiveObserver(new ConsumedObserver(consumed));
await busControl.StartAsync();

var today = DateTime.UtcNow.Date;
// One CorrelationId serves every message: LicensingIsUp creates the saga instance under it, and
// the get-all responses need the same id to reach that instance.
var correlationId = NewId.NextGuid();

// Publishes one message and waits until it is consumed.
async Task Send(object message)
{
    await busControl.Publish(message, (PublishContext context) => context.CorrelationId = correlationId);
    // A faulted consumer also releases the semaphore, so a failure is printed and the run goes on;
    // only a message left unconsumed for 30 seconds throws here.
    if (!await consumed.WaitAsync(TimeSpan.FromSeconds(30)))
        throw new TimeoutException($"{message.GetType().Name} was not consumed");
}

// Created, BulkCreated of two, Updated of the first, Deleted of the second, BulkDeleted of the third.
async Task Replicate<TCreated, TUpdated, TDeleted>(Func<Guid, TCreated> created, Func<Guid, TUpdated> updated,
    Func<Guid, TDeleted> deleted, Func<List<TCreated>, object> bulkCreated, Func<List<TDeleted>, object> bulkDeleted)
    where TCreated : class where TUpdated : class where TDeleted : class
{
    // Each step waits for consumption, so the update finds the row created first and each delete
    // follows its create. Per kind, only first remains, holding the updated values.
    Guid first = NewId.NextGuid(), second = NewId.NextGuid(), third = NewId.NextGuid();
    await Send(created(first));
    await Send(bulkCreated([created(second), created(third)]));
    await Send(updated(first));
    await Send(deleted(second));
    await Send(bulkDeleted([deleted(third)]));
}

// Contracts are created at Growth for one year and updated to Premium for two; ClientId reuses the
// row's own id.
await Replicate(
    id => new ContractEvent.Created { Id = id, Name = "created", ClientId = id, ServiceLevel = ClientServiceLevel.Growth, StartDate = today, EndDate = today.AddYears(1) },
    id => new ContractEvent.Updated { Id = id, Name = "updated", ClientId = id, ServiceLevel = ClientServiceLevel.Premium, StartDate = today, EndDate = today.AddYears(2) },
    id => new ContractEvent.Deleted { Id = id },
    data => new ContractEvent.BulkCreated<ContractEvent.Created> { Data = data },
    data => new ContractEvent.BulkDeleted<ContractEvent.Deleted> { Data = data });
await Replicate(
    id => new LicenseEvent.Created { Id = id, ContractId = id, ModuleId = id, CreatedAt = today },
    id => new LicenseEvent.Updated { Id = id, ContractId = id, ModuleId = id, CreatedAt = today.AddDays(1) },
    id => new LicenseEvent.Deleted { Id = id },
    data => new LicenseEvent.BulkCreated<LicenseEvent.Created> { Data = data },
    data => new LicenseEvent.BulkDeleted<LicenseEvent.Deleted> { Data = data });
await Replicate(
    id => new ModuleEvent.Created { Id = id, ProductId = id, Name = "created", Order = 1 },
    id => new ModuleEvent.Updated { Id = id, ProductId = id, Name = "updated", Order = 2 },
    id => new ModuleEvent.Deleted { Id = id },
    data => new ModuleEvent.BulkCreated<ModuleEvent.Created> { Data = data },
    data => new ModuleEvent.BulkDeleted<ModuleEvent.Deleted> { Data = data });
await Replicate(
    id => new ProductEvent.Created { Id = id, Name = "created", Order = 1 },
    id => new ProductEvent.Updated { Id = id, Name = "updated", Order = 2 },
    id => new ProductEvent.Deleted { Id = id },
    data => new ProductEvent.BulkCreated<ProductEvent.Created> { Data = data },
    data => new ProductEvent.BulkDeleted<ProductEvent.Deleted> { Data = data });
// Created sets Description and Updated sets User, each leaving the other null in its message.
await Replicate(
    id => new TransactionEvent.Created { Id = id, ClientId = id, Type = TransactionType.Purchase, Date = today, CreditAmount = 100, Description = "created" },
    id => new TransactionEvent.Updated { Id = id, ClientId = id, Type = TransactionType.Collection, Date = today, CreditAmount = 50, User = "updated" },
    id => new TransactionEvent.Deleted { Id = id },
    data => new TransactionEvent.BulkCreated<TransactionEvent.Created> { Data = data },
    data => new TransactionEvent.BulkDeleted<TransactionEvent.Deleted> { Data = data });
// Created leaves EndDate null, which ClientLevel's nullable EndDate allows; Updated sets it one
// year on.
await Replicate(
    id => new ClientLevelEvent.Created { Id = id, ClientId = id, ServiceLevel = LevelOfClient.Growth, StartDate = today },
    id => new ClientLevelEvent.Updated { Id = id, ClientId = id, ServiceLevel = LevelOfClient.Plus, StartDate = today, EndDate = today.AddYears(1) },
    id => new ClientLevelEvent.Deleted { Id = id },
    data => new ClientLevelEvent.BulkCreated<ClientLevelEvent.Created> { Data = data },
    data => new ClientLevelEvent.BulkDeleted<ClientLevelEvent.Deleted> { Data = data });

Print("after replication: the row created alone, then updated; the bulk-created ones deleted");

// Get-all: the ids answer lists no local row, so each table is emptied; the full answer then adds one record.
await Send(new LicensingIsUp());
// The same id serves every kind's synced record, so the second print shows that one id in each
// table.
var synced = NewId.NextGuid();
// Because Send waits, each kind's IdsResponse is consumed before its Response is published, so the
// emptying runs before the record is added.
await Send(new ContractGetAll.IdsResponse());
await Send(new ContractGetAll.Response { Data = [new ContractGetAll.Data { Id = synced, Name = "synced", ClientId = synced, ServiceLevel = ClientServiceLevel.Plus, StartDate = today, EndDate = today.AddYears(3) }] });
await Send(new LicenseGetAll.IdsResponse());
await Send(new LicenseGetAll.Response { Data = [new LicenseGetAll.Data { Id = synced, ContractId = synced, ModuleId = synced, CreatedAt = today }] });
await Send(new ModuleGetAll.IdsResponse());
await Send(new ModuleGetAll.Response { Data = [new ModuleGetAll.Data { Id = synced, ProductId = synced, Name = "synced", Order = 3 }] });
await Send(new ProductGetAll.IdsResponse());
await Send(new ProductGetAll.Response { Data = [new ProductGetAll.Data { Id = synced, Name = "synced", Order = 3 }] });
await Send(new TransactionGetAll.IdsResponse());
await Send(new TransactionGetAll.Response { Data = [new TransactionGetAll.Data { Id = synced, ClientId = synced, Type = TransactionType.Activation, Date = today, CreditAmount = 10, User = "synced" }] });
await Send(new ClientLevelGetAll.IdsResponse());
await Send(new ClientLevelGetAll.Response { Data = [new ClientLevelGetAll.Data { Id = synced, ClientId = synced, ServiceLevel = LevelOfClient.Premium, StartDate = today }] });

// Every message has been consumed by now, so stopping the bus first cannot cut off a write before
// the print.
await busControl.StopAsync();
Print("after get-all: the replicated row removed, the synced one added");

// Prints the rows of each table.
void Print(string heading)
{
    Console.WriteLine($"== {heading}");
    // A fresh scope per print gives a new DbContext, and AsNoTracking below reads rows straight
    // from the database.
    using var scope = provider.CreateScope();
    var dbContext = scope.ServiceProvider.GetRequiredService<DbContext>();
    foreach (var entityType in dbContext.Model.GetEntityTypes())
    {
        Console.WriteLine($"{entityType.GetSchema()}.{entityType.GetTableName()}");
        // Reflection is needed because the CLR type is known only at run time. Type.EmptyTypes
        // picks the parameterless Set<T>() over the overload taking a name. The result casts to
        // IQueryable<object> because entity types are reference types and IQueryable<T> is
        // covariant.
        var rows = (IQueryable<object>)dbContext.GetType().GetMethod(nameof(DbContext.Set), Type.EmptyTypes)!
            .MakeGenericMethod(entityType.ClrType).Invoke(dbContext, null)!;
        // A record's generated ToString lists its property values, for example Product { Id = ...,
        // Name = updated, Order = 2 }.
        foreach (var row in rows.AsNoTracking())
            Console.WriteLine($"  {row}");
    }
}

/// <summary>
/// Counts each consumed message, so the example waits for consumption instead of sleeping.
/// </summary>
class ConsumedObserver(SemaphoreSlim consumed) : IReceiveObserver
{
    public Task PreReceive(ReceiveContext context) => Task.CompletedTask;

    public Task PostReceive(ReceiveContext context) => Task.CompletedTask;

    /// <summary>
    /// Releases one count for each finished consumption, which is what Send waits on.
    /// </summary>
    public Task PostConsume<T>(ConsumeContext<T> context, TimeSpan duration, string consumerType) where T : class
    {
        consumed.Release();
        return Task.CompletedTask;
    }

    /// <summary>
    /// A fault releases too, after the message type and exception are written to standard error, so
    /// Send does not wait out the full timeout.
    /// </summary>
    public Task ConsumeFault<T>(ConsumeContext<T> context, TimeSpan duration, string consumerType, Exception exception) where T : class
    {
        Console.Error.WriteLine($"{typeof(T).Name} failed: {exception}");
        consumed.Release();
        return Task.CompletedTask;
    }

    /// <summary>
    /// Does not release: a message that fails before any consumer runs leaves Send to time out.
    /// </summary>
    public Task ReceiveFault(ReceiveContext context, Exception exception) => Task.CompletedTask;
}
