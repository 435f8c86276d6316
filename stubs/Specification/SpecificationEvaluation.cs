// Stand-in for Ardalis.Specification.EntityFrameworkCore, which the registry does not serve:
// applies a specification's Where criteria to a query through Ardalis.Specification's own evaluator.
namespace Ardalis.Specification.EntityFrameworkCore;

public static class QueryableExtensions
{
    public static IQueryable<T> WithSpecification<T>(this IQueryable<T> source, ISpecification<T> specification)
        where T : class
    {
        return WhereEvaluator.Instance.GetQuery(source, specification);
    }
}
