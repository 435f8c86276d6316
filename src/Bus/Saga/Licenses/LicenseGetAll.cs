/*
 * Defines the license get-all messages in the same shape as the other get-all files. An id-only
 * command and response sit beside a full Command and a Response whose items are Data records
 * implementing ILicense. The records hold no logic, and their private copy constructors serve with
 * expressions.
 */
namespace dalrimex.Licensing.Core.Bus.Saga.Licenses;

#region usings

using System.Diagnostics.CodeAnalysis;
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Contracts;
using dalrimex.Licensing.Core.Domain.Licenses;

#endregion

public static class LicenseGetAll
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

        /// <summary>
        /// Copying is handed to the base copy constructor, so whatever EntityResponseGetAllBase
        /// holds is copied there rather than in this record.
        /// </summary>
        [SetsRequiredMembers]
        private Response(Response original) : base(original) { }
    }

    public sealed record Data : ILicense
    {
        public Data()
        {
        }

        [SetsRequiredMembers]
        private Data(Data original)
        {
            // Copies all four properties; a property added to Data must be added here as well, or
            // a with copy will leave it at its default.
            Id = original.Id;
            ContractId = original.ContractId;
            ModuleId = original.ModuleId;
            CreatedAt = original.CreatedAt;
        }

        public Guid Id { get; set; }

        public Guid ContractId { get; set; }

        public Guid ModuleId { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
