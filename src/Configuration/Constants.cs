/*
 * Holds the Postgres schema name as a compile-time constant.
 */
namespace dalrimex.Licensing.Core.Configuration;

public static class Constants
{
    public static class Postgres
    {
        public const string Schema = "licensing";
    }
}
