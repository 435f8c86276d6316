/*
 * Local entity records for the six licensing kinds, each implementing its Core domain interface,
 * plus one empty configuration subclass per entity that closes a Core generic configuration over
 * it. LicensingDbContext applies the configurations found in this assembly. AutoMapper in
 * LicensingRegistrations maps each domain interface onto these records. The generic consumer
 * services and activities are instantiated with them. Being records, they print their property
 * values, which Program's table dump relies on.
 */
using dalrimex.Licensing.Core.Domain.ClientLevels;
using dalrimex.Licensing.Core.Domain.Contracts;
using dalrimex.Licensing.Core.Domain.Licenses;
using dalrimex.Licensing.Core.Domain.Modules;
using dalrimex.Licensing.Core.Domain.Products;
using dalrimex.Licensing.Core.Domain.Transactions;
using dalrimex.Licensing.Core.Persistence;
using ClientServiceLevel = dalrimex.Licensing.Core.Domain.Contracts.ClientServiceLevel;
using LevelOfClient = dalrimex.Licensing.Core.Domain.ClientLevels.ClientServiceLevel;

namespace dalrimex.Licensing.Example;

/// <summary>
/// The calling service's entities: one per domain interface, each mapped by its configuration below.
/// </summary>
public record Contract : IContract
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public Guid ClientId { get; set; }
    /// <summary>
    /// This is the Contracts ClientServiceLevel, a different enum from the one ClientLevel uses
    /// under the same name; the two using aliases above keep them apart.
    /// </summary>
    public ClientServiceLevel ServiceLevel { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}

public record License : ILicense
{
    public Guid Id { get; set; }
    public Guid ContractId { get; set; }
    public Guid ModuleId { get; set; }
    public DateTime CreatedAt { get; set; }
}

public record Module : IModule
{
    public Guid Id { get; set; }
    public Guid ProductId { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Order { get; set; }
}

public record Product : IProduct
{
    public Guid Id { get; set; }
    public string Name { get; set; } = string.Empty;
    public int Order { get; set; }
}

/// <summary>
/// User and Description are nullable: their columns' nullability follows these CLR types.
/// </summary>
public record Transaction : ITransaction
{
    public Guid Id { get; set; }
    public Guid ClientId { get; set; }
    public Guid? OperationId { get; set; }
    public Guid? ModuleId { get; set; }
    public TransactionType Type { get; set; }
    public DateTime Date { get; set; }
    public int CreditAmount { get; set; }
    public string? User { get; set; }
    public string? Description { get; set; }
}

public record ClientLevel : IClientLevel
{
    public Guid Id { get; set; }
    public Guid ClientId { get; set; }
    /// <summary>
    /// LevelOfClient is the ClientLevels enum, aliased so it does not clash with the Contracts
    /// ClientServiceLevel in this file.
    /// </summary>
    public LevelOfClient ServiceLevel { get; set; }
    public DateTime StartDate { get; set; }
    /// <summary>
    /// Nullable, so a client level may have no end date, as the example's Created event leaves it.
    /// </summary>
    public DateTime? EndDate { get; set; }
}

/// <summary>
/// Empty bodies: each subclass only fixes the entity type, giving one concrete configuration class
/// per table.
/// </summary>
public class ContractEntityConfiguration : ContractConfiguration<Contract>;

public class LicenseEntityConfiguration : LicenseConfiguration<License>;

public class ModuleEntityConfiguration : ModuleConfiguration<Module>;

public class ProductEntityConfiguration : ProductConfiguration<Product>;

public class TransactionEntityConfiguration : TransactionConfiguration<Transaction>;

public class ClientLevelEntityConfiguration : ClientLevelConfiguration<ClientLevel>;
