/*
 * Defines the request and response records for fetching all contracts. IdsCommand pairs with an
 * IdsResponse whose items are Guid values, and Command pairs with a Response whose items are Data
 * records. Both responses build on EntityResponseGetAllBase. Each private constructor is the
 * record's copy constructor, which a with expression calls.
 */
namespace dalrimex.Licensing.Core.Bus.Saga.Contracts;

#region usings

using System.Diagnostics.CodeAnalysis;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Contracts;
using dalrimex.Licensing.Core.Domain.Contracts;

#endregion

public static class ContractGetAll
{
    #region Ids

    public sealed record IdsCommand
    {
        public IdsCommand()
        {
        }

        /// <summary>
        /// The command has no properties, so its copy constructor copies nothing; the attribute
        /// lets it count as setting every required member.
        /// </summary>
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

    public sealed record Data : IContract
    {
        public Data()
        {
            // Name is required, so callers of this constructor must still set it in an object
            // initializer; the empty string keeps it non-null until then.
            Name = string.Empty;
        }

        [SetsRequiredMembers]
        private Data(Data original)
        {
            // Copies each property by hand, so a with expression yields a full copy; a property
            // added to Data needs a line here or copies leave it at its default.
            Id = original.Id;
            Name = original.Name;
            ClientId = original.ClientId;
            ServiceLevel = original.ServiceLevel;
            StartDate = original.StartDate;
            EndDate = original.EndDate;
        }

        public Guid Id { get; set; }

        public required string Name { get; set; }

        public Guid ClientId { get; set; }

        public ClientServiceLevel ServiceLevel { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }
    }
}
