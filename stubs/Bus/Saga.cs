// Stand-in for the maker's bus framework (dalrimex.Bus.Saga.*), which cannot be had:
// the saga instance, the activity base, the get-all response base and the is-up command.
using dalrimex.Bus.Contracts;
using dalrimex.Bus.Saga.Persistence;
using MassTransit;

namespace dalrimex.Bus.Saga.Services
{
    /// <summary>
    /// Handed to every consumer; it carries nothing that the consumers read.
    /// </summary>
    public class SagaBusContext
    {
    }
}

namespace dalrimex.Bus.Saga.Persistence
{
    /// <summary>
    /// Saga instance of the state machines that run the activities.
    /// </summary>
    public class SagaState : SagaStateMachineInstance
    {
        public Guid CorrelationId { get; set; }
        public string CurrentState { get; set; } = string.Empty;
    }
}

namespace dalrimex.Bus.Saga.Contracts
{
    public record IsUpCommand;
}

namespace dalrimex.Bus.Saga
{
    /// <summary>
    /// A state machine activity over SagaState; Execute goes on with the next behavior.
    /// </summary>
    public abstract class ActivityBase<TMessage> : IStateMachineActivity<SagaState, TMessage>
        where TMessage : class
    {
        public virtual Task Execute(BehaviorContext<SagaState, TMessage> context, IBehavior<SagaState, TMessage> next)
        {
            return next.Execute(context);
        }

        public Task Faulted<TException>(BehaviorExceptionContext<SagaState, TMessage, TException> context,
            IBehavior<SagaState, TMessage> next) where TException : Exception
        {
            return next.Faulted(context);
        }

        public void Probe(ProbeContext context)
        {
            context.CreateScope(GetType().Name);
        }

        public void Accept(StateMachineVisitor visitor)
        {
            visitor.Visit(this);
        }
    }

    /// <summary>
    /// Base of the get-all responses; Data starts as an empty list.
    /// </summary>
    public abstract record EntityResponseGetAllBase<T> : IDataMessage<T>
    {
        public IList<T> Data { get; set; } = new List<T>();
    }
}
