/*
 * Base EF Core mapping for licenses: Configure puts them in licensing.License, and ConfigureEntity
 * maps the key, the contract and module ids and the creation time, all as required columns.
 */
using System.Diagnostics.CodeAnalysis;
using dalrimex.Licensing.Core.Domain.Licenses;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace dalrimex.Licensing.Core.Persistence;

[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
public abstract class LicenseConfiguration<TLicense> : IEntityTypeConfiguration<TLicense>
    where TLicense : class, ILicense
{
    /// <summary>
    /// Overrides can change the table and still call ConfigureEntity to map the columns.
    /// </summary>
    public virtual void Configure(EntityTypeBuilder<TLicense> builder)
    {
        builder.ToTable(Table.Name, Table.Schema);

        ConfigureEntity(builder);
    }

    protected void ConfigureEntity(EntityTypeBuilder<TLicense> builder)
    {
        builder.HasKey(t => t.Id);

        // When the id is left unset, the database generates it with uuid_generate_v4.
        builder.Property(t => t.Id)
            .HasColumnName(Columns.Id)
            .IsRequired()
            .HasDefaultValueSql("uuid_generate_v4()");

        // Only the id columns are mapped here; no foreign key or navigation to contracts or
        // modules is declared.
        builder.Property(t => t.ContractId)
            .HasColumnName(Columns.ContractId)
            .IsRequired();

        builder.Property(t => t.ModuleId)
            .HasColumnName(Columns.ModuleId)
            .IsRequired();

        builder.Property(t => t.CreatedAt)
            .HasColumnName(Columns.CreatedAt)
            .IsRequired();
    }

    internal struct Table
    {
        public const string Schema = "licensing";
        public const string Name = "License";
    }

    internal struct Columns
    {
        public const string Id = "Id";
        public const string ContractId = "ContractId";
        public const string ModuleId = "ModuleId";
        public const string CreatedAt = "CreatedAt";
    }
}
