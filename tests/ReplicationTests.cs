/*
 * Runs one create, update and delete scenario for each of the six kinds through the bus. It then
 * checks two consumer-service cases directly: a bulk upsert that splits ids into created and
 * updated, and deletes of ids that have no row. Each kind stores a small version number in one
 * field, so the rows read back show which message last wrote them.
 */
using dalrimex.Licensing.Core.Bus.Replication.ClientLevels;
using dalrimex.Licensing.Core.Bus.Replication.Contracts;
using dalrimex.Licensing.Core.Bus.Replication.Licenses;
using dalrimex.Licensing.Core.Bus.Replication.Modules;
using dalrimex.Licensing.Core.Bus.Replication.Products;
using dalrimex.Licensing.Core.Bus.Replication.Transactions;
using dalrimex.Licensing.Example;
using MassTransit;
using Microsoft.Extensions.DependencyInjection;

namespace dalrimex.Licensing.Tests;

/// <summary>
/// Created, Updated and Deleted events, single and bulk, reach each kind's table.
/// </summary>
public class ReplicationTests : BusTest
{
    /// <summary>
    /// Creates a, then b and c in bulk; updates a, then b in bulk; deletes a, then b in bulk. Each
    /// record carries a version, read back from its row.
    /// </summary>
    private async Task Replicates<TEntity, TCreated, TUpdated, TDeleted>(
        Func<Guid, int, TCreated> created, Func<Guid, int, TUpdated> updated, Func<Guid, TDeleted> deleted,
        Func<List<TCreated>, object> bulkCreated, Func<List<TUpdated>, object> bulkUpdated,
        Func<List<TDeleted>, object> bulkDeleted, Func<TEntity, int> version)
        where TEntity : class where TCreated : class where TUpdated : class where TDeleted : class
    {
        // Three fresh ids per run, so rows left in the shared test database by earlier runs cannot
        // collide.
        Guid a = NewId.NextGuid(), b = NewId.NextGuid(), c = NewId.NextGuid();

        // Each Publish returns only after consumption, so the reads below see every write.
        await Publish(created(a, 1));
        await Publish(bulkCreated([created(b, 1), created(c, 1)]));
        var rows = Rows<TEntity>();
        // After the creates, every row holds version 1: [1, 1, 1].
        Assert.Equal([1, 1, 1], new[] { a, b, c }.Select(id => version(rows[id])));

        await Publish(updated(a, 2));
        // The bulk update names b only. So a holds 2 from its single update, b holds 3, and c,
        // absent from both updates, stays at 1: [2, 3, 1].
        await Publish(bulkUpdated([updated(b, 3)]));
        rows = Rows<TEntity>();
        Assert.Equal([2, 3, 1], new[] { a, b, c }.Select(id => version(rows[id])));

        await Publish(deleted(a));
        // c is never deleted, so its row proves that deletes touch only the listed ids.
        await Publish(bulkDeleted([deleted(b)]));
        rows = Rows<TEntity>();
        Assert.False(rows.ContainsKey(a));
        Assert.False(rows.ContainsKey(b));
        Assert.True(rows.ContainsKey(c));
    }

    /// <summary>
    /// Contracts keep the version in Name as text, which int.Parse reads back.
    /// </summary>
    [Fact]
    public Task Contracts_replicate() => Replicates<Contract, ContractEvent.Created, ContractEvent.Updated, ContractEvent.Deleted>(
        (id, v) => new() { Id = id, Name = $"{v}", ClientId = id, StartDate = Today, EndDate = Today },
        (id, v) => new() { Id = id, Name = $"{v}", ClientId = id, StartDate = Today, EndDate = Today },
        id => new() { Id = id },
        data => new ContractEvent.BulkCreated<ContractEvent.Created> { Data = data },
        data => new ContractEvent.BulkUpdated<ContractEvent.Updated> { Data = data },
        data => new ContractEvent.BulkDeleted<ContractEvent.Deleted> { Data = data },
        row => int.Parse(row.Name));

    /// <summary>
    /// Licences keep it as a day offset: version 3 gives CreatedAt = Today + 3 days, and (CreatedAt
    /// - Today).Days gives 3 again.
    /// </summary>
    [Fact]
    public Task Licenses_replicate() => Replicates<License, LicenseEvent.Created, LicenseEvent.Updated, LicenseEvent.Deleted>(
        (id, v) => new() { Id = id, ContractId = id, ModuleId = id, CreatedAt = Today.AddDays(v) },
        (id, v) => new() { Id = id, ContractId = id, ModuleId = id, CreatedAt = Today.AddDays(v) },
        id => new() { Id = id },
        data => new LicenseEvent.BulkCreated<LicenseEvent.Created> { Data = data },
        data => new LicenseEvent.BulkUpdated<LicenseEvent.Updated> { Data = data },
        data => new LicenseEvent.BulkDeleted<LicenseEvent.Deleted> { Data = data },
        row => (row.CreatedAt - Today).Days);

    /// <summary>
    /// Modules keep it in Order, while Name stays the same across versions.
    /// </summary>
    [Fact]
    public Task Modules_replicate() => Replicates<Module, ModuleEvent.Created, ModuleEvent.Updated, ModuleEvent.Deleted>(
        (id, v) => new() { Id = id, ProductId = id, Name = "module", Order = v },
        (id, v) => new() { Id = id, ProductId = id, Name = "module", Order = v },
        id => new() { Id = id },
        data => new ModuleEvent.BulkCreated<ModuleEvent.Created> { Data = data },
        data => new ModuleEvent.BulkUpdated<ModuleEvent.Updated> { Data = data },
        data => new ModuleEvent.BulkDeleted<ModuleEvent.Deleted> { Data = data },
        row => row.Order);

    /// <summary>
    /// Products likewise keep it in Order.
    /// </summary>
    [Fact]
    public Task Products_replicate() => Replicates<Product, ProductEvent.Created, ProductEvent.Updated, ProductEvent.Deleted>(
        (id, v) => new() { Id = id, Name = "product", Order = v },
        (id, v) => new() { Id = id, Name = "product", Order = v },
        id => new() { Id = id },
        data => new ProductEvent.BulkCreated<ProductEvent.Created> { Data = data },
        data => new ProductEvent.BulkUpdated<ProductEvent.Updated> { Data = data },
        data => new ProductEvent.BulkDeleted<ProductEvent.Deleted> { Data = data },
        row => row.Order);

    /// <summary>
    /// Transactions keep it in CreditAmount; Type is left at its default.
    /// </summary>
    [Fact]
    public Task Transactions_replicate() => Replicates<Transaction, TransactionEvent.Created, TransactionEvent.Updated, TransactionEvent.Deleted>(
        (id, v) => new() { Id = id, ClientId = id, Date = Today, CreditAmount = v },
        (id, v) => new() { Id = id, ClientId = id, Date = Today, CreditAmount = v },
        id => new() { Id = id },
        data => new TransactionEvent.BulkCreated<TransactionEvent.Created> { Data = data },
        data => new TransactionEvent.BulkUpdated<TransactionEvent.Updated> { Data = data },
        data => new TransactionEvent.BulkDeleted<TransactionEvent.Deleted> { Data = data },
        row => row.CreditAmount);

    /// <summary>
    /// Client levels use a StartDate offset, read back like the licence dates; EndDate stays null.
    /// </summary>
    [Fact]
    public Task ClientLevels_replicate() => Replicates<ClientLevel, ClientLevelEvent.Created, ClientLevelEvent.Updated, ClientLevelEvent.Deleted>(
        (id, v) => new() { Id = id, ClientId = id, StartDate = Today.AddDays(v) },
        (id, v) => new() { Id = id, ClientId = id, StartDate = Today.AddDays(v) },
        id => new() { Id = id },
        data => new ClientLevelEvent.BulkCreated<ClientLevelEvent.Created> { Data = data },
        data => new ClientLevelEvent.BulkUpdated<ClientLevelEvent.Updated> { Data = data },
        data => new ClientLevelEvent.BulkDeleted<ClientLevelEvent.Deleted> { Data = data },
        row => (row.StartDate - Today).Days);

    [Fact]
    public async Task A_bulk_message_splits_known_and_new_ids()
    {
        // known gets a row through the bus first; fresh has no row when the bulk message is
        // handled.
        Guid known = NewId.NextGuid(), fresh = NewId.NextGuid();
        await Publish(new ContractEvent.Created { Id = known, Name = "old", StartDate = Today, EndDate = Today });

        using var scope = Provider.CreateScope();
        // The consumer service is called directly, outside the bus, so its result can be seen.
        // Items whose Id had no row come back as created, and items whose Id had a row come back
        // as updated.
        var (created, updated) = await scope.ServiceProvider.GetRequiredService<IContractConsumerService>()
            .AddOrUpdateRangeAsync<ContractEvent.BulkUpdated<ContractEvent.Updated>, ContractEvent.Updated>(
                new() { Data = [new() { Id = known, Name = "new", StartDate = Today, EndDate = Today },
                                new() { Id = fresh, Name = "new", StartDate = Today, EndDate = Today }] },
                CancellationToken.None);

        // Each list holds one item, and both rows end with the new Name, so the known row is
        // overwritten in place.
        Assert.Equal([fresh], created.Select(x => x.Id));
        Assert.Equal([known], updated.Select(x => x.Id));
        var rows = Rows<Contract>();
        Assert.Equal("new", rows[known].Name);
        Assert.Equal("new", rows[fresh].Name);
    }

    [Fact]
    public async Task Deletes_of_unknown_ids_are_handled_and_remove_nothing()
    {
        Guid kept = NewId.NextGuid(), removed = NewId.NextGuid();
        // Modules are created with only Id and Name set; the rest take their defaults.
        await Publish(new ModuleEvent.BulkCreated<ModuleEvent.Created> { Data = [new() { Id = kept, Name = "kept" }, new() { Id = removed, Name = "removed" }] });

        using (var scope = Provider.CreateScope())
            Assert.True(await scope.ServiceProvider.GetRequiredService<IModuleConsumerService>().RemoveAsync(NewId.NextGuid(), CancellationToken.None));
        // The bulk delete mixes a stored id with an unknown one; Publish asserts that it is
        // consumed without fault.
        await Publish(new ModuleEvent.BulkDeleted<ModuleEvent.Deleted> { Data = [new() { Id = removed }, new() { Id = NewId.NextGuid() }] });

        var rows = Rows<Module>();
        // Only the listed stored row goes; kept is untouched.
        Assert.True(rows.ContainsKey(kept));
        Assert.False(rows.ContainsKey(removed));
    }
}
