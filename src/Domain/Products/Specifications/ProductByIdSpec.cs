/*
 * Specification over products that matches one id exactly, or any id in a given set; an empty set
 * matches nothing.
 */
using Ardalis.Specification;

namespace dalrimex.Licensing.Core.Domain.Products.Specifications;

public class ProductByIdSpec : Specification<IProduct>
{
    public ProductByIdSpec(Guid id)
    {
        Query.Where(x => x.Id == id);
    }

    public ProductByIdSpec(IEnumerable<Guid> ids)
    {
        Query.Where(x => ids.Contains(x.Id));
    }
}
