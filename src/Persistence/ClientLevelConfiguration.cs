/*
 * Maps a client level entity type to the licensing.ClientLevel table. Derived configurations may
 * override Configure and still reuse ConfigureEntity for the key and columns. Column names are the
 * interface's property names, and the schema and table names come from nested constant holders.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using dalrimex.Licensing.Core.Domain.ClientLevels;

namespace dalrimex.Licensing.Core.Persistence
{
    public abstract class ClientLevelConfiguration<TClientLevel> :
        IEntityTypeConfiguration<TClientLevel>
        where TClientLevel : class, IClientLevel
    {
        public virtual void Configure(EntityTypeBuilder<TClientLevel> builder)
        {
            // Sets where the table lives first, then applies the shared key and column mapping.
            builder.ToTable(Table.Name, Table.Schema);

            ConfigureEntity(builder);
        }

        internal struct Columns
        {
            public const string Id = nameof(IClientLevel.Id);
            public const string ClientId = nameof(IClientLevel.ClientId);
            public const string ServiceLevel = nameof(IClientLevel.ServiceLevel);
            public const string StartDate = nameof(IClientLevel.StartDate);
            public const string EndDate = nameof(IClientLevel.EndDate);
        }

        internal struct Table
        {
            public const string Schema = "licensing";
            public const string Name = "ClientLevel";
        }

        protected void ConfigureEntity(EntityTypeBuilder<TClientLevel> builder)
        {
            builder.HasKey(t => t.Id);

            // The database fills the key with PostgreSQL's uuid_generate_v4(), which comes from
            // the uuid-ossp extension.
            builder.Property(t => t.Id)
                .HasColumnName(Columns.Id)
                .HasDefaultValueSql("uuid_generate_v4()")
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

            // Only EndDate lacks IsRequired, so its column accepts null whenever the property type
            // does.
            builder.Property(t => t.EndDate)
                .HasColumnName(Columns.EndDate);
        }
    }
}
