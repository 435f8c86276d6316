/*
 * Two extension methods hold the wiring that Program and BusTest share. AddLicensing registers a
 * PostgreSQL data source that carries the licensing enums, the DbContext, the AutoMapper maps from
 * domain interfaces to local records, and one scoped consumer service per kind. AddLicensingBus
 * registers the replication consumers and the get-all saga. Callers run AddLicensing on the
 * service collection and AddLicensingBus inside AddMassTransit.
 */
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Bus.Saga.Services;
using dalrimex.Licensing.Core;
using dalrimex.Licensing.Core.Bus.Replication.ClientLevels;
using dalrimex.Licensing.Core.Bus.Replication.Contracts;
using dalrimex.Licensing.Core.Bus.Replication.Licenses;
using dalrimex.Licensing.Core.Bus.Replication.Modules;
using dalrimex.Licensing.Core.Bus.Replication.Products;
using dalrimex.Licensing.Core.Bus.Replication.Transactions;
using dalrimex.Licensing.Core.Domain.ClientLevels;
using dalrimex.Licensing.Core.Domain.Contracts;
using dalrimex.Licensing.Core.Domain.Licenses;
using dalrimex.Licensing.Core.Domain.Modules;
using dalrimex.Licensing.Core.Domain.Products;
using dalrimex.Licensing.Core.Domain.Transactions;
using MassTransit;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Npgsql;

namespace dalrimex.Licensing.Example;

/// <summary>
/// The calling service's registrations, shared by the example and the tests.
/// </summary>
public static class LicensingRegistrations
{
    /// <summary>
    /// The one setting: the connection string, read from LICENSING_CONNECTION_STRING.
    /// </summary>
    public static string ConnectionString =>
        Environment.GetEnvironmentVariable("LICENSING_CONNECTION_STRING")
        ?? "Host=localhost;Username=postgres;Password=postgres;Database=licensing";

    /// <summary>
    /// Takes the connection string as a parameter rather than reading ConnectionString, so the
    /// tests can point it at their own database.
    /// </summary>
    public static IServiceCollection AddLicensing(this IServiceCollection services, string connectionString)
    {
        var dataSourceBuilder = new NpgsqlDataSourceBuilder(connectionString);
        // The enum mappings must go on the builder before Build; the one built data source is
        // captured by the options below, so every context uses connections that carry them.
        dataSourceBuilder.RegisterLicensingEnums();
        var dataSource = dataSourceBuilder.Build();

        // Registered with DbContext as the service type, so Program and BusTest resolve the plain
        // DbContext; it is scoped, one instance per scope.
        services.AddDbContext<DbContext, LicensingDbContext>(options => options.UseNpgsql(dataSource));
        // A singleton is enough because SagaBusContext holds no state; the consumer base takes it
        // in its constructor.
        services.AddSingleton<SagaBusContext>();
        services.AddAutoMapper(cfg =>
        {
            // Each map goes from the interface to the record, so a message that implements the
            // interface, such as ClientLevelEvent.Created, can be copied onto a local entity.
            cfg.CreateMap<IContract, Contract>();
            cfg.CreateMap<ILicense, License>();
            cfg.CreateMap<IModule, Module>();
            cfg.CreateMap<IProduct, Product>();
            cfg.CreateMap<ITransaction, Transaction>();
            cfg.CreateMap<IClientLevel, ClientLevel>();
        });
        // Scoped like the DbContext, so each scope gets its own service instance.
        services.AddScoped<IContractConsumerService, ContractConsumerServiceBase<Contract>>();
        services.AddScoped<ILicenseConsumerService, LicenseConsumerServiceBase<License>>();
        services.AddScoped<IModuleConsumerService, ModuleConsumerServiceBase<Module>>();
        services.AddScoped<IProductConsumerService, ProductConsumerServiceBase<Product>>();
        services.AddScoped<ITransactionConsumerService, TransactionConsumerServiceBase<Transaction>>();
        services.AddScoped<IClientLevelConsumerService, ClientLevelConsumerServiceBase<ClientLevel>>();
        return services;
    }

    /// <summary>
    /// Every replication consumer and the get-all state machine.
    /// </summary>
    public static void AddLicensingBus(this IBusRegistrationConfigurator bus)
    {
        // Scans the Core assembly, where ContractEventConsumerBase lives, and registers every
        // consumer type found there.
        bus.AddConsumers(typeof(ContractEventConsumerBase).Assembly);
        // Saga instances live in memory only, one per CorrelationId, and are lost when the process
        // stops.
        bus.AddSagaStateMachine<LicensingStateMachine, SagaState>().InMemoryRepository();
    }
}
