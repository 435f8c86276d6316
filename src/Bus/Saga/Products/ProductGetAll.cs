/*
 * Message records for fetching all products, as bare ids (IdsCommand, IdsResponse) or full Data
 * records (Command, Response), with replies built on EntityResponseGetAllBase.
 */
using dalrimex.Bus.Saga;
using dalrimex.Licensing.Core.Domain.Products;
using MassTransit;

namespace dalrimex.Licensing.Core.Bus.Saga.Products;

public static class ProductGetAll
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
    /// <summary>
    /// The copy constructor is private because the record is sealed, and it forwards to the base
    /// copy so with-expressions keep the inherited state.
    /// </summary>
    private Response(Response original) : base(original)
    { }

    public Response()
    { }
  }


  public sealed record Data : IProduct
  {
    public Guid Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public int Order { get; set; }

  }
}
