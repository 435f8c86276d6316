/*
 * Records a credit amount for a client, classified by TransactionType; OperationId and ModuleId
 * are nullable, so a transaction may carry neither.
 */
namespace dalrimex.Licensing.Core.Domain.Transactions;

public interface ITransaction
{
    Guid Id { get; set; }
    Guid ClientId { get; set; }
    Guid? OperationId { get; set; }
    Guid? ModuleId { get; set; }
    TransactionType Type { get; set; }
    DateTime Date { get; set; }
    int CreditAmount { get; set; }
    string User { get; set; }
    string Description { get; set; }
}
