// Stand-in for the maker's bus framework (dalrimex.Bus.Replication), which cannot be had:
// the base of the replication consumers, delivered to by MassTransit.
using dalrimex.Bus.Saga.Services;
using MassTransit;

namespace dalrimex.Bus.Replication;

/// <summary>
/// A MassTransit consumer whose typed Consume returns the result of handling the message.
/// </summary>
public abstract class MessageConsumerBase<TMessage, TResult> : IConsumer<TMessage>
    where TMessage : class
{
    protected MessageConsumerBase(SagaBusContext sagaBusContext)
    {
    }

    public abstract Task<TResult> Consume(ConsumeContext<TMessage> context);

    /// <summary>
    /// Runs the handler on the context and returns its result.
    /// </summary>
    protected Task<TResult> Consume(ConsumeContext<TMessage> context,
        Func<ConsumeContext<TMessage>, Task<TResult>> handler)
    {
        return handler(context);
    }

    Task IConsumer<TMessage>.Consume(ConsumeContext<TMessage> context)
    {
        return Consume(context);
    }
}
