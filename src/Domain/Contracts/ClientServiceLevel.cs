/*
 * Lists a contract's three service tiers; Growth is zero and so the default.
 */
namespace dalrimex.Licensing.Core.Domain.Contracts;

public enum ClientServiceLevel
{
    Growth,
    Plus,
    Premium
}
