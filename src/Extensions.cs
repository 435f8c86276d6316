/*
 * Registers the two licensing enums with PostgreSQL at two levels: MapEnum on the Npgsql data
 * source, so values can be read and written, and HasPostgresEnum in the EF Core model, so the
 * types are created.
 */
using Npgsql;

namespace dalrimex.Licensing.Core;

using Domain.Contracts;
using Domain.Transactions;
using dalrimex.Core.Extensions.Persistence;
using Microsoft.EntityFrameworkCore;

public static class Extensions
{
    public static void RegisterLicensingEnums(this NpgsqlDataSourceBuilder dataSourceBuilder, string schema = "licensing") 
    { 
        // The type name passes through ToSnakeCase and must match the name that HasPostgresEnum
        // gives the same enum in UseLicensingEnums, using the same schema.
        dataSourceBuilder.MapEnum<TransactionType>($"{schema}.{nameof(TransactionType)}".ToSnakeCase());
        dataSourceBuilder.MapEnum<ClientServiceLevel>($"{schema}.{nameof(ClientServiceLevel)}".ToSnakeCase());
    }

    public static void UseLicensingEnums(this ModelBuilder modelBuilder, string schema = "licensing")
    {
        modelBuilder.HasPostgresEnum<TransactionType>(schema);
        modelBuilder.HasPostgresEnum<ClientServiceLevel>(schema);
    }

}
