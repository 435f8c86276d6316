// Stand-in for the maker's bus framework (dalrimex.Bus.Contracts), which cannot be had:
// the bulk message shape that the replication messages and services share.
namespace dalrimex.Bus.Contracts;

/// <summary>
/// A message carrying a list of items.
/// </summary>
public interface IDataMessage<T>
{
    IList<T> Data { get; }
}
