/*
 * Message records for fetching all transactions, as ids only (IdsCommand, IdsResponse) or full
 * Data records (Command, Response), with replies built on EntityResponseGetAllBase.
 */
using dalrimex.Bus.Saga;
using dalrimex.Licensing.Core.Domain.Transactions;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Saga.Transactions;

public static class TransactionGetAll
{
  public sealed record IdsCommand;


  public sealed record IdsResponse : EntityResponseGetAllBase<Guid>
  {
    private IdsResponse(IdsResponse original) : base(original)
    { }

    public IdsResponse()
    { }
  }


  public sealed record Command;


  public sealed record Response : EntityResponseGetAllBase<Data>
  {
    private Response(Response original) : base(original)
    { }

    /// <summary>
    /// Declaring a copy constructor suppresses the implicit parameterless one, so it is restated to
    /// allow creating an empty reply.
    /// </summary>
    public Response()
    { }
  }


  public sealed record Data : ITransaction
  {
    public Guid Id { get; set; }

    public Guid ClientId { get; set; }

    public Guid? OperationId { get; set; }

    public Guid? ModuleId { get; set; }

    public TransactionType Type { get; set; }

    public DateTime Date { get; set; }

    public int CreditAmount { get; set; }

    /// <summary>
    /// null! gives User no real default, so senders must set it, while Description, OperationId and
    /// ModuleId may stay null.
    /// </summary>
    public string User { get; set; } = null!;

    public string? Description { get; set; }
  }
}
