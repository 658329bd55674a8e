/*
 * Serializes each vehicle with MemoryPack and stores it as a blob, in two ways: through Dapper
 * with a fresh byte array per row, or through one prepared native statement fed from a reused
 * buffer. Setup creates the Entidade table and builds the Lenght vehicles once. Before each
 * iteration the table is emptied, so both methods insert Ids 1..Lenght without key conflicts, and
 * both return the number of rows written.
 */
using System.Buffers;

using BenchmarkDotNet.Attributes;

using SQLitePCL;

using Dapper;

using MemoryPack;

using Microsoft.Data.Sqlite;

using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// The same MemoryPack serializer compared across two write strategies, to show whether buffer
/// reuse buys anything over allocating a fresh byte[] per row:
///
///   WriteMemoryBoxed - byte[] from Serialize, bound through Dapper's Execute
///   WriteMemoryPooled - a reused ArrayBufferWriter, bound + stepped through one explicitly
///                      prepared sqlite3_stmt reused over a single transaction
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Serialization")]
public class DapperBufferedSerialization : DapperBenchmarkBase
{
    private const string Database = "DapperBufferedSerialization.db";

    private const string InsertSqlNamed = "insert into Entidade (Id, Entidade) values (@Id, @Entidade)";
    /// <summary>
    /// The native path binds parameters by index, 1 for Id and 2 for the blob, so it uses
    /// positional placeholders.
    /// </summary>
    private const string InsertSqlPositional = "insert into Entidade (Id, Entidade) values (?, ?)";

    private SqliteDbFactory factory;
    private SqliteConnection connection;
    private List<VeiculoTeste> veiculos;

    [Params(200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(Database, SqliteOptions.Default);
        connection.Execute("create table if not exists Entidade (Id int primary key, Entidade blob)");

        veiculos = new List<VeiculoTeste>(Lenght);
        for (var i = 1; i <= Lenght; i++) veiculos.Add(CreateVeiculo(i));
    }

    [IterationSetup]
    public void IterationSetup() => connection.Execute("delete from Entidade");

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database);

    [Benchmark(Baseline = true)]
    public int WriteMemoryBoxed()
    {
        var count = 0;
        using var transaction = connection.BeginTransaction();
        foreach (var veiculo in veiculos)
        {
            var banco = AdaptadorVeiculoBanco.ParaBanco(veiculo);
            var serialized = MemoryPackSerializer.Serialize(banco);
            count += connection.Execute(InsertSqlNamed, new { Id = veiculo.Identidade.Valor, Entidade = serialized }, transaction);
        }

        transaction.Commit();
        return count;
    }

    [Benchmark]
    public int WriteMemoryPooled()
    {
        // The raw sqlite3 handle is taken from the Microsoft.Data.Sqlite connection; it is null
        // when the connection is not open.
        var db = connection.Handle ?? throw new InvalidOperationException("Connection has no native handle; is it open?");
        var writer = new ArrayBufferWriter<byte>(4096);

        var count = 0;
        using var transaction = connection.BeginTransaction();
        // The statement is prepared after the transaction begins and disposed by the using block
        // before Commit runs.
        ThrowIfError(raw.sqlite3_prepare_v2(db, InsertSqlPositional, out var statement), db);
        using (statement)
        {
            foreach (var veiculo in veiculos)
            {
                // the writer is reused and cleared per row, so each bind carries only the current payload
                writer.Clear();
                var veiculoBanco = AdaptadorVeiculoBanco.ParaBanco(veiculo);
                MemoryPackSerializer.Serialize(ref writer, ref veiculoBanco);

                raw.sqlite3_bind_int64(statement, 1, veiculo.Identidade.Valor);
                // WrittenSpan covers only the bytes written since Clear, so the blob is exactly
                // the current row's payload.
                raw.sqlite3_bind_blob(statement, 2, writer.WrittenSpan);

                var result = raw.sqlite3_step(statement);
                // An insert step that succeeds returns SQLITE_DONE. Any other code goes to
                // ThrowIfError, which throws for anything other than SQLITE_OK.
                if (result != raw.SQLITE_DONE) ThrowIfError(result, db);

                count++;
                // Resetting and clearing the bindings returns the prepared statement to a state
                // where it can be bound and stepped again for the next row.
                raw.sqlite3_reset(statement);
                raw.sqlite3_clear_bindings(statement);
            }
        }

        transaction.Commit();
        return count;
    }

    private static void ThrowIfError(int resultCode, sqlite3 db)
    {
        // Adds the connection's current SQLite error message text to the result code.
        if (resultCode != raw.SQLITE_OK) throw new InvalidOperationException($"SQLite error {resultCode}: {raw.sqlite3_errmsg(db).utf8_to_string()}");
    }
    
    /// <summary>
    /// Every vehicle gets the same thirty float values and differs only in its Id-derived fields,
    /// so payload sizes stay close from row to row.
    /// </summary>
    private static VeiculoTeste CreateVeiculo(int id) =>
        new(new IdentidadeVeiculoTeste(id), $"Veiculo {id}", $"email_{id}@email.com", id,
            1f, 2f, 3f, 4f, 5f, 6f, 7f, 8f, 9f, 10f, 11f, 12f, 13f, 14f, 15f, 16f, 17f, 18f, 19f, 20f,
            21f, 22f, 23f, 24f, 25f, 26f, 27f, 28f, 29f, 30f, "SP");
}
