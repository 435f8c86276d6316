/*
 * Specification over contracts that matches one id exactly, or any id in a given set; an empty set
 * matches nothing.
 */
using Ardalis.Specification;

namespace dalrimex.Licensing.Core.Domain.Contracts.Specifications;

public class ContractByIdSpec : Specification<IContract>
{
    public ContractByIdSpec(Guid id)
    {
        Query.Where(x => x.Id == id);
    }

    public ContractByIdSpec(IEnumerable<Guid> ids)
    {
        Query.Where(x => ids.Contains(x.Id));
    }
}
