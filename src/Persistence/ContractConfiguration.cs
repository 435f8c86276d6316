/*
 * Base EF Core mapping for contract entities: Configure places the entity in the
 * licensing.Contract table, then ConfigureEntity sets the key, the column names and the required
 * flags. A derived class chooses the concrete type for TContract and, by overriding Configure, can
 * map the same columns to another table.
 */
using dalrimex.Licensing.Core.Domain.Contracts;
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Npgsql.EntityFrameworkCore.PostgreSQL.Metadata;

namespace dalrimex.Licensing.Core.Persistence;

[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
public abstract class ContractConfiguration<TContract> : IEntityTypeConfiguration<TContract>
    where TContract : class, IContract
{
    public virtual void Configure(EntityTypeBuilder<TContract> builder)
    {
        builder.ToTable(Table.Name, Table.Schema);

        ConfigureEntity(builder);
    }

    protected void ConfigureEntity(EntityTypeBuilder<TContract> builder)
    {
        builder.HasKey(t => t.Id);

        // The database supplies the id when none is given; uuid_generate_v4 comes from the
        // uuid-ossp extension, which must be installed in the database.
        builder.Property(t => t.Id)
            .HasColumnName(Columns.Id)
            .IsRequired()
            .HasDefaultValueSql("uuid_generate_v4()");

        builder.Property(t => t.Name)
            .HasColumnName(Columns.Name)
            .IsRequired();

        builder.Property(t => t.ClientId)
            .HasColumnName(Columns.ClientId)
            .IsRequired();

        builder.Property(t => t.ServiceLevel)
            .HasColumnName(Columns.ServiceLevel)
            .IsRequired();

        builder.Property(t => t.StartDate)
            .HasColumnName(Columns.StartDate)
            .IsRequired();

        builder.Property(t => t.EndDate)
            .HasColumnName(Columns.EndDate)
            .IsRequired();

    }

    internal struct Table
    {
        public const string Schema = "licensing";
        public const string Name = "Contract";
    }

    /// <summary>
    /// Column names keep their PascalCase; EF Core quotes identifiers, so PostgreSQL preserves that
    /// case.
    /// </summary>
    internal struct Columns
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string ClientId = "ClientId";
        public const string ServiceLevel = "ServiceLevel";
        public const string StartDate = "StartDate";
        public const string EndDate = "EndDate";
    }
}
