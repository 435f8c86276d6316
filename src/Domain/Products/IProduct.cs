/*
 * Describes a named product with an integer Order; modules point to it through ProductId.
 */
namespace dalrimex.Licensing.Core.Domain.Products;

public interface IProduct
{
    Guid Id { get; set; }
    string Name { get; set; }
    int Order { get; set; }
}
