/*
 * Checks, for each synced entity kind, that get-all messages published on the bus add, update and
 * remove the stored rows. Each Fact hands the generic Syncs helper four lambdas: one builds a data
 * item from an id and a version number, two wrap items or ids into that kind's Response and
 * IdsResponse, and one reads the version back from a stored row. StartSaga is awaited before any
 * Publish, and stored rows are read through Rows, keyed by id.
 */
using dalrimex.Licensing.Core.Bus.Saga.ClientLevels;
using dalrimex.Licensing.Core.Bus.Saga.Contracts;
using dalrimex.Licensing.Core.Bus.Saga.Licenses;
using dalrimex.Licensing.Core.Bus.Saga.Modules;
using dalrimex.Licensing.Core.Bus.Saga.Products;
using dalrimex.Licensing.Core.Bus.Saga.Transactions;
using dalrimex.Licensing.Example;
using MassTransit;

namespace dalrimex.Licensing.Tests;

/// <summary>
/// Get-all sync of each kind through the state machine that LicensingIsUp starts.
/// </summary>
public class SyncTests : BusTest
{
    /// <summary>
    /// A Response adds a and b; an IdsResponse listing a removes b; a Response then updates a and adds c.
    /// </summary>
    private async Task Syncs<TEntity, TData>(Func<Guid, int, TData> data, Func<List<TData>, object> response,
        Func<List<Guid>, object> idsResponse, Func<TEntity, int> version) where TEntity : class
    {
        Guid a = NewId.NextGuid(), b = NewId.NextGuid(), c = NewId.NextGuid();
        await StartSaga();

        // Both items carry version 1, so after this step both a and b are stored.
        await Publish(response([data(a, 1), data(b, 1)]));
        Assert.True(Rows<TEntity>().ContainsKey(b));

        // The ids list names only a, so b is expected to be deleted; the next assertion checks the
        // exact key set, not just b's absence.
        await Publish(idsResponse([a]));
        Assert.Equal([a], Rows<TEntity>().Keys);

        // a reappears with version 2 beside the new c; a count of 2 shows a was updated in place
        // rather than stored twice.
        await Publish(response([data(a, 2), data(c, 1)]));
        var rows = Rows<TEntity>();
        Assert.Equal(2, rows.Count);
        Assert.Equal(2, version(rows[a]));
        Assert.Equal(1, version(rows[c]));
    }

    /// <summary>
    /// Contracts have no numeric field to hold the version, so it is written into Name as text and
    /// parsed back, e.g. v=2 gives Name "2" and then 2.
    /// </summary>
    [Fact]
    public Task Contracts_sync() => Syncs<Contract, ContractGetAll.Data>(
        (id, v) => new() { Id = id, Name = $"{v}", ClientId = id, StartDate = Today, EndDate = Today },
        data => new ContractGetAll.Response { Data = data },
        ids => new ContractGetAll.IdsResponse { Data = ids },
        row => int.Parse(row.Name));

    /// <summary>
    /// The version is a day offset: v=2 gives CreatedAt Today+2, and subtracting Today returns 2.
    /// </summary>
    [Fact]
    public Task Licenses_sync() => Syncs<License, LicenseGetAll.Data>(
        (id, v) => new() { Id = id, ContractId = id, ModuleId = id, CreatedAt = Today.AddDays(v) },
        data => new LicenseGetAll.Response { Data = data },
        ids => new LicenseGetAll.IdsResponse { Data = ids },
        row => (row.CreatedAt - Today).Days);

    [Fact]
    public Task Modules_sync() => Syncs<Module, ModuleGetAll.Data>(
        (id, v) => new() { Id = id, ProductId = id, Name = "module", Order = v },
        data => new ModuleGetAll.Response { Data = data },
        ids => new ModuleGetAll.IdsResponse { Data = ids },
        row => row.Order);

    [Fact]
    public Task Products_sync() => Syncs<Product, ProductGetAll.Data>(
        (id, v) => new() { Id = id, Name = "product", Order = v },
        data => new ProductGetAll.Response { Data = data },
        ids => new ProductGetAll.IdsResponse { Data = ids },
        row => row.Order);

    [Fact]
    public Task Transactions_sync() => Syncs<Transaction, TransactionGetAll.Data>(
        (id, v) => new() { Id = id, ClientId = id, Date = Today, CreditAmount = v },
        data => new TransactionGetAll.Response { Data = data },
        ids => new TransactionGetAll.IdsResponse { Data = ids },
        row => row.CreditAmount);

    [Fact]
    public Task ClientLevels_sync() => Syncs<ClientLevel, ClientLevelGetAll.Data>(
        (id, v) => new() { Id = id, ClientId = id, StartDate = Today.AddDays(v) },
        data => new ClientLevelGetAll.Response { Data = data },
        ids => new ClientLevelGetAll.IdsResponse { Data = ids },
        row => (row.StartDate - Today).Days);

    [Fact]
    public async Task An_empty_IdsResponse_removes_every_row_of_its_kind()
    {
        await StartSaga();
        await Publish(new ProductGetAll.Response { Data = [new() { Id = NewId.NextGuid() }, new() { Id = NewId.NextGuid() }] });

        // The IdsResponse gets no ids, so none of the stored products remain in the list and all
        // of them are expected to be removed.
        await Publish(new ProductGetAll.IdsResponse());

        Assert.Empty(Rows<Product>());
    }
}
