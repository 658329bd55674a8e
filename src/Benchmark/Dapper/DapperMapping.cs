using System.Data;
using System.Globalization;
using System.Reflection;
using BenchmarkDotNet.Attributes;
using Dapper;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// SELECT mapping benchmark. The same SELECT is materialized in different ways, isolating the cost
/// of converting columns into objects: Dapper POCO without TypeMap, POCO with TypeMap ([Column] +
/// CustomPropertyTypeMap), dynamic, ValueTuple, a hand-written DataReader loop and an IL.Emit mapper.
/// It also compares reading a DateTimeOffset stored as ISO text through a TypeHandler with reading an
/// epoch long and converting it by hand.
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Mapping")]
public class DapperMapping : DapperBenchmarkBase
{
    private SqliteDbFactory factory = null!;
    private Microsoft.Data.Sqlite.SqliteConnection connection = null!;
    private const string Database = "DapperMapping.db";
    private const string SqlSelect = "select Id, Nome, Email, Idade, Estado from Pessoa limit @Rows";

    [Params(100, 10000)]
    public int Rows { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(Database);
        CreatePessoaTable(connection);
        // Seeds 10000 rows, the largest Rows value, so "limit @Rows" always returns exactly Rows
        // rows in every case.
        Seed(connection, 10000);

        // Handler path table (DateTimeOffset como texto ISO x epoch long).
        connection.Execute("create table if not exists PessoaCreated (Id int primary key, Nome text, Created text)");
        // One transaction around the 10000 seed inserts; without it each insert would commit on
        // its own and setup would run far longer.
        using (var tx = connection.BeginTransaction())
        {
            for (var i = 1; i <= 10000; i++)
            {
                // Created holds the round-trip "O" text with its -03:00 offset, the format the ISO
                // handler reads back; the first row is 2026-01-01T00:01:00.0000000-03:00.
                connection.Execute(
                    "insert into PessoaCreated (Id, Nome, Created) values (@Id, @Nome, @Created)",
                    new { Id = i, Nome = $"Pessoa {i}", Created = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.FromHours(-3)).AddMinutes(i).ToString("O", CultureInfo.InvariantCulture) }, tx);
            }

            tx.Commit();
        }

        // The same instants stored as epoch milliseconds, so the two date legs differ only in
        // storage format and conversion.
        connection.Execute("create table if not exists PessoaCreatedTicks (Id int primary key, Nome text, Created integer)");
        using (var tx = connection.BeginTransaction())
        {
            for (var i = 1; i <= 10000; i++)
            {
                // ToUnixTimeMilliseconds drops the offset; the value read back is a UTC instant,
                // not -03:00 local time.
                connection.Execute(
                    "insert into PessoaCreatedTicks (Id, Nome, Created) values (@Id, @Nome, @Created)",
                    new { Id = i, Nome = $"Pessoa {i}", Created = new DateTimeOffset(2026, 1, 1, 0, 0, 0, TimeSpan.FromHours(-3)).AddMinutes(i).ToUnixTimeMilliseconds() }, tx);
            }

            tx.Commit();
        }

        // TypeMap leg: PessoaReadTypeMap maps each column to the property whose [Column] name matches it.
        // The type map is registered only for PessoaReadTypeMap, so the POCO without TypeMap keeps
        // Dapper's default mapping in the same process.
        SqlMapper.SetTypeMap(
            typeof(PessoaReadTypeMap),
            new CustomPropertyTypeMap(
                typeof(PessoaReadTypeMap),
                (type, column) => type.GetProperties().FirstOrDefault(p => p.GetCustomAttribute<ColumnAttribute>()?.Name == column)));

        // The handler converts DateTimeOffset stored as ISO text.
        SqlMapper.AddTypeHandler(new global::Solribex.Infraestrutura.Dapper.DataAccess.SqliteDateTimeOffsetHandler());

        // IL.Emit mapper: materializes the POCO without Dapper, setting each property directly.
        this.ilEmitMapper = CreateIlEmitMapper();
    }

    private static Func<IDataReader, PessoaReadDefault> CreateIlEmitMapper()
    {
        // skipVisibility lets the emitted code call the POCO constructor and setters without
        // access checks; the method is attached to this module.
        var method = new System.Reflection.Emit.DynamicMethod(
            "MapPessoaIl",
            typeof(PessoaReadDefault),
            [typeof(IDataReader)],
            typeof(DapperMapping).Module,
            skipVisibility: true);
        var il = method.GetILGenerator();
        var recordType = typeof(IDataRecord);

        // new POCO + property (Id, Nome, Email, Idade, Estado).
        il.Emit(System.Reflection.Emit.OpCodes.Newobj, typeof(PessoaReadDefault).GetConstructor(Type.EmptyTypes)!);
        // Ordinals 0..4 must follow the column order of SqlSelect; reordering the SELECT breaks
        // this mapper but not the Dapper legs.
        EmitProperty(il, recordType, nameof(IDataRecord.GetInt32), 0, nameof(PessoaReadDefault.Id));
        EmitProperty(il, recordType, nameof(IDataRecord.GetString), 1, nameof(PessoaReadDefault.Nome));
        EmitProperty(il, recordType, nameof(IDataRecord.GetString), 2, nameof(PessoaReadDefault.Email));
        EmitProperty(il, recordType, nameof(IDataRecord.GetInt32), 3, nameof(PessoaReadDefault.Idade));
        EmitProperty(il, recordType, nameof(IDataRecord.GetString), 4, nameof(PessoaReadDefault.Estado));
        // After the last EmitProperty only the new object is left on the stack, and it is the
        // return value.
        il.Emit(System.Reflection.Emit.OpCodes.Ret);

        return (Func<IDataReader, PessoaReadDefault>)method.CreateDelegate(typeof(Func<IDataReader, PessoaReadDefault>));
    }

    private static void EmitProperty(System.Reflection.Emit.ILGenerator il, Type recordType, string readerMethod, int ordinal, string property)
    {
        // Dup keeps the new object on the stack: the setter call consumes one copy, the other is
        // left for the next property and for Ret.
        il.Emit(System.Reflection.Emit.OpCodes.Dup);
        il.Emit(System.Reflection.Emit.OpCodes.Ldarg_0);
        il.Emit(System.Reflection.Emit.OpCodes.Ldc_I4, ordinal);
        // Typed getters with no IsDBNull check, so a NULL in any column throws during the read.
        il.Emit(System.Reflection.Emit.OpCodes.Callvirt, recordType.GetMethod(readerMethod)!);
        il.Emit(System.Reflection.Emit.OpCodes.Callvirt, typeof(PessoaReadDefault).GetProperty(property)!.SetMethod!);
    }

    private Func<IDataReader, PessoaReadDefault> ilEmitMapper = null!;

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database);

    /// <summary>
    /// Reference SELECT — Dapper POCO without TypeMap.
    /// </summary>
    [Benchmark(Baseline = true)]
    public int QueryPoco() => connection.Query<PessoaReadDefault>(SqlSelect, new { Rows = this.Rows }).Count();

    /// <summary>
    /// Dapper POCO WITH TypeMap (CustomPropertyTypeMap, mapping by the <c>[Column]</c> attribute).
    /// The projection is the same as <c>QueryPoco</c>; the delta is the cost of the TypeMap.
    /// </summary>
    [Benchmark]
    public int QueryTypeMap() => connection.Query<PessoaReadTypeMap>(SqlSelect, new { Rows = this.Rows }).Count();

    /// <summary>
    /// Dynamic rows — each column is read through runtime binding.
    /// </summary>
    [Benchmark]
    public int QueryDynamic()
    {
        var count = 0;
        // Each column access on a dynamic row goes through runtime binding; the comparison exists
        // only to force one such read per row.
        foreach (dynamic row in connection.Query(SqlSelect, new { Rows = this.Rows }))
        {
            if (row.Id >= 0) count++;
        }

        return count;
    }

    /// <summary>
    /// Dapper into a ValueTuple, no POCO (positional mapping, no attributes).
    /// </summary>
    [Benchmark]
    public int QueryValueTuple() => connection.Query<(int Id, string Nome, string Email, int Idade, string Estado)>(SqlSelect, new { Rows = this.Rows }).Count();

    /// <summary>
    /// TypeHandler — DateTimeOffset stored as ISO text and converted by the registered handler
    /// while materializing the POCO.
    /// </summary>
    [Benchmark]
    public int QueryWithTypeHandler() => connection.Query<PessoaReadHandler>("select Id, Nome, Created from PessoaCreated limit @Rows", new { Rows = this.Rows }).Count();

    /// <summary>
    /// Without a handler: read the epoch long and convert it by hand. The delta
    /// vs <c>QueryWithTypeHandler</c> = the handler's cost.
    /// </summary>
    [Benchmark]
    public int QueryWithTicks()
    {
        var count = 0;
        foreach (var row in connection.Query<PessoaReadHandlerTicks>("select Id, Nome, Created from PessoaCreatedTicks limit @Rows", new { Rows = this.Rows }))
        {
            // The Year check is always true; it keeps the conversion from being skipped while
            // paying its cost on every row.
            if (DateTimeOffset.FromUnixTimeMilliseconds(row.Created).Year > 0) count++;
        }

        return count;
    }

    /// <summary>
    /// Direct DataReader; the floor of mapping cost.
    /// </summary>
    [Benchmark]
    public int ManualReader()
    {
        // The rows are kept in a list, as in IlEmitMapper, so both pay for allocating the objects
        // as well as for reading them.
        var pessoas = new List<PessoaReadDefault>();
        using var cmd = connection.CreateCommand();
        cmd.CommandText = SqlSelect;
        cmd.Parameters.AddWithValue("@Rows", this.Rows);
        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            pessoas.Add(new PessoaReadDefault
            {
                Id = reader.GetInt32(0),
                Nome = reader.GetString(1),
                Email = reader.GetString(2),
                Idade = reader.GetInt32(3),
                Estado = reader.GetString(4),
            });
        }

        return pessoas.Count;
    }

    /// <summary>
    /// IL.Emit POCO — same POCO as <c>QueryPoco</c>, built by a dynamic method that creates the
    /// object with <c>Newobj</c> and calls the property setters directly on the reader's values.
    /// </summary>
    [Benchmark]
    public int IlEmitMapper()
    {
        var pessoas = new List<PessoaReadDefault>();
        using var cmd = connection.CreateCommand();
        cmd.CommandText = SqlSelect;
        cmd.Parameters.AddWithValue("@Rows", this.Rows);
        using var reader = cmd.ExecuteReader();
        while (reader.Read())
        {
            pessoas.Add(this.ilEmitMapper(reader));
        }

        return pessoas.Count;
    }
}
