/*
 * Compares ways of assigning primary keys while inserting Lenght rows into SQLite: an in-memory
 * counter, select max(Id)+1, AUTOINCREMENT, the implicit rowid read back with last_insert_rowid,
 * and a random Guid stored as text or as a blob. Each strategy writes to its own table created in
 * Setup. IterationSetup empties all six tables and sqlite_sequence, so every iteration starts from
 * empty tables and restarted counters.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[BenchmarkCategory("Dapper", "Identity")]
[Config(typeof(BenchmarkConfig))]
public class DapperIdentity:DapperBenchmarkBase
{
    [Params(200)] 
    public int Lenght { get; set; }
    
    private const string Database = "DapperIdentity.db";

    private global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteDbFactory? factory;
    private SqliteConnection? connection;

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection)=CreateConnection(Database);

        // Declared int primary key rather than integer primary key, so in SQLite Id is not an
        // alias of the rowid and gets its own unique index, unlike PessoaRowid.
        connection.Execute("create table if not exists PessoaCounter (Id int primary key, Nome text, Email text, Idade int, Estado text)");
        connection.Execute("create table if not exists PessoaMax (Id int primary key, Nome text, Email text, Idade int, Estado text)");
        connection.Execute("create table if not exists PessoaAuto (Id integer primary key autoincrement, Nome text, Email text, Idade int, Estado text)");
        connection.Execute("create table if not exists PessoaRowid (Id integer primary key, Nome text, Email text, Idade int, Estado text)");
        connection.Execute("create table if not exists PessoaGuidText (Id text primary key, Nome text, Email text, Idade int, Estado text)");
        connection.Execute("create table if not exists PessoaGuidBlob (Id blob primary key, Nome text, Email text, Idade int, Estado text)");
        // Inserting and then deleting a row leaves PessoaAuto empty but records its AUTOINCREMENT
        // counter in sqlite_sequence.
        connection.Execute("insert into PessoaAuto (Nome) values ('seed'); delete from PessoaAuto;");
    }

    /// <summary>
    /// Clearing sqlite_sequence resets the AUTOINCREMENT counter, so Autoincrement numbers its rows
    /// from 1 again in each iteration.
    /// </summary>
    [IterationSetup]
    public void IterationSetup()
        => connection.Execute("delete from PessoaCounter; delete from PessoaMax; delete from PessoaAuto; delete from PessoaRowid; delete from PessoaGuidText; delete from PessoaGuidBlob; delete from sqlite_sequence;");

    [GlobalCleanup]
    public void Cleanup()
        => DiscardConnection(factory, connection, Database);

    [Benchmark(Baseline = true)]
    public int MemoryCounter()
    {
        int total = 0;
        int id = 0;
        for (int i = 0; i < Lenght; i++)
        {
            // Ids run from 1 to Lenght within a call and do not clash because IterationSetup has
            // emptied PessoaCounter.
            id++;
            total += connection.Execute(
                "insert into PessoaCounter (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)",
                new { Id = id, Nome = $"Pessoa {id}", Email = $"email_{id}@email.com", Idade = id, Estado = "SP" });
        }

        return total;
    }

    [Benchmark]
    public int SelectMaxId()
    {
        int total = 0;
        for (int i = 0; i < Lenght; i++)
        {
            // max(Id) on an empty table yields NULL, read as null and turned into 0, so the first
            // id is 1; with five rows stored, max is 5 and the next id is 6. This costs an extra
            // query per row.
            int id = (connection.ExecuteScalar<int?>("select max(Id) from PessoaMax") ?? 0) + 1;
            total += connection.Execute(
                "insert into PessoaMax (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)",
                new { Id = id, Nome = $"Pessoa {id}", Email = $"email_{id}@email.com", Idade = id, Estado = "SP" });
        }

        return total;
    }

    [Benchmark]
    public int Autoincrement()
    {
        int total = 0;
        for (int i = 0; i < Lenght; i++)
        {
            total += connection.Execute(
                "insert into PessoaAuto (Nome, Email, Idade, Estado) values (@Nome, @Email, @Idade, @Estado)",
                new { Nome = $"Pessoa {i}", Email = $"email_{i}@email.com", Idade = i, Estado = "SP" });
        }

        return total;
    }

    [Benchmark]
    public long ImplicitRowid()
    {
        long id = 0;
        for (int i = 0; i < Lenght; i++)
        {
            connection.Execute(
                "insert into PessoaRowid (Nome, Email, Idade, Estado) values (@Nome, @Email, @Idade, @Estado)",
                new { Nome = $"Pessoa {i}", Email = $"email_{i}@email.com", Idade = i, Estado = "SP" });
            // Reads the rowid that the insert just assigned on this connection; on the emptied
            // table rowids run 1 to Lenght, so the method returns 200, not a row count.
            id = connection.ExecuteScalar<long>("select last_insert_rowid()");
        }

        return id;
    }

    [Benchmark]
    public int GuidText()
    {
        int total = 0;
        for (int i = 0; i < Lenght; i++)
        {
            // The default Guid format yields a 36-character string key.
            string id = Guid.NewGuid().ToString();
            total += connection.Execute(
                "insert into PessoaGuidText (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)",
                new { Id = id, Nome = $"Pessoa {i}", Email = $"email_{i}@email.com", Idade = i, Estado = "SP" });
        }

        return total;
    }

    [Benchmark]
    public int GuidBlob()
    {
        int total = 0;
        for (int i = 0; i < Lenght; i++)
        {
            // ToByteArray yields the Guid's 16 bytes as the blob key.
            byte[] id = Guid.NewGuid().ToByteArray();
            total += connection.Execute(
                "insert into PessoaGuidBlob (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)",
                new { Id = id, Nome = $"Pessoa {i}", Email = $"email_{i}@email.com", Idade = i, Estado = "SP" });
        }

        return total;
    }
}
