/*
 * Base EF Core mapping for transactions in licensing.Transaction: Configure sets the table, then
 * ConfigureEntity maps the key and each column. Client, type, date and credit amount are marked
 * required, and the remaining columns are left optional.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using dalrimex.Licensing.Core.Domain.Transactions;

namespace dalrimex.Licensing.Core.Persistence;

[SuppressMessage("ReSharper", "ClassNeverInstantiated.Global")]
public abstract class TransactionConfiguration<TTransaction> : IEntityTypeConfiguration<TTransaction>
    where TTransaction : class, ITransaction
{
    /// <summary>
    /// Overriding this lets a derived class choose a different table and still reuse
    /// ConfigureEntity.
    /// </summary>
    public virtual void Configure(EntityTypeBuilder<TTransaction> builder)
    {
        builder.ToTable(Table.Name, Table.Schema);

        ConfigureEntity(builder);
    }

    protected void ConfigureEntity(EntityTypeBuilder<TTransaction> builder)
    {
        builder.HasKey(t => t.Id);

        // When the id is left unset, the database fills it with uuid_generate_v4.
        builder.Property(t => t.Id)
            .HasColumnName(Columns.Id)
            .IsRequired()
            .HasDefaultValueSql("uuid_generate_v4()");

        builder.Property(t => t.ClientId)
            .HasColumnName(Columns.ClientId)
            .IsRequired();

        // OperationId, ModuleId, User and Description have no IsRequired call, so EF Core takes
        // their nullability from the property types.
        builder.Property(t => t.OperationId)
            .HasColumnName(Columns.OperationId);

        builder.Property(t => t.ModuleId)
            .HasColumnName(Columns.ModuleId);

        builder.Property(t => t.Type)
            .HasColumnName(Columns.Type)
            .IsRequired();

        builder.Property(t => t.Date)
            .HasColumnName(Columns.Date)
            .IsRequired();

        builder.Property(t => t.CreditAmount)
           .HasColumnName(Columns.CreditAmount)
           .IsRequired();

        // User is a reserved word in PostgreSQL; EF Core quotes the column name, so it can still
        // be used.
        builder.Property(t => t.User)
            .HasColumnName(Columns.User);

        builder.Property(t => t.Description)
            .HasColumnName(Columns.Description);
    }

    internal struct Table
    {
        public const string Schema = "licensing";
        public const string Name = "Transaction";
    }

    /// <summary>
    /// Column names keep PascalCase and are quoted by EF Core, so queries written by hand must
    /// quote them too.
    /// </summary>
    internal struct Columns
    {
        public const string Id = "Id";
        public const string ClientId = "ClientId";
        public const string OperationId = "OperationId";
        public const string ModuleId = "ModuleId";
        public const string Type = "Type";
        public const string Date = "Date";
        public const string CreditAmount = "CreditAmount";
        public const string User = "User";
        public const string Description = "Description";
    }
}
