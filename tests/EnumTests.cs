/*
 * Checks that replicated enum values land in PostgreSQL enum columns. Each column's type name and
 * value are read back as text with raw SQL.
 */
using dalrimex.Licensing.Core.Bus.Replication.Contracts;
using dalrimex.Licensing.Core.Bus.Replication.Transactions;
using dalrimex.Licensing.Core.Domain.Contracts;
using dalrimex.Licensing.Core.Domain.Transactions;
using MassTransit;
using Npgsql;

namespace dalrimex.Licensing.Tests;

public class EnumTests : BusTest
{
    [Fact]
    public async Task Type_and_ServiceLevel_are_stored_as_the_PostgreSQL_enums()
    {
        var id = NewId.NextGuid();
        await Publish(new TransactionEvent.Created { Id = id, Type = TransactionType.RightOfUse, Date = Today });
        // The contract takes the same id, so the WHERE on both tables yields exactly one joined
        // row.
        await Publish(new ContractEvent.Created { Id = id, ServiceLevel = ClientServiceLevel.Premium, StartDate = Today, EndDate = Today });

        await using var connection = new NpgsqlConnection(ConnectionString);
        await connection.OpenAsync();
        await using var command = new NpgsqlCommand(
            """
            SELECT pg_typeof(t."Type")::text, t."Type"::text, pg_typeof(c."ServiceLevel")::text, c."ServiceLevel"::text
            FROM licensing."Transaction" t, licensing."Contract" c WHERE t."Id" = @id AND c."Id" = @id
            """, connection);
        command.Parameters.AddWithValue("id", id);
        await using var reader = await command.ExecuteReaderAsync();
        Assert.True(await reader.ReadAsync());
        // pg_typeof gives schema-qualified snake-case type names, and the labels are snake-cased
        // too: RightOfUse reads back as right_of_use and Premium as premium.
        Assert.Equal(["licensing.transaction_type", "right_of_use", "licensing.client_service_level", "premium"],
            Enumerable.Range(0, 4).Select(reader.GetString));
    }
}
