/*
 * Specification over licenses that matches one id exactly, or any id in a given set; an empty set
 * matches nothing.
 */
using Ardalis.Specification;

namespace dalrimex.Licensing.Core.Domain.Licenses.Specifications;

public class LicenseByIdSpec : Specification<ILicense>
{
    public LicenseByIdSpec(Guid id)
    {
        Query.Where(x => x.Id == id);
    }

    public LicenseByIdSpec(IEnumerable<Guid> ids)
    {
        Query.Where(x => ids.Contains(x.Id));
    }
}
