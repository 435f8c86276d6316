/*
 * Specification over modules that matches one id exactly, or any id in a given set; an empty set
 * matches nothing.
 */
using Ardalis.Specification;

namespace dalrimex.Licensing.Core.Domain.Modules.Specifications;

public class ModuleByIdSpec : Specification<IModule>
{
    public ModuleByIdSpec(Guid id)
    {
        Query.Where(x => x.Id == id);
    }

    public ModuleByIdSpec(IEnumerable<Guid> ids)
    {
        Query.Where(x => ids.Contains(x.Id));
    }
}
