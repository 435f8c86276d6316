/*
 * Base EF Core mapping for products in licensing.Product, with a generated id and required name
 * and order columns.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using dalrimex.Licensing.Core.Domain.Products;

namespace dalrimex.Licensing.Core.Persistence;

[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
public abstract class ProductConfiguration<TProduct> : IEntityTypeConfiguration<TProduct>
    where TProduct : class, IProduct
{
    /// <summary>
    /// Derived classes supply the entity type and may override this to move the table while keeping
    /// ConfigureEntity.
    /// </summary>
    public virtual void Configure(EntityTypeBuilder<TProduct> builder)
    {
        builder.ToTable(Table.Name, Table.Schema);

        ConfigureEntity(builder);
    }

    protected void ConfigureEntity(EntityTypeBuilder<TProduct> builder)
    {
        builder.HasKey(t => t.Id);

        // When no id is given, the database generates one with uuid_generate_v4.
        builder.Property(t => t.Id)
            .HasColumnName(Columns.Id)
            .IsRequired()
            .HasDefaultValueSql("uuid_generate_v4()");

        builder.Property(t => t.Name)
            .HasColumnName(Columns.Name)
            .IsRequired();

        // Order is an SQL keyword; EF Core quotes it as a column name.
        builder.Property(t => t.Order)
            .HasColumnName(Columns.Order)
            .IsRequired();
    }

    internal struct Table
    {
        public const string Schema = "licensing";
        public const string Name = "Product";
    }

    internal struct Columns
    {
        public const string Id = "Id";
        public const string Name = "Name";
        public const string Order = "Order";
    }
}
