/*
 * Describes a named module tied to a product through ProductId, with an integer Order.
 */
namespace dalrimex.Licensing.Core.Domain.Modules;

public interface IModule
{
    Guid Id { get; set; }
    Guid ProductId { get; set; }
    string Name { get; set; }
    int Order { get; set; }
}
