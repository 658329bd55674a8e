/*
 * Measures lookups on the Pessoa table's Email column for each index strategy and both table
 * sizes, and every combination gets its own SQLite file named from Index and Rows. Setup seeds the
 * table, builds the chosen index and runs ANALYZE. For the covering strategy it then checks the
 * query plan before any benchmark runs, so a plan that skips the index stops the run rather than
 * skewing results.
 */
using System.Data;
using Dapper;
using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Schema")]
public class DapperSchemaRead : DapperBenchmarkBase
{
    private const int Queries = 200;

    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;

    [Params(IndexStrategy.None, IndexStrategy.Simple, IndexStrategy.Covering)]
    public IndexStrategy Index { get; set; }

    [Params(1000, 100000)]
    public int Rows { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection($"{nameof(DapperSchemaRead)}_{Index}_{Rows}.db");
        CreatePessoaTable(connection);
        Seed(connection, Rows, seed: 1);

        // None matches no case and leaves the table without an extra index.
        switch (Index)
        {
            case IndexStrategy.Simple:
                connection.Execute("create index IxPessoaEmail on Pessoa (Email)");
                break;
            case IndexStrategy.Covering:
                connection.Execute("create index IxPessoaEmailCovering on Pessoa (Email, Id, Nome, Idade, Estado)");
                break;
        }

        // ANALYZE gathers table and index statistics that SQLite's planner uses when deciding
        // whether to use an index.
        connection.Execute("analyze", commandType: CommandType.Text);

        if (Index == IndexStrategy.Covering)
            VerifyCoveringIndexUsed();
    }

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, $"{nameof(DapperSchemaRead)}_{Index}_{Rows}.db");

    [Benchmark]
    public int FetchByEmail()
    {
        int count = 0;
        for (var query = 0; query < Queries; query++)
        {
            // Multiplying by 37 spreads lookups across the table while keeping ids within 1..Rows.
            // With Rows 1000, query 30 gives 1110 % 1000 + 1 = 111.
            var id = query * 37 % Rows + 1;
            count += connection.Query<PessoaBanco>(
                "select Id, Nome, Email, Idade, Estado from Pessoa where Email = @Email",
                new { Email = $"email_{id}@email.com" }).Count();
        }

        return count;
    }

    [Benchmark]
    public long CountByEmailPrefix()
    {
        long count = 0;
        for (var query = 0; query < Queries; query++)
            count += connection.ExecuteScalar<long>(
                "select count(*) from Pessoa where Email = @Email",
                new { Email = $"email_{query % Rows + 1}@email.com" });

        return count;
    }

    private void VerifyCoveringIndexUsed()
    {
        var plan = connection.Query(
            "explain query plan select Id, Nome, Email, Idade, Estado from Pessoa where Email = @Email",
            new { Email = "email_1@email.com" });

        // Joins the detail text of each plan row. The check needs SQLite to report a covering
        // index for the exact query FetchByEmail runs.
        var details = string.Join(" | ", plan.Select(row => (string)row.detail));
        if (!details.Contains("COVERING INDEX", StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException($"Expected a covering index scan, got query plan: {details}");
    }
}
