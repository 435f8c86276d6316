using dalrimex.Licensing.Core;
using Microsoft.EntityFrameworkCore;

namespace dalrimex.Licensing.Example;

/// <summary>
/// The local store: the six entity configurations, the uuid-ossp extension that their keys'
/// defaults need, and the licensing enum types.
/// </summary>
public class LicensingDbContext(DbContextOptions<LicensingDbContext> options) : DbContext(options)
{
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.HasPostgresExtension("uuid-ossp");
        modelBuilder.UseLicensingEnums();
        modelBuilder.ApplyConfigurationsFromAssembly(typeof(LicensingDbContext).Assembly);
    }
}
