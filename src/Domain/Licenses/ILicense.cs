/*
 * Links a contract to a module by their ids and records a creation time.
 */
namespace dalrimex.Licensing.Core.Domain.Licenses;

public interface ILicense
{
    Guid Id { get; set; }
    Guid ContractId { get; set; }
    Guid ModuleId { get; set; }
    DateTime CreatedAt { get; set; }
}
