/*
 * Defines the module replication messages. Created and Updated have the same shape: id, product
 * id, name and order, and both implement IModule. Deleted carries only an id. The bulk records
 * wrap lists of each kind.
 */
using System;
using System.Collections.Generic;

using dalrimex.Bus.Contracts;
using dalrimex.Licensing.Core.Domain.Modules;

namespace dalrimex.Licensing.Core.Bus.Replication.Modules;

public static class ModuleEvent
{
    public record Created : IModule
    {
        public Guid Id { get; set; }
        public Guid ProductId { get; set; }
        public string Name { get; set; } = string.Empty;
        public int Order { get; set; }
    }


    public record Updated : IModule
    {
        public Guid Id { get; set; }
        public Guid ProductId { get; set; }
        public string Name { get; set; } = string.Empty;
        public int Order { get; set; }
    }


    public record Deleted
    {
        public Guid Id { get; set; }
    }


    /// <summary>
    /// The constraint lets Data hold Created or any subtype of it. Data starts as an empty list, so
    /// a new bulk message with no items set has zero items rather than null.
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
