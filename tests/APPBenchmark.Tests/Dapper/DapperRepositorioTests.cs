/*
 * Tests the Dapper repositories two ways. CreateDapper writes Pessoa and Veiculo rows that a
 * separate connection can read back, and its Cleanup removes the file. The Pessoa and Veiculo
 * repositories, resolved from a DI container, must keep the same contract when called without a
 * context and inside a committed unit of work. EachContext runs a contract lambda in both settings
 * and then checks that an add made inside an uncommitted unit of work does not change the row
 * count.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Xunit;

namespace APPBenchmark.Tests.Dapper;

public class DapperRepositorioTests
{
    [Fact]
    public async Task CreateDapper_stores_the_rows_with_and_without_a_unit_of_work()
    {
        var job = new CreateDapper { Lenght = 3 };
        job.Setup();
        job.IterationSetup();
        // Pessoa rows are written without a unit of work and Veiculo rows inside one, matching the
        // two method names.
        await job.PessoaDapper();
        await job.VeiculoDapperTransaction();
        var path = Path.Combine(Environment.CurrentDirectory, "DapperRepositorio.db");
        // Pooling=False makes disposal close the file handle, so Cleanup can delete the file
        // afterwards.
        using (var c = new SqliteConnection($"Data Source={path};Pooling=False"))
            Assert.Equal("1,2,3|4,5,6", c.ExecuteScalar<string>("select (select group_concat(Id) from Pessoa) || '|' || (select group_concat(Id) from Veiculo)"));
        job.Cleanup();
        Assert.False(File.Exists(path));
    }

    /// <summary>
    /// Every container gets a new temporary root directory named with a GUID, so separate runs
    /// never share a database file.
    /// </summary>
    private static Container Build(string database) =>
        new DapperBenchmarkContainerBuilder(false, database, rootDir: Path.Combine(Path.GetTempPath(), "dapperrepo-" + Guid.NewGuid())).Build();

    /// <summary>Runs the contract without a context, then in a committed unit of work, then in one left uncommitted.</summary>
    private static async Task EachContext(Container container, Func<WorkContext?, Task> contract, Func<WorkContext, Task> add, Func<Task<long>> count)
    {
        // A null context means the repository works outside any unit of work.
        await contract(null);
        using (var u = container.Resolve<UnitOfWorkFactory>().Create())
        {
            await u.Begin();
            await contract(u.Context);
            u.Commit();
        }
        // The count is taken after the committed run, so the comparison below sees only the effect
        // of the uncommitted add.
        var before = await count();
        using (var u = container.Resolve<UnitOfWorkFactory>().Create())
        {
            await u.Begin();
            // The unit of work is disposed without Commit, and the assertion below requires that
            // this discards the add.
            await add(u.Context);
        }
        Assert.Equal(before, await count());
    }

    [Fact]
    public async Task RepositorioPessoaDapper_keeps_its_contract_with_and_without_a_unit_of_work()
    {
        var container = Build("pessoa.db");
        var r = container.Resolve<RepositorioPessoaDapper>();
        // Each contract run ends one row higher: a is added then removed and b is kept. So the
        // expected count is 1 after the null-context run and 2 after the committed run.
        var kept = 0;
        await EachContext(container, async ctx =>
        {
            await r.CriarEstrutura(ctx);
            var a = await r.CriarNovaIdentidade(ctx);
            await r.Adicionar(new Pessoa(a, "A" + a.Valor, "a@x", 1, "SP"), ctx);
            var b = await r.CriarNovaIdentidade(ctx);
            // Identities come out consecutive, so b is exactly one above a.
            Assert.Equal(a.Valor + 1, b.Valor);
            await r.Adicionar(new Pessoa(b, "B", "b@x", 2, "RJ"), ctx);
            // Salvar overwrites b's fields, and Restaurar must return the new values.
            await r.Salvar(new Pessoa(b, "C" + b.Valor, "c@x", 3, "MG"), ctx);
            var salva = await r.Restaurar(b, ctx);
            Assert.Equal(("C" + b.Valor, "c@x", 3, "MG"), (salva!.Nome, salva.Email, salva.Idade, salva.Estado));
            Assert.True(await r.NomeExiste("A" + a.Valor, ctx) && await r.Existe(a, ctx));
            await r.Remover(a, ctx);
            Assert.False(await r.NomeExiste("A" + a.Valor, ctx) || await r.Existe(a, ctx));
            Assert.Null(await r.Restaurar(a, ctx));
            Assert.Equal(++kept, await r.Contar(ctx));
            // With (0, 10) every kept row comes back renamed with 'C'. With (1, 10) nothing comes
            // back, because fewer than ten rows exist.
            Assert.Equal(kept, (await r.RestaurarTodos(0, 10, ctx)).Itens.ToArray().Count(p => p.Nome.StartsWith('C')));
            Assert.Empty((await r.RestaurarTodos(1, 10, ctx)).Itens.ToArray());
        }, ctx => r.Adicionar(new Pessoa(new(99), "X", "x@x", 9, "SP"), ctx), () => r.Contar());
    }

    /// <summary>
    /// dado fills both the first and the last float slots while the slots between get 2 through 29,
    /// so the test can check Dado1, Dado2 and Dado30 after an update.
    /// </summary>
    private static VeiculoTeste Veiculo(IdentidadeVeiculoTeste id, string nome, float dado) => new(id, nome, "v@x", 1,
        dado, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, dado, "SP");

    [Fact]
    public async Task RepositorioVeiculoDapper_keeps_its_contract_with_and_without_a_unit_of_work()
    {
        var container = Build("veiculo.db");
        var r = container.Resolve<RepositorioVeiculoDapper>();
        var kept = 0;
        await EachContext(container, async ctx =>
        {
            await r.CriarEstrutura(ctx);
            var a = await r.CriarNovaIdentidade(ctx);
            await r.Adicionar(Veiculo(a, "A" + a.Valor, 1), ctx);
            var b = await r.CriarNovaIdentidade(ctx);
            Assert.Equal(a.Valor + 1, b.Valor);
            await r.Adicionar(Veiculo(b, "B", 1), ctx);
            await r.Salvar(Veiculo(b, "C" + b.Valor, 0.5f), ctx);
            var salvo = await r.Restaurar(b, ctx);
            Assert.Equal(("C" + b.Valor, 0.5f, 2f, 0.5f), (salvo!.Nome, salvo.Dado1, salvo.Dado2, salvo.Dado30));
            Assert.True(await r.NomeExiste("A" + a.Valor, ctx) && await r.Existe(a, ctx));
            await r.Remover(a, ctx);
            Assert.False(await r.NomeExiste("A" + a.Valor, ctx) || await r.Existe(a, ctx));
            Assert.Null(await r.Restaurar(a, ctx));
            Assert.Equal(++kept, await r.Contar(ctx));
            Assert.Equal(kept, (await r.RestaurarTodos(0, 10, ctx)).Itens.ToArray().Count(v => v.Nome.StartsWith('C')));
            Assert.Empty((await r.RestaurarTodos(1, 10, ctx)).Itens.ToArray());
        }, ctx => r.Adicionar(Veiculo(new(99), "X", 9), ctx), () => r.Contar());
    }
}
