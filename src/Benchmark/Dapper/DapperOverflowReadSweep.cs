using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Escrita e leitura de linhas com payload BLOB abaixo e acima do tamanho de página,
/// num banco criado com páginas de 4096 bytes, para medir o efeito das páginas de overflow.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase23")]
public class DapperOverflowReadSweep : DapperBenchmarkBase
{
    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(512, 4096)]
    public int RowSize {get;set;}

    [Params(2000)]
    public int Lenght {get;set;}

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(
            $"DOR_{RowSize}.db",
            SqliteOptions.Default with { Profile = SqlitePragmaProfile.Realistic, PageSize = 4096, Name = "overflow" });

        // This table has its own BlobData column, so it is created here and not with
        // CreatePessoaTable.
        connection.Execute("create table if not exists Pessoa (Id int primary key, Nome text, Email text, Idade int, Estado text, BlobData blob)");
        pessoas = CreatePessoas(Lenght, 1);
    }

    [IterationSetup]
    public void IterationSetup()
        => connection.Execute("delete from Pessoa");

    /// <summary>
    /// Stores every row with its payload before each ReadWithPayload iteration, outside the
    /// measured time.
    /// </summary>
    [IterationSetup(Target = nameof(ReadWithPayload))]
    public void SeedWithPayload()
    {
        IterationSetup();
        InsertWithPayload();
    }

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, $"DOR_{RowSize}.db");

    [Benchmark]
    public int InsertWithPayload()
    {
        // A fixed seed makes the payload the same in every run. At 4096 bytes, with a 4096-byte
        // page, the row cannot fit in a single page, so it uses overflow pages.
        var payload = new byte[RowSize];
        new Random(42).NextBytes(payload);

        int total = 0;
        using var tx = connection.BeginTransaction();
        foreach(var p in pessoas)
        {
            var row = new { p.Id, p.Nome, p.Email, p.Idade, p.Estado, BlobData = payload };
            total += connection.Execute("insert into Pessoa (Id, Nome, Email, Idade, Estado, BlobData) values (@Id, @Nome, @Email, @Idade, @Estado, @BlobData)", row, tx);
        }
        tx.Commit();
        return total;
    }

    [Benchmark]
    public int ReadWithPayload()
    {
        // SeedWithPayload stored every row with its BlobData, so only the read is measured.
        return connection.Query("SELECT * FROM Pessoa").AsList().Count;
    }
}
