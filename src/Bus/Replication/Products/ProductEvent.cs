/*
 * Defines the product replication messages: Created and Updated carry a product's Id, Name and
 * Order, Deleted carries only the Id, and each bulk record wraps a list of single events.
 */
using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Products;

namespace dalrimex.Licensing.Core.Bus.Replication.Products
{
    public static class ProductEvent
    {
        public record Created : IProduct
        {
            public Guid Id { get; set; }
            /// <summary>
            /// Name defaults to empty, so a message without a name never holds null.
            /// </summary>
            public string Name { get; set; } = string.Empty;
            public int Order { get; set; }
        }

        public record Updated : IProduct
        {
            public Guid Id { get; set; }
            public string Name { get; set; } = string.Empty;
            public int Order { get; set; }
        }

        public record Deleted
        {
            public Guid Id { get; set; }
        }

        /// <summary>
        /// The constraint allows a subtype of Created in the batch, and Data starts as an empty
        /// list rather than null.
        /// </summary>
        public record BulkCreated<TCreated> : IDataMessage<TCreated> where TCreated : Created
        {
            public IList<TCreated> Data { get; set; } = new List<TCreated>();
        }

        public record BulkUpdated<TUpdated> : IDataMessage<TUpdated> where TUpdated : Updated
        {
            public IList<TUpdated> Data { get; set; } = new List<TUpdated>();
        }

        public record BulkDeleted<TDeleted> : IDataMessage<TDeleted> where TDeleted : Deleted
        {
            public IList<TDeleted> Data { get; set; } = new List<TDeleted>();
        }
    }
}
