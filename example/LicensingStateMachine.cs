/*
 * One saga over SagaState coordinates the get-all sync. LicensingIsUp creates an instance in
 * Syncing, and while it is there each kind's IdsResponse and Response run that kind's activity.
 * Sync is called once per kind with its message and activity types, so adding a kind takes one
 * more Sync line.
 */
using dalrimex.Bus.Saga;
using dalrimex.Bus.Saga.Persistence;
using dalrimex.Licensing.Core;
using dalrimex.Licensing.Core.Bus.Saga.ClientLevels;
using dalrimex.Licensing.Core.Bus.Saga.Contracts;
using dalrimex.Licensing.Core.Bus.Saga.Licenses;
using dalrimex.Licensing.Core.Bus.Saga.Modules;
using dalrimex.Licensing.Core.Bus.Saga.Products;
using dalrimex.Licensing.Core.Bus.Saga.Transactions;
using MassTransit;

namespace dalrimex.Licensing.Example;

/// <summary>
/// Started by LicensingIsUp; then each kind's IdsResponse runs its ids activity and each Response its
/// get-all activity. Every event is correlated by the message's CorrelationId.
/// </summary>
public class LicensingStateMachine : MassTransitStateMachine<SagaState>
{
    public State Syncing { get; private set; } = null!;

    public Event<LicensingIsUp> IsUp { get; private set; } = null!;

    public LicensingStateMachine()
    {
        InstanceState(x => x.CurrentState);
        // CorrelationId!.Value throws when a message carries no CorrelationId, so publishers must
        // set it, as Program's Send and BusTest's Publish do.
        Event(() => IsUp, e => e.CorrelateById(context => context.CorrelationId!.Value));
        // Only IsUp is accepted in the initial state, so the response events take effect only once
        // an instance is in Syncing.
        Initially(When(IsUp).TransitionTo(Syncing));

        // The ids activity is generic over the local entity type; the full-answer activity takes
        // only the message.
        Sync<ContractGetAll.IdsResponse, ContractGetAllIdsActivityBase<Contract>, ContractGetAll.Response, ContractGetAllActivityBase>();
        Sync<LicenseGetAll.IdsResponse, LicenseGetAllIdsActivityBase<License>, LicenseGetAll.Response, LicenseGetAllActivityBase>();
        Sync<ModuleGetAll.IdsResponse, ModuleGetAllIdsActivityBase<Module>, ModuleGetAll.Response, ModuleGetAllActivityBase>();
        Sync<ProductGetAll.IdsResponse, ProductGetAllIdsActivityBase<Product>, ProductGetAll.Response, ProductGetAllActivityBase>();
        Sync<TransactionGetAll.IdsResponse, TransactionGetAllIdsActivityBase<Transaction>, TransactionGetAll.Response, TransactionGetAllActivityBase>();
        Sync<ClientLevelGetAll.IdsResponse, ClientLevelGetAllIdsActivityBase<ClientLevel>, ClientLevelGetAll.Response, ClientLevelGetAllActivityBase>();
    }

    private void Sync<TIdsResponse, TIdsActivity, TResponse, TActivity>()
        where TIdsResponse : class
        where TIdsActivity : ActivityBase<TIdsResponse>
        where TResponse : class
        where TActivity : ActivityBase<TResponse>
    {
        // Events are named by their message type's full name, which keeps the six kinds' event
        // names distinct.
        var ids = Event<TIdsResponse>(typeof(TIdsResponse).FullName!, e => e.CorrelateById(context => context.CorrelationId!.Value));
        var all = Event<TResponse>(typeof(TResponse).FullName!, e => e.CorrelateById(context => context.CorrelationId!.Value));
        // No transition follows either activity, so the instance stays in Syncing and can take
        // each kind's two responses in any order and more than once.
        During(Syncing,
            When(ids).Activity(x => x.OfType<TIdsActivity>()),
            When(all).Activity(x => x.OfType<TActivity>()));
    }
}
