/*
 * Measures what it costs to store and load a 35-field vehicle aggregate through Dapper, either
 * spread over typed columns or packed into one blob per row by one of six serializers. Setup
 * builds the vehicle list once and creates a write table (E_) and a read table (L_) for each
 * suffix. It then fills every read table in one transaction with the same vehicles, so each read
 * benchmark decodes the same data. Before each iteration the write tables are emptied, so every
 * write benchmark inserts the same ids into an empty table. Writes go through WriteBlob or the
 * typed insert, reads through ReadBlob or the typed query, and each returns a row count.
 */
using System.Data;
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

/// <summary>
/// Gravacao e leitura de um <see cref="VeiculoTeste"/> (35 props) por Dapper UTILIZANDO CADA COLUNA,
/// e o mesmo agregado armazenado como BLOB (<see cref="VeiculoSerializadoBanco"/>) e desserializado pelos formatos
/// mapeados: JSON (reflection/source-gen), MemoryPack, MessagePack, MessagePack Typeless e
/// protobuf-net. 200 linhas; tabelas de escrita truncadas por iteracao.
/// </summary>
[BenchmarkCategory("Dapper", "Serialization")]
public class DapperSerialization : DapperBenchmarkBase
{
    /// <summary>
    /// Os sufixos de benchmark e as respectivas tabelas se derivam de um unico array, para nunca divergirem.
    /// </summary>
    private static readonly string[] Suffixes = ["Typed", "Json", "JsonSourceGen", "Memory", "Pack", "PackTypeless", "Proto"];

    /// <summary>
    /// Linha crua do BLOB para o Query tipado (uma projecao no proprio SQL esbarra na limitacao de aliases do Dapper).
    /// </summary>
    private sealed class BlobRow { public long Id { get; set; } public byte[] Entidade { get; set; } = null!; }

    /// <summary>
    /// The same file name goes to CreateConnection in setup and to DiscardConnection in cleanup, so
    /// both act on one database.
    /// </summary>
    private const string Database = "DapperSerialization.db";
    /// <summary>
    /// VeiculoColumns and VeiculoParameters must list the same 35 names in the same order, because
    /// the insert pairs them by position; ReadTyped reuses the column list so Dapper maps each
    /// column by name.
    /// </summary>
    private const string VeiculoColumns =
        "Id, Nome, Email, Idade, Dado1, Dado2, Dado3, Dado4, Dado5, Dado6, Dado7, Dado8, Dado9, Dado10, Dado11, Dado12, Dado13, Dado14, Dado15, Dado16, Dado17, Dado18, Dado19, Dado20, Dado21, Dado22, Dado23, Dado24, Dado25, Dado26, Dado27, Dado28, Dado29, Dado30, Estado";

    private const string VeiculoParameters =
        "@Id, @Nome, @Email, @Idade, @Dado1, @Dado2, @Dado3, @Dado4, @Dado5, @Dado6, @Dado7, @Dado8, @Dado9, @Dado10, @Dado11, @Dado12, @Dado13, @Dado14, @Dado15, @Dado16, @Dado17, @Dado18, @Dado19, @Dado20, @Dado21, @Dado22, @Dado23, @Dado24, @Dado25, @Dado26, @Dado27, @Dado28, @Dado29, @Dado30, @Estado";

    /// <summary>
    /// Starts with a space and an opening parenthesis because it is appended right after the table
    /// name in the create statement.
    /// </summary>
    private const string VeiculoDdl =
        " (Id int primary key, Nome text, Email text, Idade int, Dado1 real, Dado2 real, Dado3 real, Dado4 real, Dado5 real, Dado6 real, Dado7 real, Dado8 real, Dado9 real, Dado10 real, Dado11 real, Dado12 real, Dado13 real, Dado14 real, Dado15 real, Dado16 real, Dado17 real, Dado18 real, Dado19 real, Dado20 real, Dado21 real, Dado22 real, Dado23 real, Dado24 real, Dado25 real, Dado26 real, Dado27 real, Dado28 real, Dado29 real, Dado30 real, Estado text)";

    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private List<VeiculoTeste> veiculos = null!;

    [Params(200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection(Database, SqliteOptions.Default, IsMobile);

        // Ids run from 1 to Lenght inclusive, so with 200 they are 1..200 and every primary key is
        // distinct.
        veiculos = new List<VeiculoTeste>(Lenght);
        for (int i = 1; i <= Lenght; i++) veiculos.Add(CreateVeiculo(i));

        // Uma tabela de escrita (E_) e uma de leitura (L_) por formato.
        foreach (var s in Suffixes)
        {
            // Only the Typed suffix gets the full column layout; every other table gets just Id
            // and a blob column, which is the shape WriteBlob and ReadBlob expect.
            string ddl = s == "Typed" ? VeiculoDdl : " (Id int primary key, Entidade blob)";
            // "if not exists" keeps setup from failing when the table is already in the file.
            connection.Execute($"create table if not exists E_{s}{ddl}");
            connection.Execute($"create table if not exists L_{s}{ddl}");
        }

        // All read-table inserts, 200 vehicles times 7 tables = 1400 rows, share this one
        // transaction and are committed together.
        using var t = connection.BeginTransaction();

        // As tabelas de leitura sao preenchidas uma unica vez, com os mesmos veiculos usados pelas escritas.
        foreach (var v in veiculos)
        {
            connection.Execute($"insert into L_Typed ({VeiculoColumns}) values ({VeiculoParameters})", AdaptadorVeiculoBanco.ParaBanco(v), t);
            connection.Execute("insert into L_Json (Id, Entidade) values (@Id, @Entidade)", AdaptadorVeiculoBanco.ParaBancoJson(v), t);
            connection.Execute("insert into L_JsonSourceGen (Id, Entidade) values (@Id, @Entidade)", AdaptadorVeiculoBanco.ParaBancoJsonSourceGen(v), t);
            connection.Execute("insert into L_Memory (Id, Entidade) values (@Id, @Entidade)", AdaptadorVeiculoBanco.ParaBancoMemory(v), t);
            connection.Execute("insert into L_Pack (Id, Entidade) values (@Id, @Entidade)", AdaptadorVeiculoBanco.ParaBancoPack(v), t);
            connection.Execute("insert into L_PackTypeless (Id, Entidade) values (@Id, @Entidade)", AdaptadorVeiculoBanco.ParaBancoPackTypeless(v), t);
            connection.Execute("insert into L_Proto (Id, Entidade) values (@Id, @Entidade)", AdaptadorVeiculoBanco.ParaBancoProto(v), t);
        }

        t.Commit();
    }

    [IterationSetup]
    public void IterationSetup()
    {
        // Only the E_ tables are cleared. The L_ tables keep their rows across iterations, so
        // every read sees the same 200 rows.
        foreach (var s in Suffixes) connection.Execute($"delete from E_{s}");
    }

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, Database, IsMobile);

    [Benchmark(Baseline = true)]
    public int WriteTyped()
    {
        // Sums the affected-row count that Execute returns for each single-row insert, giving 200
        // for a full run.
        int total = 0;
        using (var transaction = connection.BeginTransaction())
        {
            // Every insert is bound to the transaction, and the commit comes only after the loop,
            // so the run pays for one commit rather than one per row.
            foreach (var veiculo in veiculos) total += connection.Execute($"insert into E_Typed ({VeiculoColumns}) values ({VeiculoParameters})", AdaptadorVeiculoBanco.ParaBanco(veiculo), transaction);

            transaction.Commit();
        }

        return total;
    }

    [Benchmark]
    public int WriteJson() => WriteBlob("E_Json", AdaptadorVeiculoBanco.ParaBancoJson);

    [Benchmark]
    public int WriteJsonSourceGen() => WriteBlob("E_JsonSourceGen", AdaptadorVeiculoBanco.ParaBancoJsonSourceGen);

    [Benchmark]
    public int WriteMemory() => WriteBlob("E_Memory", AdaptadorVeiculoBanco.ParaBancoMemory);

    [Benchmark]
    public int WritePack() => WriteBlob("E_Pack", AdaptadorVeiculoBanco.ParaBancoPack);

    [Benchmark]
    public int WritePackTypeless() => WriteBlob("E_PackTypeless", AdaptadorVeiculoBanco.ParaBancoPackTypeless);

    [Benchmark]
    public int WriteProto() => WriteBlob("E_Proto", AdaptadorVeiculoBanco.ParaBancoProto);

    /// <summary>
    /// Select is lazy; Count enumerates it, which is what makes ParaModelo run for every row that
    /// was read.
    /// </summary>
    [Benchmark]
    public int ReadTyped() => connection.Query<VeiculoBanco>($"select {VeiculoColumns} from L_Typed").Select(AdaptadorVeiculoBanco.ParaModelo).Count();

    [Benchmark]
    public int ReadJson() => ReadBlob("L_Json", AdaptadorVeiculoBanco.ParaModeloJson);

    [Benchmark]
    public int ReadJsonSourceGen() => ReadBlob("L_JsonSourceGen", AdaptadorVeiculoBanco.ParaModeloJsonSourceGen);

    [Benchmark]
    public int ReadMemory() => ReadBlob("L_Memory", AdaptadorVeiculoBanco.ParaModeloMemory);

    [Benchmark]
    public int ReadPack() => ReadBlob("L_Pack", AdaptadorVeiculoBanco.ParaModeloPack);

    [Benchmark]
    public int ReadPackTypeless() => ReadBlob("L_PackTypeless", AdaptadorVeiculoBanco.ParaModeloPackTypeless);

    [Benchmark]
    public int ReadProto() => ReadBlob("L_Proto", AdaptadorVeiculoBanco.ParaModeloProto);

    /// <summary>
    /// The table name is interpolated into the SQL, so it must be one of the fixed E_ names. The
    /// serialize delegate supplies the Id/Entidade pair bound to the parameters.
    /// </summary>
    private int WriteBlob(string table, Func<VeiculoTeste, VeiculoSerializadoBanco> serialize)
    {
        int total = 0;
        using (var transaction = connection.BeginTransaction())
        {
            foreach (var veiculo in veiculos) total += connection.Execute($"insert into {table} (Id, Entidade) values (@Id, @Entidade)", serialize(veiculo), transaction);

            transaction.Commit();
        }

        return total;
    }

    /// <summary>
    /// Id is read as long and narrowed to int for VeiculoSerializadoBanco; ids up to Lenght fit.
    /// Count drives the lazy Select, so deserialize runs once per row.
    /// </summary>
    private int ReadBlob(string table, Func<VeiculoSerializadoBanco, VeiculoTeste> deserialize) =>
        connection.Query<BlobRow>($"select Id, Entidade from {table}").Select(row => deserialize(new VeiculoSerializadoBanco((int)row.Id, row.Entidade))).Count();

    private static VeiculoTeste CreateVeiculo(int id) => new(
        new IdentidadeVeiculoTeste(id),
        $"Veiculo {id}",
        $"email_{id}@email.com",
        id,
        1, 2, 3, 4, 5, 6, 7, 8, 9, 10,
        11, 12, 13, 14, 15, 16, 17, 18, 19, 20,
        21, 22, 23, 24, 25, 26, 27, 28, 29, 30,
        "SP");
}
