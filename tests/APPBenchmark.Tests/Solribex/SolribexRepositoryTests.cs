/*
 * Holds the SQLite repositories resolved from BenchmarckContainerBuilder to the same contract as
 * the Lite ones. It also checks that a duplicate name is refused, that pages carry a last-page
 * flag and that a filtered restore works. The database sits at a fixed path, so fixed files are
 * cleaned both before and after each test to clear what an earlier run or another class left
 * behind. Unlike the Lite helper, AddFour also adds record 4 with a null context.
 */
using APPBenchmark.Tests.Jobs;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Microsoft.Data.Sqlite;

namespace APPBenchmark.Tests.Solribex;

/// <summary>
/// The SQL repositories through the container the program builds (BenchmarckContainerBuilder).
/// </summary>
[Collection(FixedFiles.Name)]
public sealed class SolribexRepositoryTests : IDisposable
{
    public SolribexRepositoryTests() => FixedFiles.Clean();

    public void Dispose() => FixedFiles.Clean();

    private static Container Build() => new BenchmarckContainerBuilder(false).Build();

    /// <summary>
    /// Adds 1 and 2 in a committed unit of work, then 3 in a second Begin of the same unit that is
    /// disposed uncommitted (its identity counter move goes with it), then 4 without a unit.
    /// </summary>
    private static async Task AddFour<T>(Container c, Func<T, WorkContext?, Task> adicionar, Func<int, T> criar)
    {
        // The inner block disposes the uncommitted unit, rolling back record 3, before record 4 is
        // added without a unit.
        using (var unitOfWork = c.Resolve<UnitOfWorkFactory>().Create())
        {
            await unitOfWork.Begin();
            await adicionar(criar(1), unitOfWork.Context);
            await adicionar(criar(2), unitOfWork.Context);
            unitOfWork.Commit();
            await unitOfWork.Begin();
            await adicionar(criar(3), unitOfWork.Context);
        }
        await adicionar(criar(4), null);
    }

    [Fact]
    public async Task RepositorioPessoaSolribexKeepsTheContract()
    {
        var c = Build();
        var repo = c.Resolve<RepositorioPessoaSolribex>();
        static Pessoa P(int id, string nome = "Pessoa") => new(new(id), nome + id, $"p{id}@x", 20 + id, "SP");

        await repo.CriarEstrutura();
        Assert.Equal(0, await repo.Contar());
        await AddFour<Pessoa>(c, repo.Adicionar, id => P(id));
        // Three records: 1, 2 and 4.
        Assert.Equal(3, await repo.Contar());
        // With 1, 2 and 4 stored, the next identity is 5.
        Assert.Equal(5, (await repo.CriarNovaIdentidade()).Valor);
        Assert.True(await repo.Existe(new(2)));
        Assert.False(await repo.Existe(new(3)));
        Assert.True(await repo.NomeExiste("Pessoa2"));
        Assert.False(await repo.NomeExiste("Pessoa3"));
        // The unique name index rejects a second Pessoa2.
        await Assert.ThrowsAsync<SqliteException>(() => repo.Adicionar(new(new(9), "Pessoa2", "x", 1, "SP")));
        await repo.Salvar(P(2, "Outra"));
        var pessoa = await repo.Restaurar(new(2));
        Assert.Equal(("Outra2", "p2@x", 22, "SP"), (pessoa!.Nome, pessoa.Email, pessoa.Idade, pessoa.Estado));
        Assert.Null(await repo.Restaurar(new(3)));
        await repo.Remover(new(1));
        // Pages of size 1, counted from 0, over the remaining records 2 and 4.
        var paginas = new[] { await repo.RestaurarTodos(0, 1), await repo.RestaurarTodos(1, 1), await repo.RestaurarTodos(2, 1) };
        Assert.Equal([[2], [4], []], paginas.Select(p => p.Itens.ToArray().Select(x => x.Identidade.Valor)));
        // Page 0 is not the last because 4 remains. Page 1 holds the last record and page 2 is
        // empty, and both are flagged last.
        Assert.Equal([false, true, true], paginas.Select(p => p.UltimaPagina));
        // Filtered to identity 4 on page 0, only Pessoa4 comes back.
        var filtrada = await repo.RestaurarPorPessoa(new(4), 0);
        Assert.Equal("Pessoa4", Assert.Single(filtrada.Itens.ToArray()).Nome);
    }

    [Fact]
    public async Task RepositorioVeiculoTesteSolribexKeepsTheContract()
    {
        var c = Build();
        var repo = c.Resolve<RepositorioVeiculoTesteSolribex>();
        static VeiculoTeste V(int id, string nome = "Veiculo") => new(new(id), nome + id, $"v{id}@x", id,
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30.5f, "RJ");

        await repo.CriarEstrutura();
        await AddFour<VeiculoTeste>(c, repo.Adicionar, id => V(id));
        Assert.Equal(3, await repo.Contar());
        Assert.Equal(5, (await repo.CriarNovaIdentidade()).Valor);
        Assert.True(await repo.Existe(new(2)));
        Assert.False(await repo.Existe(new(3)));
        // The vehicle SQL form finds no stored name, so the lookup is false even for Veiculo2.
        Assert.False(await repo.NomeExiste("Veiculo2", null!));
        await repo.Salvar(V(2, "Outro"));
        var veiculo = await repo.Restaurar(new(2));
        Assert.Equal(("Outro2", "v2@x", 2, 1f, 30.5f, "RJ"), (veiculo!.Nome, veiculo.Email, veiculo.Idade, veiculo.Dado1, veiculo.Dado30, veiculo.Estado));
        Assert.Null(await repo.Restaurar(new(3)));
        await repo.Remover(new(1));
        var paginas = new[] { await repo.RestaurarTodos(0, 2), await repo.RestaurarTodos(1, 2) };
        Assert.Equal([[2, 4], []], paginas.Select(p => p.Itens.ToArray().Select(x => x.Identidade.Valor)));
        // Page 0 of size 2 already holds both remaining records, so it and the empty page 1 are
        // both flagged last.
        Assert.Equal([true, true], paginas.Select(p => p.UltimaPagina));
        var filtrada = await repo.RestaurarPorVeiculo(new(4), 0);
        Assert.Equal("Veiculo4", Assert.Single(filtrada.Itens.ToArray()).Nome);
    }
}
