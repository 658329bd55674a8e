/*
 * Times inserting 1000 rows through Dapper into tables that differ only in schema, with one SQLite
 * file per profile. Global setup runs the profile's DDL and builds the rows once. Each iteration
 * first empties the table, then Insert writes every row inside one transaction.
 */
using System.Collections.Generic;
using Dapper;
using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;

[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Dapper", "Schema")]
public class DapperSchemaWrite : DapperBenchmarkBase
{
    /// <summary>
    /// ParamsSource turns each profile's name, DDL and table name into one benchmark case. In
    /// SQLite, integer primary key aliases the rowid but int primary key does not, and
    /// WithEmailIndex runs two statements from one DDL string.
    /// </summary>
    public static IEnumerable<SchemaProfile> Schemas => new[]
    {
        new SchemaProfile("IntPk", "create table PessoaIntPk (Id int primary key, Nome text, Email text, Idade int, Estado text)", "PessoaIntPk"),
        new SchemaProfile("IntegerPk", "create table PessoaIntegerPk (Id integer primary key, Nome text, Email text, Idade int, Estado text)", "PessoaIntegerPk"),
        new SchemaProfile("WithoutRowid", "create table PessoaWithoutRowid (Id integer primary key, Nome text, Email text, Idade int, Estado text) without rowid", "PessoaWithoutRowid"),
        new SchemaProfile("WithEmailIndex", "create table PessoaIndex (Id integer primary key, Nome text, Email text, Idade int, Estado text); create index IxPessoaEmail on PessoaIndex (Email)", "PessoaIndex"),
        new SchemaProfile("TextAffinity", "create table PessoaText (Id text primary key, Nome text, Email text, Idade text, Estado text)", "PessoaText")
    };

    private SqliteDbFactory factory = null!;
    private SqliteConnection connection = null!;
    private List<PessoaBanco> pessoas = null!;

    [ParamsSource(nameof(Schemas))]
    public SchemaProfile Schema { get; set; }

    [Params(1000)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        (factory, connection) = CreateConnection("DapperSchema_" + Schema.Name + ".db");
        connection.Execute(Schema.Ddl);
        pessoas = CreatePessoas(Lenght, 1);
    }

    [IterationSetup]
    public void IterationSetup() => connection.Execute("delete from " + Schema.Table);

    [GlobalCleanup]
    public void Cleanup() => DiscardConnection(factory, connection, "DapperSchema_" + Schema.Name + ".db");

    [Benchmark]
    public int Insert()
    {
        var commandText = "insert into " + Schema.Table +
            " (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";

        var affected = 0;
        // One transaction around all inserts avoids a commit per row. affected sums the per-row
        // counts, so it equals the list length when every insert succeeds.
        using (var transaction = connection.BeginTransaction())
        {
            foreach (var pessoa in pessoas)
                affected += connection.Execute(commandText, pessoa, transaction);

            transaction.Commit();
        }

        return affected;
    }
}
