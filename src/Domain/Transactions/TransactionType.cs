/*
 * Lists the five kinds of transaction; Purchase is zero and therefore the default value.
 */
namespace dalrimex.Licensing.Core.Domain.Transactions;

public enum TransactionType
{
    Purchase,
    Discount,
    RightOfUse,
    Activation,
    Collection
}
