/*
 * A command record that adds no members, so only its type sets it apart from other IsUpCommand
 * messages.
 */
using dalrimex.Bus.Saga.Contracts;

namespace dalrimex.Licensing.Core;

public record LicensingIsUp : IsUpCommand;
