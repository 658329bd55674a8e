/*
 * Holds four benchmark classes, each comparing two ways of doing one task. Two of them work
 * against SQLite through Dapper. Their GlobalSetup opens a database file per parameter set,
 * creates the Pessoa table and builds the person list once. Their IterationSetup then empties the
 * table so every measured run inserts the same rows into an empty table. The list-capacity and
 * SQL-building sweeps touch no database and only allocate.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using System.Text;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Sweeps em que cada benchmark mede uma única decisão de design:
///
///   DapperAsyncSweep          — custo de usar ExecuteAsync em vez de Execute
///                               para inserções linha a linha.
///
///   DapperBeginModeSweep      — DEFERRED/IMMEDIATE/EXCLUSIVE via BEGIN explícito
///                               contra BeginTransaction() do provedor.
///
///   DapperListCapacitySweep   — List&lt;T&gt; sem capacidade inicial contra
///                               List&lt;T&gt; dimensionada de antemão.
///
///   DapperStringCreateSweep   — montagem de SQL por interpolação contra
///                               StringBuilder reaproveitado.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase11")]
public class DapperAsyncSweep : DapperBenchmarkBase
{
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(200)]
    public int Lenght {get;set;}

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DAS_sweep.db", SqliteOptions.Default with
        {
            Profile = SqlitePragmaProfile.Realistic, Name = "async_sweep",
        });
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght,1);
    }

    [IterationSetup]
    public void IterationSetup()
        => TruncatePessoaTable(connection);

    /// <summary>Baseline — Execute síncrono, sem máquina de await.</summary>
    [Benchmark(Baseline = true)]
    public int Sync()
    {
        int total = 0;
        foreach(var p in pessoas)
            total += connection.Execute("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)", p);
        return total;
    }

    /// <summary>Async — cada chamada passa pela máquina de await, mesmo completando síncrona.</summary>
    [Benchmark]
    public int Async()
        => ExecuteAsync().GetAwaiter().GetResult();

    private async Task<int> ExecuteAsync()
    {
        int total = 0;
        foreach(var p in pessoas)
            total += await connection.ExecuteAsync("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)", p);
        return total;
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase13")]
public class DapperBeginModeSweep : DapperBenchmarkBase
{
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params("DEFERRED", "IMMEDIATE", "EXCLUSIVE")]
    public string BeginMode {get;set;} = "DEFERRED";

    [Params(200)]
    public int Lenght {get;set;}

    /// <summary>
    /// Runs once per BeginMode value, and the file name includes the mode, e.g. DBM_EXCLUSIVE.db,
    /// so each mode uses its own database.
    /// </summary>
    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DBM_" + BeginMode + ".db", SqliteOptions.Default with
        {
            Profile = SqlitePragmaProfile.Realistic, Name = BeginMode,
        });
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght,1);
    }

    [IterationSetup]
    public void IterationSetup()
        => TruncatePessoaTable(connection);

    /// <summary>Transação aberta por BeginTransaction() com o modo padrão do provedor.</summary>
    [Benchmark(Baseline = true)]
    public int BeginStandard()
    {
        int total = 0;
        // The begin mode is left to the provider, and tx is passed to every Execute so each insert
        // runs inside it.
        using var tx = connection.BeginTransaction();
        foreach(var p in pessoas)
            total += connection.Execute("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)", p, tx);
        tx.Commit();
        return total;
    }

    /// <summary>Modo forçado por BEGIN explícito, sem passar por BeginTransaction().</summary>
    [Benchmark]
    public int BeginExplicit()
    {
        int total = 0;
        // BeginMode is concatenated into the statement, giving e.g. BEGIN IMMEDIATE, and its
        // values come only from the Params list.
        connection.Execute("BEGIN " + BeginMode);
        foreach(var p in pessoas)
            total += connection.Execute("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)", p);
        connection.Execute("COMMIT");
        return total;
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase14")]
public class DapperListCapacitySweep : DapperBenchmarkBase
{
    [Params(200, 2000)]
    public int Lenght {get;set;}

    [Benchmark(Baseline = true)]
    public int WithoutCapacity()
    {
        // Starting empty, the list grows by doubling from 4. For 200 items it allocates backing
        // arrays of 4 through 256, 7 arrays in all. For 2000 items it allocates 4 through 2048, 10
        // arrays, copying the items each time.
        var list = new List<PessoaBanco>();
        for(int i = 0; i < Lenght; i++)
            list.Add(new PessoaBanco { Id = i, Nome = $"Pessoa {i}" });
        return list.Count;
    }

    [Benchmark]
    public int WithCapacity()
    {
        // Sized to Lenght up front, the list allocates one backing array and never regrows.
        var list = new List<PessoaBanco>(Lenght);
        for(int i = 0; i < Lenght; i++)
            list.Add(new PessoaBanco { Id = i, Nome = $"Pessoa {i}" });
        return list.Count;
    }
}

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase14")]
public class DapperStringCreateSweep
{
    [Params(200)]
    public int Lenght {get;set;}

    [Benchmark(Baseline = true)]
    public int StringInterpolation()
    {
        int total = 0;
        for(int i = 0; i < Lenght; i++)
        {
            var sql = $"insert into Pessoa (Id, Nome, Email, Idade, Estado) values ({i}, 'Nome_{i}', 'email_{i}@x.com', {i}, 'SP')";
            total += sql.Length;
        }
        return total;
    }

    [Benchmark]
    public int StringBuilder()
    {
        // One builder serves every row; Clear sets the length to zero and keeps the capacity
        // already grown.
        var sb = new StringBuilder();
        for(int i = 0; i < Lenght; i++)
        {
            sb.Clear();
            sb.Append("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (");
            sb.Append(i);
            sb.Append(", 'Nome_");
            sb.Append(i);
            sb.Append("', 'email_");
            sb.Append(i);
            sb.Append("@x.com', ");
            sb.Append(i);
            sb.Append(", 'SP')");
        }
        // Returns only the length of the statement built for the final i.
        return sb.Length;
    }
}
