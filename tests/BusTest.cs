/*
 * Base class for the tests. Each test instance builds its own container from the example's
 * registrations on MassTransit's test harness, pointed at the licensing_tests database. Before
 * each test it creates the schema and starts the harness. Every publish from one instance carries
 * that instance's CorrelationId. Publish waits for consumption and asserts there was no fault, and
 * Rows reads a table back.
 */
using dalrimex.Licensing.Core;
using dalrimex.Licensing.Example;
using MassTransit;
using MassTransit.Testing;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace dalrimex.Licensing.Tests;

/// <summary>
/// The example's registrations on MassTransit's test harness, over a database of the tests' own.
/// </summary>
public abstract class BusTest : IAsyncLifetime
{
    /// <summary>
    /// Keeps the example's settings but swaps the database, so tests leave the example's data
    /// alone. All tests share this one database, and the assembly attribute above runs them one at
    /// a time.
    /// </summary>
    protected static readonly string ConnectionString =
        new NpgsqlConnectionStringBuilder(LicensingRegistrations.ConnectionString) { Database = "licensing_tests" }.ConnectionString;

    protected static readonly DateTime Today = DateTime.UtcNow.Date;

    protected readonly ServiceProvider Provider = new ServiceCollection()
        .AddLicensing(ConnectionString)
        .AddMassTransitTestHarness(bus => bus.AddLicensingBus())
        .BuildServiceProvider();

    private readonly Guid _correlationId = NewId.NextGuid();

    private ITestHarness Harness => Provider.GetRequiredService<ITestHarness>();

    public async Task InitializeAsync()
    {
        using (var scope = Provider.CreateScope())
            await scope.ServiceProvider.GetRequiredService<DbContext>().Database.EnsureCreatedAsync();
        await Harness.Start();
    }

    public async Task DisposeAsync() => await Provider.DisposeAsync();

    /// <summary>
    /// Publishes under the test's CorrelationId and waits until the message is consumed without fault.
    /// </summary>
    protected async Task Publish(object message)
    {
        // An explicit MessageId lets the Consumed lookups pick out this message among everything
        // the harness has seen.
        var messageId = NewId.NextGuid();
        await Harness.Bus.Publish(message, (PublishContext context) =>
        {
            context.MessageId = messageId;
            context.CorrelationId = _correlationId;
        });
        // Consumed.Any waits until a matching consumption appears or the harness's timeout passes.
        Assert.True(await Harness.Consumed.Any(x => x.Context.MessageId == messageId), $"{message.GetType().Name} was not consumed");
        Assert.Null(Harness.Consumed.Select(x => x.Context.MessageId == messageId).First().Exception);
    }

    protected Task StartSaga() => Publish(new LicensingIsUp());

    /// <summary>
    /// The rows of an entity's table, by Id.
    /// </summary>
    protected Dictionary<Guid, T> Rows<T>() where T : class
    {
        using var scope = Provider.CreateScope();
        // EF.Property reads the Id column by name, so one method serves every entity type; the
        // fresh scope and AsNoTracking read stored rows rather than tracked ones.
        return scope.ServiceProvider.GetRequiredService<DbContext>().Set<T>().AsNoTracking()
            .Select(row => new { Id = EF.Property<Guid>(row, "Id"), Row = row })
            .ToDictionary(x => x.Id, x => x.Row);
    }
}
