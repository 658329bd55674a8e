/*
 * Benchmarks operational SQLite concerns through Dapper: GC latency modes during bulk inserts,
 * integrity checks, backup methods, schema changes, synchronous settings, and hand-written ADO.NET
 * inserts against Dapper inserts. Each class opens its database in GlobalSetup through the
 * inherited CreateConnection, passing its own file name. It then creates its table itself and
 * either seeds rows or prepares a list of rows to insert. The insert benchmarks rely on an
 * IterationSetup that empties the table first. The migration benchmark relies on a cleanup that
 * undoes its change.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Runs the same raw-transaction insert of Lenght prepared rows under three GC latency modes, with
/// the process default as the baseline the other two are reported against.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase25")]
public class DapperGcLatencyModes : DapperBenchmarkBase
{
    [Params(2000)]
    public int Lenght { get; set; }

    private Microsoft.Data.Sqlite.SqliteConnection? connection;
    private List<PessoaBanco>? pessoas;

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DGL_sweep.db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Benchmark, Name = "gc_latency" }, createPessoaTable: false);
        CreatePessoaTable(connection);
        // The rows are built once here and reused by every invocation, so the measured methods pay
        // only for inserting them.
        pessoas = CreatePessoas(Lenght);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection!);

    [Benchmark(Baseline = true)]
    public int DefaultLatency() => InsertRawTransaction(connection!, pessoas!);

    [Benchmark]
    public int BatchLatency()
    {
        // LatencyMode is process-wide, so the old value is saved for the finally block to restore,
        // and later benchmarks in the same process run under the default.
        var old = System.Runtime.GCSettings.LatencyMode;
        try
        {
            // Batch mode turns off concurrent collection, trading longer pauses for throughput.
            System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.Batch;
            return InsertRawTransaction(connection!, pessoas!);
        }
        finally { System.Runtime.GCSettings.LatencyMode = old; }
    }

    [Benchmark]
    public int LowLatency()
    {
        var old = System.Runtime.GCSettings.LatencyMode;
        try
        {
            // SustainedLowLatency asks the runtime to avoid blocking full collections while the
            // inserts run.
            System.Runtime.GCSettings.LatencyMode = System.Runtime.GCLatencyMode.SustainedLowLatency;
            return InsertRawTransaction(connection!, pessoas!);
        }
        finally { System.Runtime.GCSettings.LatencyMode = old; }
    }
}

/// <summary>
/// Compares SQLite's full integrity_check with the lighter quick_check, which skips verifying that
/// index contents match table rows, on tables of 10000 and 100000 seeded rows.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase27")]
public class DapperIntegrityCheck : DapperBenchmarkBase
{
    [Params(10000, 100000)]
    public int Lenght { get; set; }

    private Microsoft.Data.Sqlite.SqliteConnection? connection;

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DIC_sweep.db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Local, Name = "integrity" }, createPessoaTable: false);
        CreatePessoaTable(connection);
        Seed(connection, Lenght);
    }

    [Benchmark]
    public int IntegrityCheck()
    {
        // ExecuteScalar reads only the first column of the first row, and a healthy database
        // yields the single row "ok", so the result is 2. A null result yields 0.
        var result = connection!.ExecuteScalar<string>("PRAGMA integrity_check");
        return result?.Length ?? 0;
    }

    [Benchmark]
    public int QuickCheck()
    {
        var result = connection!.ExecuteScalar<string>("PRAGMA quick_check");
        return result?.Length ?? 0;
    }
}

/// <summary>
/// Measures two ways to back up a 10000-row database: copying the file after a checkpoint, and
/// SQLite's VACUUM INTO.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase35")]
public class DapperBackupStrategies : DapperBenchmarkBase
{
    [Params(10000)]
    public int Lenght { get; set; }

    private Microsoft.Data.Sqlite.SqliteConnection? connection;
    private string? dbPath;

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DBS_sweep.db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Local, Name = "backup" }, createPessoaTable: false);
        CreatePessoaTable(connection);
        Seed(connection, Lenght);
        // Path of the database file to copy, built from the process's current directory.
        dbPath = Path.Combine(Environment.CurrentDirectory, "DBS_sweep.db");
    }

    [Benchmark(Baseline = true)]
    public int FileCopy()
    {
        var backupPath = dbPath + ".backup";
        // A TRUNCATE checkpoint moves committed pages from the write-ahead log into the main file
        // and empties the log, so copying the main file alone captures every committed row.
        connection!.Execute("PRAGMA wal_checkpoint(TRUNCATE)");
        File.Copy(dbPath!, backupPath, true);
        var size = (int)new FileInfo(backupPath).Length;
        // The copy is deleted once its size is read, so files do not pile up between invocations.
        File.Delete(backupPath);
        return size;
    }

    [Benchmark]
    public int VacuumInto()
    {
        var backupPath = dbPath + ".backup_vacuum";
        // VACUUM INTO writes a compacted copy to the bound path, and SQLite refuses a target file
        // that already exists, so the deletion below is what lets the next invocation run.
        connection!.Execute("VACUUM INTO @backupPath", new { backupPath });
        var size = (int)new FileInfo(backupPath).Length;
        File.Delete(backupPath);
        return size;
    }
}

/// <summary>
/// Times adding a column to a 10000-row table, and reading the schema version number stored in the
/// database header.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase35")]
public class DapperSchemaMigrations : DapperBenchmarkBase
{
    [Params(10000)]
    public int Lenght { get; set; }

    private Microsoft.Data.Sqlite.SqliteConnection? connection;

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DSM_sweep.db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Local, Name = "migration" }, createPessoaTable: false);
        CreatePessoaTable(connection);
        Seed(connection, Lenght);
    }

    [Benchmark]
    public int AddColumn() => connection!.Execute("ALTER TABLE Pessoa ADD COLUMN Telefone text");

    /// <summary>
    /// Drops the column AddColumn added, so its next invocation adds it to the original table again.
    /// </summary>
    [IterationCleanup(Target = nameof(AddColumn))]
    public void DropColumn() => connection!.Execute("ALTER TABLE Pessoa DROP COLUMN Telefone");

    /// <summary>
    /// user_version is an integer kept in the file header, so this read does not touch the table
    /// rows.
    /// </summary>
    [Benchmark]
    public int ReadVersion() => connection!.ExecuteScalar<int>("PRAGMA user_version");
}

/// <summary>
/// Compares one insert in autocommit mode with the same insert in an explicit transaction, under
/// each synchronous setting, which decides how often SQLite waits for data to reach disk.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase31")]
public class DapperFsyncLatency : DapperBenchmarkBase
{
    [Params("NORMAL", "FULL", "OFF")]
    public string Synchronous { get; set; } = "NORMAL";

    private Microsoft.Data.Sqlite.SqliteConnection? connection;

    /// <summary>
    /// The file name includes the Synchronous value, so each parameter value works on a separate
    /// database file.
    /// </summary>
    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DFL_" + Synchronous + ".db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Benchmark, Synchronous = this.Synchronous, Name = this.Synchronous }, createPessoaTable: false);
        connection.Execute("create table if not exists Test (Id int primary key, Data text)");
    }

    [IterationSetup]
    public void IterationSetup() => connection!.Execute("delete from Test");

    [Benchmark]
    public int SingleRowInsert() => connection!.Execute("insert into Test (Id, Data) values (1, 'test')");

    [Benchmark]
    public int TransactionInsert()
    {
        using var tx = connection!.BeginTransaction();
        // Passing tx ties the insert to the open transaction, and the write is made durable at
        // Commit.
        var r = connection.Execute("insert into Test (Id, Data) values (1, 'test')", null, tx);
        tx.Commit();
        return r;
    }
}

/// <summary>
/// Inserts 200 rows in one transaction two ways: a hand-built ADO.NET command reused for every row,
/// and one Dapper Execute call per row, with the ADO.NET version as baseline.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Sweep", "Fase34")]
public class DapperOrmSpectrum : DapperBenchmarkBase
{
    [Params(200)]
    public int Lenght { get; set; }

    private Microsoft.Data.Sqlite.SqliteConnection? connection;
    private List<PessoaBanco>? pessoas;

    [GlobalSetup]
    public void Setup()
    {
        (_, connection) = CreateConnection("DOS_sweep.db", SqliteOptions.Default with { Profile = SqlitePragmaProfile.Benchmark, Name = "orm_spectrum" }, createPessoaTable: false);
        CreatePessoaTable(connection);
        pessoas = CreatePessoas(Lenght);
    }

    [IterationSetup]
    public void IterationSetup() => TruncatePessoaTable(connection!);

    [Benchmark(Baseline = true)]
    public int AdoNetRaw()
    {
        using var cmd = connection!.CreateCommand();
        // The placeholders are named, and each parameter binds to the placeholder of its name.
        cmd.CommandText = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
        // The parameters are created once with fixed SQLite types and the loop only swaps their
        // values, so the command text and parameter objects serve every row.
        var pId = cmd.Parameters.Add("@Id", Microsoft.Data.Sqlite.SqliteType.Integer);
        var pNome = cmd.Parameters.Add("@Nome", Microsoft.Data.Sqlite.SqliteType.Text);
        var pEmail = cmd.Parameters.Add("@Email", Microsoft.Data.Sqlite.SqliteType.Text);
        var pIdade = cmd.Parameters.Add("@Idade", Microsoft.Data.Sqlite.SqliteType.Integer);
        var pEstado = cmd.Parameters.Add("@Estado", Microsoft.Data.Sqlite.SqliteType.Text);
        int r = 0;
        using var tx = connection.BeginTransaction();
        cmd.Transaction = tx;
        foreach (var p in pessoas!)
        {
            pId.Value = p.Id; pNome.Value = p.Nome; pEmail.Value = p.Email;
            pIdade.Value = p.Idade; pEstado.Value = p.Estado;
            // ExecuteNonQuery returns the rows affected, so r ends at the row count: 200 for the
            // default Lenght.
            r += cmd.ExecuteNonQuery();
        }
        tx.Commit();
        return r;
    }

    [Benchmark]
    public int Dapper()
    {
        int r = 0;
        using var tx = connection!.BeginTransaction();
        // Dapper reads the @-named values from the properties of p on each call, and tx keeps
        // every insert inside the single transaction.
        foreach (var p in pessoas!) r += connection.Execute("insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)", p, tx);
        tx.Commit();
        return r;
    }
}
