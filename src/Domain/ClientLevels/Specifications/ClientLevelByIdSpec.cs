/*
 * Query filters that select client levels by one id or by a set of ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ardalis.Specification;

namespace dalrimex.Licensing.Core.Domain.ClientLevels.Specifications
{
    public class ClientLevelByIdSpec : Specification<IClientLevel>
    {
        public ClientLevelByIdSpec(Guid id)
        {
            Query.Where(x => x.Id == id);
        }

        public ClientLevelByIdSpec(IEnumerable<Guid> ids)
        {
            // Matches any level whose Id is in ids; an empty sequence matches none.
            Query.Where(x => ids.Contains(x.Id));
        }
    }
}
