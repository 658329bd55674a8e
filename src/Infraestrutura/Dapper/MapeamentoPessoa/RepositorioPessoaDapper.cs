/*
 * Stores Pessoa aggregates in a SQLite table through Dapper, with every method running one SQL
 * statement. If the WorkContext carries a transaction, the statement runs on that transaction and
 * its connection; otherwise it runs on the injected connection. AdaptadorPessoaBanco converts
 * between Pessoa and the PessoaBanco row type. New identities come from an in-memory counter that
 * is seeded once from max(Id) and guarded by identityLock. The Pessoa table must exist, which is
 * what CriarEstrutura ensures.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using System.Buffers;
using System.Data;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.Dapper.Transaction;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoPessoa;

/// <summary>
/// Repositório de pessoas backed por Dapper sobre SqliteConnection.
/// </summary>
/// <remarks>
/// Cada operação executa um único statement SQL, expresso no estilo
/// declarativo do Dapper.
///
/// Serialização: POCO (PessoaBanco) → POCO (Pessoa). Os parâmetros são
/// mapeados automaticamente pelos nomes das propriedades do POCO.
/// </remarks>
public sealed class RepositorioPessoaDapper : RepositorioPessoa, RepositorioLeituraPessoa
{
    private readonly SqliteConnection connection;
    /// <summary>
    /// Null until the first CriarNovaIdentidade call, and after that it holds the last id handed
    /// out.
    /// </summary>
    private int? maxId;
    private readonly object identityLock = new();

    public RepositorioPessoaDapper(SqliteConnection db)
    {
        this.connection = db;
    }

    public async Task Adicionar(Pessoa pessoa, WorkContext? context = null)
    {
        // Dapper mapeia automaticamente os parâmetros pelos nomes das propriedades.
        var sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
        var pessoaBanco = AdaptadorPessoaBanco.ParaBanco(pessoa);
        var tx = context.AsDbTransaction();
        // With no transaction, tx is null, so the command runs on the injected connection and
        // Dapper receives a null transaction.
        var conn = tx?.Connection ?? (IDbConnection)connection;
        await conn.ExecuteAsync(sql, pessoaBanco, transaction: tx).NoSync();
    }

    public async Task<IdentidadePessoa> CriarNovaIdentidade(WorkContext? context = null)
    {
        // The query runs outside the lock because C# does not allow await inside a lock. The ??=
        // keeps any value stored by a concurrent first call, so the counter is not reset. An empty
        // table makes max(Id) null, which seeds 0 and gives id 1; a maximum of 41 gives 42.
        if (this.maxId is null)
        {
            var sql = "select max(Id) from Pessoa";
            var tx = context.AsDbTransaction();
            var conn = tx?.Connection ?? (IDbConnection)connection;
            var maxId = await conn.ExecuteScalarAsync<int?>(sql, transaction: tx).NoSync();
            lock (identityLock)
            {
                this.maxId ??= maxId ?? 0;
            }
        }

        lock (identityLock)
        {
            // Reading and storing under one lock means two calls never receive the same id from
            // the counter.
            var nextId = this.maxId!.Value + 1;
            this.maxId = nextId;
            return new IdentidadePessoa(nextId);
        }
    }

    public async Task Remover(IdentidadePessoa pessoa, WorkContext? context = null)
    {
        var sql = "delete from Pessoa where Id = @Id";
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        await conn.ExecuteAsync(sql, new { Id = pessoa.Valor }, transaction: tx).NoSync();
    }

    public async Task Salvar(Pessoa pessoa, WorkContext? context = null)
    {
        var sql = "update Pessoa set Nome = @Nome, Email = @Email, Idade = @Idade, Estado = @Estado where Id = @Id";
        var pessoaBanco = AdaptadorPessoaBanco.ParaBanco(pessoa);
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        await conn.ExecuteAsync(sql, pessoaBanco, transaction: tx).NoSync();
    }

    public async Task<bool> Existe(IdentidadePessoa identidade, WorkContext? context = null)
    {
        var sql = "select count(1) from Pessoa where Id = @Id";
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        // SQLite returns the count as an integer read as long; any value above zero means the row
        // exists.
        var count = await conn.ExecuteScalarAsync<long>(sql, new { Id = identidade.Valor }, transaction: tx).NoSync();
        return count > 0;
    }

    public async Task<bool> NomeExiste(string nome, WorkContext? context = null)
    {
        // exists(...) yields 0 or 1, so the long comparison works just as in Existe.
        var sql = "select exists(select 1 from Pessoa where Nome = @Nome)";
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        var count = await conn.ExecuteScalarAsync<long>(sql, new { Nome = nome }, transaction: tx).NoSync();
        return count > 0;
    }

    public async Task<Pessoa?> Restaurar(IdentidadePessoa identidade, WorkContext? context = null)
    {
        var sql = "select Id, Nome, Email, Idade, Estado from Pessoa where Id = @Id";
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        var pessoa = await conn.QueryFirstOrDefaultAsync<PessoaBanco>(
            sql, new { Id = identidade.Valor }, transaction: tx).NoSync();
        // QueryFirstOrDefaultAsync gives null when no row matches, and that null is returned
        // instead of a Pessoa.
        return pessoa is null ? null : AdaptadorPessoaBanco.ParaModelo(pessoa);
    }

    /// <summary>
    /// numeroPagina and tamanhoPagina are not used in the query; every row is read and the page,
    /// counted from 0, is taken from the whole set.
    /// </summary>
    public async Task<PaginaResultado<Pessoa>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext? context = null)
    {
        var sql = "select Id, Nome, Email, Idade, Estado from Pessoa";
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        var pessoas = await conn.QueryAsync<PessoaBanco>(sql, transaction: tx).NoSync();
        // Example: numeroPagina 2 and tamanhoPagina 10 skip 20 rows and take the next 10, rows 21
        // to 30 in the order SQLite returns them.
        return AdaptadorPessoaBanco.CriarPaginaResultadoDeDados(pessoas.Skip(numeroPagina * tamanhoPagina).Take(tamanhoPagina));
    }

    public async Task<long> Contar(WorkContext? context = null)
    {
        var sql = "select count(*) from Pessoa";
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        return await conn.ExecuteScalarAsync<long>(sql, transaction: tx).NoSync();
    }

    public async Task CriarEstrutura(WorkContext? context = null)
    {
        // With if not exists, repeated calls leave an existing table and its rows as they are.
        var sql = "create table if not exists Pessoa (Id int primary key, Nome text, Email text, Idade int, Estado text)";
        var tx = context.AsDbTransaction();
        var conn = tx?.Connection ?? (IDbConnection)connection;
        await conn.ExecuteAsync(sql, transaction: tx).NoSync();
    }
}
