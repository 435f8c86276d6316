/*
 * Defines the module get-all messages, matching the contract and license files. An id-only command
 * and response return Guid items, and the full pair returns Data records implementing IModule.
 * Every record carries a private copy constructor for with expressions, and responses defer their
 * copying to EntityResponseGetAllBase.
 */
namespace dalrimex.Licensing.Core.Bus.Saga.Modules;

#region usings

using System.Diagnostics.CodeAnalysis;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Contracts;
using dalrimex.Licensing.Core.Domain.Modules;

#endregion

public static class ModuleGetAll
{
    #region Ids

    public sealed record IdsCommand
    {
        public IdsCommand()
        {
        }

        [SetsRequiredMembers]
        private IdsCommand(IdsCommand original)
        {
        }
    }

    public sealed record IdsResponse : EntityResponseGetAllBase<Guid>
    {
        public IdsResponse()
        {
        }

        [SetsRequiredMembers]
        private IdsResponse(IdsResponse original) : base(original) { }
    }
    #endregion

    public sealed record Command
    {
        public Command()
        {
        }

        [SetsRequiredMembers]
        private Command(Command original)
        {
        }
    }

    public sealed record Response : EntityResponseGetAllBase<Data>
    {
        public Response()
        {
        }

        [SetsRequiredMembers]
        private Response(Response original) : base(original) { }
    }

    public sealed record Data : IModule
    {
        public Data()
        {
            // Because Name is required, callers of this public constructor must still assign it in
            // an object initializer; the empty string only keeps it non-null beforehand.
            Name = string.Empty;
        }

        [SetsRequiredMembers]
        private Data(Data original)
        {
            // Copies Id, ProductId, Name and Order one by one, so the attribute's promise that
            // required members are set holds; new properties need a line here too.
            Id = original.Id;
            ProductId = original.ProductId;
            Name = original.Name;
            Order = original.Order;
        }

        public Guid Id { get; set; }

        public Guid ProductId { get; set; }

        public required string Name { get; set; }

        public int Order { get; set; }
    }
}
