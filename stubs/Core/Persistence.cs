// Stand-in for the maker's framework (dalrimex.Core.Extensions.Persistence), which cannot be had:
// snake-casing of PostgreSQL type names, handed on to Npgsql's own name translator.
using Npgsql.NameTranslation;

namespace dalrimex.Core.Extensions.Persistence;

public static class StringExtensions
{
    /// <summary>
    /// "licensing.TransactionType" becomes "licensing.transaction_type": each dot-separated part
    /// is translated as HasPostgresEnum translates a name, and the dots are kept.
    /// </summary>
    public static string ToSnakeCase(this string name)
    {
        return string.Join('.', name.Split('.').Select(part => NpgsqlSnakeCaseNameTranslator.ConvertToSnakeCase(part)));
    }
}
