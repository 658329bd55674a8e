/*
 * Compares preparing an insert command once per batch with preparing it once for the whole
 * connection. The global setup opens the database, creates the table and builds the people list.
 * It also builds one command with five typed parameters and prepares it, and this command lives
 * until cleanup. The baseline builds, prepares and disposes a fresh command on every call. The
 * second benchmark only rebinds the values on the long-lived command. Both insert every row in one
 * transaction and return the summed affected-row counts, for example 50 when Lenght is 50.
 */
using BenchmarkDotNet.Attributes;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper","Command")]
public class DapperPreparedLifetime : DapperBenchmarkBase
{
    [Params(10,50,200)]public int Lenght { get; set; }
    private const string Database="DapperPreparedLifetime.db";
    private SqliteDbFactory factory=null!; private SqliteConnection connection=null!;
    private List<Infraestrutura.PessoaBanco> pessoas=null!;
    private const string Sql="insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
    /// <summary>
    /// These parameter handles belong to persistentCommand, so writing their Value fields changes
    /// what its next execution inserts.
    /// </summary>
    private SqliteCommand persistentCommand=null!; private SqliteParameter persistentId=null!; private SqliteParameter persistentNome=null!; private SqliteParameter persistentEmail=null!; private SqliteParameter persistentIdade=null!; private SqliteParameter persistentEstado=null!;
    [GlobalSetup] public void Setup(){ (factory, connection)=CreateConnection(Database,SqliteOptions.Default,false); CreatePessoaTable(connection); pessoas=CreatePessoas(Lenght, seed:1); persistentCommand=connection.CreateCommand(); persistentCommand.CommandText=Sql; persistentId=persistentCommand.Parameters.Add("@Id",SqliteType.Integer); persistentNome=persistentCommand.Parameters.Add("@Nome",SqliteType.Text); persistentEmail=persistentCommand.Parameters.Add("@Email",SqliteType.Text); persistentIdade=persistentCommand.Parameters.Add("@Idade",SqliteType.Integer); persistentEstado=persistentCommand.Parameters.Add("@Estado",SqliteType.Text); persistentCommand.Prepare(); }
    [IterationSetup] public void IterationSetup()=>TruncatePessoaTable(connection);
    /// <summary>
    /// The command is disposed before the connection is discarded, since the command depends on
    /// that connection.
    /// </summary>
    [GlobalCleanup] public void Cleanup(){ persistentCommand.Dispose(); DiscardConnection(factory,connection,Database,false);} 
    /// <summary>
    /// Everything from command creation to Prepare is repeated on each call, so it counts toward
    /// this benchmark's time.
    /// </summary>
    [Benchmark(Baseline=true)] public int PreparedPerBatch() { var total=0; using var tx=connection.BeginTransaction(); using var command=connection.CreateCommand(); command.Transaction=tx; command.CommandText=Sql; var id=command.Parameters.Add("@Id",SqliteType.Integer); var nome=command.Parameters.Add("@Nome",SqliteType.Text); var email=command.Parameters.Add("@Email",SqliteType.Text); var idade=command.Parameters.Add("@Idade",SqliteType.Integer); var estado=command.Parameters.Add("@Estado",SqliteType.Text); command.Prepare(); foreach(var p in pessoas){id.Value=p.Id;nome.Value=p.Nome;email.Value=p.Email;idade.Value=p.Idade;estado.Value=p.Estado;total+=command.ExecuteNonQuery();} tx.Commit(); return total; }
    /// <summary>
    /// A new transaction is opened on every call, so it must be attached to the reused command
    /// before it executes.
    /// </summary>
    [Benchmark] public int PreparedPerConnection() { var total=0; using var tx=connection.BeginTransaction(); persistentCommand.Transaction=tx; foreach(var p in pessoas){persistentId.Value=p.Id;persistentNome.Value=p.Nome;persistentEmail.Value=p.Email;persistentIdade.Value=p.Idade;persistentEstado.Value=p.Estado;total+=persistentCommand.ExecuteNonQuery();} tx.Commit(); return total; }
}
