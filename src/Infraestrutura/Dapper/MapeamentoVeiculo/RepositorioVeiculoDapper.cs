/*
 * Reads and writes Veiculo rows in SQLite through Dapper, converting between VeiculoTeste and its
 * row shape with AdaptadorVeiculoBanco. Every method asks the optional WorkContext for a database
 * transaction. When one is returned, the statement runs on that transaction's connection and joins
 * it; otherwise it runs on the constructor's connection with no transaction. The insert and both
 * selects share the column strings below, so the column order and the Dado/Data naming have to
 * stay in step. The table has to exist first, which CriarEstrutura provides.
 */
using System;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Framework.Modelo.Transaction;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Dapper.Transaction;
using Solribex.Infraestrutura.Modelo.Identificacao;
using Microsoft.Data.Sqlite;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoVeiculo;

    public sealed class RepositorioVeiculoDapper : RepositorioVeiculoTeste, RepositorioLeituraVeiculoTeste
    {
        /// <summary>
        /// Target column list for the insert, paired by position with Parameters: 35 entries each
        /// (Id, Nome, Email, Idade, Data1 to Data30, Estado), so adding or moving a column means
        /// changing both.
        /// </summary>
        const string Columns = "Id, Nome, Email, Idade, Data1, Data2, Data3, Data4, Data5, Data6, Data7, Data8, Data9, Data10, Data11, Data12, Data13, Data14, Data15, Data16, Data17, Data18, Data19, Data20, Data21, Data22, Data23, Data24, Data25, Data26, Data27, Data28, Data29, Data30, Estado";
        const string Parameters = "@Id, @Nome, @Email, @Idade, @Dado1, @Dado2, @Dado3, @Dado4, @Dado5, @Dado6, @Dado7, @Dado8, @Dado9, @Dado10, @Dado11, @Dado12, @Dado13, @Dado14, @Dado15, @Dado16, @Dado17, @Dado18, @Dado19, @Dado20, @Dado21, @Dado22, @Dado23, @Dado24, @Dado25, @Dado26, @Dado27, @Dado28, @Dado29, @Dado30, @Estado";
        /// <summary>
        /// Aliases each DataN column as DadoN, because Dapper maps result columns to members by
        /// name when it fills VeiculoBanco.
        /// </summary>
        const string SelectColumns = $"Id, Nome, Email, Idade, Data1 as Dado1, Data2 as Dado2, Data3 as Dado3, Data4 as Dado4, Data5 as Dado5, Data6 as Dado6, Data7 as Dado7, Data8 as Dado8, Data9 as Dado9, Data10 as Dado10, Data11 as Dado11, Data12 as Dado12, Data13 as Dado13, Data14 as Dado14, Data15 as Dado15, Data16 as Dado16, Data17 as Dado17, Data18 as Dado18, Data19 as Dado19, Data20 as Dado20, Data21 as Dado21, Data22 as Dado22, Data23 as Dado23, Data24 as Dado24, Data25 as Dado25, Data26 as Dado26, Data27 as Dado27, Data28 as Dado28, Data29 as Dado29, Data30 as Dado30, Estado";
        
        /// <summary>
        /// Used only when the context yields no transaction; this class neither opens nor disposes
        /// it.
        /// </summary>
        private readonly SqliteConnection connection;

        public RepositorioVeiculoDapper(SqliteConnection db)
        {
            connection = db;
        }

        public async Task Adicionar(VeiculoTeste veiculoTeste, WorkContext? context = null)
        {
            const string sql = $"insert into Veiculo ({Columns}) values ({Parameters})";
            var parameters = AdaptadorVeiculoBanco.ParaBanco(veiculoTeste);
            var tx = context.AsDbTransaction();
            // A statement inside a transaction has to run on that transaction's own connection, so
            // the injected connection is only the fallback; every method below repeats this
            // choice.
            IDbConnection conn = tx?.Connection ?? connection;
            await conn.ExecuteAsync(sql, parameters, transaction: tx).NoSync();
        }

        public async Task<IdentidadeVeiculoTeste> CriarNovaIdentidade(WorkContext? context = null)
        {
            const string sql = "select max(Id) from Veiculo";
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            // max(Id) on an empty table returns NULL, which becomes 0; the new Id is the next one.
            var maiorId = await conn.ExecuteScalarAsync<int?>(sql, transaction: tx).NoSync();
            // If the highest Id is 7, this returns 8; nothing is written here, so the number is
            // only taken once Adicionar inserts a row with it.
            return new IdentidadeVeiculoTeste((maiorId ?? 0) + 1);
        }

        public async Task Remover(IdentidadeVeiculoTeste veiculoTeste, WorkContext? context = null)
        {
            const string sql = "delete from Veiculo where Id = @Id";
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            // An Id with no row deletes nothing and raises no error; the affected-row count is
            // discarded.
            await conn.ExecuteAsync(sql, new { Id = veiculoTeste.Valor }, transaction: tx).NoSync();
        }

        public async Task Salvar(VeiculoTeste veiculoTeste, WorkContext? context = null)
        {
            const string sql = """
            update Veiculo set Nome = @Nome, Email = @Email, Idade = @Idade,
            Data1 = @Dado1, Data2 = @Dado2, Data3 = @Dado3, Data4 = @Dado4, Data5 = @Dado5,
            Data6 = @Dado6, Data7 = @Dado7, Data8 = @Dado8, Data9 = @Dado9, Data10 = @Dado10,
            Data11 = @Dado11, Data12 = @Dado12, Data13 = @Dado13, Data14 = @Dado14, Data15 = @Dado15,
            Data16 = @Dado16, Data17 = @Dado17, Data18 = @Dado18, Data19 = @Dado19, Data20 = @Dado20,
            Data21 = @Dado21, Data22 = @Dado22, Data23 = @Dado23, Data24 = @Dado24, Data25 = @Dado25,
            Data26 = @Dado26, Data27 = @Dado27, Data28 = @Dado28, Data29 = @Dado29, Data30 = @Dado30,
            Estado = @Estado where Id = @Id
            """;
            // Only the row with a matching Id is changed and the Id itself is never updated; with
            // no matching row nothing is written.
            var parameters = AdaptadorVeiculoBanco.ParaBanco(veiculoTeste);
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            await conn.ExecuteAsync(sql, parameters, transaction: tx).NoSync();
        }

        public async Task<bool> Existe(IdentidadeVeiculoTeste identidade, WorkContext? context = null)
        {
            const string sql = "select count(1) from Veiculo where Id = @Id";
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            // Id is the primary key, so the count is 0 or 1.
            var quantidade = await conn.ExecuteScalarAsync<long>(sql, new { Id = identidade.Valor }, transaction: tx).NoSync();
            return quantidade > 0;
        }
        
        public async Task<bool> NomeExiste(string nome, WorkContext? context = null)
        {
            const string sql = "select count(1) from Veiculo where Nome = @Nome";
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            // The column has no declared collation, so SQLite's default binary comparison makes
            // the match exact and case-sensitive; any count above zero gives true.
            var quantidade = await conn.ExecuteScalarAsync<long>(sql, new { Nome = nome }, transaction: tx).NoSync();
            return quantidade > 0;
        }

        public async Task<VeiculoTeste?> Restaurar(IdentidadeVeiculoTeste identidade, WorkContext? context = null)
        {
            const string sql = $"select {SelectColumns} from Veiculo where Id = @Id";
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            // At most one row can match the primary key; with none, Dapper yields null and the
            // method returns null.
            var veiculo = await conn.QueryFirstOrDefaultAsync<VeiculoBanco>(sql, new { Id = identidade.Valor }, transaction: tx).NoSync();
            return veiculo is null ? null : AdaptadorVeiculoBanco.ParaModelo(veiculo);
        }

        public async Task<PaginaResultado<VeiculoTeste>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext? context = null)
        {
            // There is no LIMIT or OFFSET, so every row is read and the page, counted from 0, is
            // taken from them.
            const string sql = $"select {SelectColumns} from Veiculo";

            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            var veiculos = await conn.QueryAsync<VeiculoBanco>(sql, transaction: tx).NoSync();
            // Page 2 with size 10 skips 20 rows and takes the next 10, and a page past the end is
            // empty; with no order by, rows come in the order SQLite returns them.
            return AdaptadorVeiculoBanco.CriarPaginaResultadoDeDados(veiculos.Skip(numeroPagina * tamanhoPagina).Take(tamanhoPagina));
        }

        public async Task<long> Contar(WorkContext? context = null)
        {
            const string sql = "select count(*) from Veiculo";
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            return await conn.ExecuteScalarAsync<long>(sql, transaction: tx).NoSync();
        }
        
        public async Task CriarEstrutura(WorkContext? context = null)
        {
            // If the table already exists, the statement leaves it and its data untouched and does
            // not alter its columns.
            const string sql = """
            create table if not exists Veiculo (Id int primary key, Nome text, Email text, Idade int,
            Data1 real, Data2 real, Data3 real, Data4 real, Data5 real, Data6 real, Data7 real, Data8 real,
            Data9 real, Data10 real, Data11 real, Data12 real, Data13 real, Data14 real, Data15 real, Data16 real,
            Data17 real, Data18 real, Data19 real, Data20 real, Data21 real, Data22 real, Data23 real, Data24 real,
            Data25 real, Data26 real, Data27 real, Data28 real, Data29 real, Data30 real, Estado text)
            """;
            var tx = context.AsDbTransaction();
            IDbConnection conn = tx?.Connection ?? connection;
            await conn.ExecuteAsync(sql, transaction: tx).NoSync();
        }
    }
