using Dapper;

using Microsoft.Data.Sqlite;

using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Shared fixtures for the Dapper modules. Every module opens its own factory/connection inside
/// setup and releases it in cleanup, and seeds through an explicit SqliteTransaction.
/// </summary>
public abstract class DapperBenchmarkBase : BenchmarkBase
{
    public const string SqlCreatePessoaTable =
        "create table if not exists Pessoa (Id int primary key, Nome text, Email text, Idade int, Estado text)";

    /// <summary>
    /// Opens a connection through SqliteDbFactory (re-creating the file first unless deleteExisting
    /// or deleteFile is false; with createPessoaTable, also creating the Pessoa table) and verifies the
    /// effective journal_mode actually took effect. Options left out are SqliteOptions.Default.
    /// </summary>
    protected static (SqliteDbFactory Factory, SqliteConnection Connection) CreateConnection(
        string database,
        SqliteOptions? options = null,
        bool mobile = false,
        bool deleteExisting = true,
        bool deleteFile = true,
        bool createPessoaTable = false)
    {
        var factory = new SqliteDbFactory(new SqliteFilePathFactory(mobile), options ?? SqliteOptions.Default);
        // On mobile the root is null and SqliteFilePathFactory resolves the location instead of
        // the working directory.
        var root = mobile ? null : Environment.CurrentDirectory;
        // Deleting by default prepares the file afresh, so a run never sees rows left by an earlier one.
        factory.PrepareDatabaseFile(database, deleteExisting && deleteFile, root);

        var connection = factory.CreateConnection(database, root);
        VerifyJournalMode(factory, connection, database);
        if (createPessoaTable) CreatePessoaTable(connection);
        return (factory, connection);
    }

    /// <summary>
    /// Closes the connection, removes every pooled handle and prepares the database file again,
    /// deleting it unless deleteDatabase is false.
    /// </summary>
    protected static void DiscardConnection(SqliteDbFactory factory, SqliteConnection connection, string database, bool isMobile = false, bool deleteDatabase = true)
    {
        connection.Close();
        connection.Dispose();
        // Clearing the pools releases pooled handles still holding the file, which must happen
        // before the file is prepared again.
        SqliteConnection.ClearAllPools();
        factory.PrepareDatabaseFile(database, deleteDatabase, isMobile ? null : Environment.CurrentDirectory);
    }

    protected static void VerifyJournalMode(SqliteDbFactory factory, SqliteConnection connection, string database)
    {
        var expected = factory.Options.EffectiveJournalMode;
        // No check when no journal mode was requested or the database is in memory or temporary,
        // where the requested mode would not apply.
        if (expected is null || database == ":memory:" || database == ":temp:") return;

        var actual = factory.ReadJournalMode(connection);
        // A mismatch throws rather than letting the benchmark measure a different journal mode
        // than the one configured.
        if (!string.Equals(actual, expected, StringComparison.OrdinalIgnoreCase))
            throw new InvalidOperationException($"journal_mode requested '{expected}' but effective '{actual}' in {database}");
    }

    /// <summary>
    /// Builds count people with consecutive Ids starting at seed.
    /// </summary>
    protected static List<PessoaBanco> CreatePessoas(int count, int seed = 1)
    {
        var result = new List<PessoaBanco>(count);
        for (var i = 0; i < count; i++)
        {
            var id = seed + i;
            result.Add(AdaptadorPessoaBanco.ParaBanco(new global::Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa.Pessoa(
                new global::Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa.IdentidadePessoa(id),
                $"Pessoa {id}",
                $"email_{id}@email.com",
                id,
                "SP")));
        }

        return result;
    }

    protected static void CreatePessoaTable(SqliteConnection connection) =>
        connection.Execute(SqlCreatePessoaTable);

    protected static void TruncatePessoaTable(SqliteConnection connection) =>
        connection.Execute("delete from Pessoa");

    /// <summary>
    /// Inserts the given rows with multi-VALUES statements inside an explicit transaction and commits it.
    /// </summary>
    protected static void Seed(SqliteConnection connection, int count, int seed = 1)
    {
        // The inserter is given 199 as its batch argument; the rows are written in one transaction
        // committed once.
        var inserter = new MultiValuesInserter(199);
        using var transaction = connection.BeginTransaction();
        // Blocks on the async insert because setup and these helpers are synchronous.
        inserter.Insert(CreatePessoas(count, seed), connection, transaction).GetAwaiter().GetResult();
        transaction.Commit();
    }

    /// <summary>
    /// One explicit transaction over the single-row statement under test, committed once.
    /// </summary>
    protected static int InsertRawTransaction(SqliteConnection connection, List<PessoaBanco> pessoas)
    {
        int count;
        using var transaction = connection.BeginTransaction();
        count = new RawStatementInserter().Insert(pessoas, connection, transaction).GetAwaiter().GetResult();
        transaction.Commit();
        return count;
    }

    /// <summary>
    /// No transaction at all: every row is its own statement with an implicit commit after it.
    /// </summary>
    protected static int InsertAutocommit(SqliteConnection connection, List<PessoaBanco> pessoas, string sql)
    {
        var count = 0;
        foreach (var pessoa in pessoas) count += connection.Execute(sql, pessoa);
        return count;
    }

    /// <summary>
    /// Full-table read, buffered.
    /// </summary>
    protected static int ReadAllPessoas(SqliteConnection connection, int expectedCount)
    {
        // The expectedCount argument is not compared; the caller gets the row count actually read.
        var rows = connection.Query<PessoaBanco>(
            "SELECT * FROM Pessoa",
            buffered: true).AsList();
        return rows.Count;
    }
}
