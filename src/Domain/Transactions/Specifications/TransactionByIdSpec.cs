/*
 * Specification over transactions that matches one id exactly, or any id in a given set of ids; an
 * empty set matches nothing.
 */
using Ardalis.Specification;

namespace dalrimex.Licensing.Core.Domain.Transactions.Specifications;

public class TransactionByIdSpec : Specification<ITransaction>
{
    public TransactionByIdSpec(Guid id)
    {
        Query.Where(x => x.Id == id);
    }

    public TransactionByIdSpec(IEnumerable<Guid> ids)
    {
        Query.Where(x => ids.Contains(x.Id));
    }
}
