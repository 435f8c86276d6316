/*
 * Describes one client's contract, with its service tier and a start and end date.
 */
namespace dalrimex.Licensing.Core.Domain.Contracts;

public interface IContract
{
	Guid Id { get; set; }
	string Name { get; set; }
    Guid ClientId { get; set; }
    ClientServiceLevel ServiceLevel { get; set; }
    DateTime StartDate { get; set; }
    DateTime EndDate { get; set; }
}
