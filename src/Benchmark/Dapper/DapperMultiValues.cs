using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Multi-rows insert — many rows in a SINGLE SQL command, with parameterization, measured
/// for different numbers of rows per command inside one transaction.
/// Limited to 199 rows/command: 999 variables/command is the default of SQLITE_MAX_VARIABLE_NUMBER in
/// SQLite &lt; 3.32.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Command")]
public class DapperMultiValues : DapperBenchmarkBase
{
    private global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteDbFactory factory = null!;
    private Microsoft.Data.Sqlite.SqliteConnection connection = null!;
    private List<global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco> pessoas = null!;
    private MultiValuesInserter inserter = null!;

    [Params(2000)]
    public int Lenght { get; set; }

    [Params(1, 5, 10, 25, 50, 100, 199)]
    public int RowsPerCommand { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (this.factory, this.connection) = CreateConnection($"DapperMultiValues_{this.RowsPerCommand}.db");
        CreatePessoaTable(this.connection);
        this.pessoas = CreatePessoas(this.Lenght);
        // With Lenght 2000 and 199 rows per command there are 10 full commands and one of 10 rows;
        // each row uses 5 parameters, so 199 rows take 995.
        this.inserter = new MultiValuesInserter(this.RowsPerCommand);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(this.connection);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(this.factory, this.connection, $"DapperMultiValues_{this.RowsPerCommand}.db");

    [Benchmark]
    public async Task<int> Insert()
    {
        using var transaction = this.connection.BeginTransaction();
        // NoSync awaits without returning to the captured context.
        var total = await this.inserter.Insert(this.pessoas, this.connection, transaction).NoSync();
        transaction.Commit();
        return total;
    }
}
