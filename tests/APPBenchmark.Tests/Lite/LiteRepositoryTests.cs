/*
 * Holds the LiteDB repositories to one shared contract: counting, new identities, adding inside
 * and outside a unit of work, existence and name lookup, saving, restoring, removing and paging.
 * LiteRepositoryTests builds its container on a file in a fresh temp folder for each test and
 * deletes the folder in Dispose. LiteContainerRepositoryTests resolves the other vehicle forms
 * from BenchmarckContainerBuilder, which uses fixed files, so it joins the FixedFiles collection.
 * Both classes use VeiculoKeepsTheContract, which expects an empty collection. It passes a null
 * WorkContext so every call outside AddInUnitOfWork runs without a unit.
 */
using LiteDB;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Collections.Transaction;
using APPBenchmark.Tests.Jobs;

namespace APPBenchmark.Tests.Lite;

/// <summary>
/// The Lite repositories as LiteBenchmarkContainerBuilder registers them, each on its own file.
/// </summary>
public sealed class LiteRepositoryTests : IDisposable
{
    /// <summary>
    /// xUnit creates an instance per test, so each test gets its own folder.
    /// </summary>
    private readonly string dir = Directory.CreateTempSubdirectory("lite-repo").FullName;

    /// <summary>
    /// The recursive delete also takes any side files LiteDB left next to Lite.db.
    /// </summary>
    public void Dispose() => Directory.Delete(dir, true);

    private Container Build() => new LiteBenchmarkContainerBuilder(false, Path.Combine(dir, "Lite.db")).Build();

    /// <summary>
    /// Adds 1 and 2 in a committed unit of work, then 3 in a second Begin of the same unit that is
    /// disposed uncommitted: only 1 and 2 stay.
    /// </summary>
    private static async Task AddInUnitOfWork<T>(Container c, Func<T, WorkContext, Task> adicionar, Func<int, T> criar)
    {
        // The using disposes the unit after the second Begin with no Commit, which is what drops
        // record 3.
        using var unitOfWork = c.Resolve<LiteUnitOfWorkFactory>().Create();
        await unitOfWork.Begin();
        await adicionar(criar(1), unitOfWork.Context);
        await adicionar(criar(2), unitOfWork.Context);
        // The Commit must come before the second Begin so that 1 and 2 survive the disposal.
        unitOfWork.Commit();
        await unitOfWork.Begin();
        await adicionar(criar(3), unitOfWork.Context);
    }

    [Fact]
    public async Task RepositorioPessoaLiteKeepsTheContract()
    {
        var c = Build();
        // Disposing the database at the end of the test closes the file before Dispose deletes the
        // folder.
        using var db = c.Resolve<LiteDatabase>();
        var repo = c.Resolve<RepositorioPessoaLite>();
        static Pessoa P(int id, string nome = "") => new(new(id), nome + id, $"p{id}@x", 20 + id, "SP");

        await repo.CriarEstrutura();
        Assert.Equal(0, await repo.Contar());
        // An empty collection gives identity 1.
        Assert.Equal(1, (await repo.CriarNovaIdentidade()).Valor);
        await AddInUnitOfWork<Pessoa>(c, repo.Adicionar, id => P(id, "Pessoa"));
        // Two records, not three: record 3 went away with the uncommitted unit.
        Assert.Equal(2, await repo.Contar());
        await repo.Adicionar(P(4, "Pessoa"));
        // With 1, 2 and 4 stored, the next identity is 5, one past the highest, not the record
        // count plus one.
        Assert.Equal(5, (await repo.CriarNovaIdentidade()).Valor);
        Assert.True(await repo.Existe(new(2)));
        Assert.False(await repo.Existe(new(3)));
        Assert.True(await repo.NomeExiste("Pessoa2"));
        Assert.False(await repo.NomeExiste("Pessoa3"));
        // Salvar replaces record 2, which Restaurar below shows.
        await repo.Salvar(P(2, "Outra"));
        var pessoa = await repo.Restaurar(new(2));
        Assert.Equal(("Outra2", "p2@x", 22, "SP"), (pessoa!.Nome, pessoa.Email, pessoa.Idade, pessoa.Estado));
        Assert.Null(await repo.Restaurar(new(3)));
        await repo.Remover(new(1));
        var pagina = await repo.RestaurarTodos(0, 10);
        // After removing 1, page 0 of size 10 holds 2 and 4.
        Assert.Equal([2, 4], pagina.Itens.ToArray().Select(p => p.Identidade.Valor));
        // Pages count from 0, so page 1 of size 1 is the second record, 4.
        Assert.Equal([4], (await repo.RestaurarTodos(1, 1)).Itens.ToArray().Select(p => p.Identidade.Valor));
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public async Task RepositoriosVeiculoLiteKeepTheContract(bool proto)
    {
        var c = Build();
        using var db = c.Resolve<LiteDatabase>();
        var (lite, liteProto) = (c.Resolve<RepositorioVeiculoLite>(), c.Resolve<RepositorioVeiculoLiteProto>());
        // Only the repository under test creates its structure, so the other one stays untouched.
        await (proto ? liteProto.CriarEstrutura() : lite.CriarEstrutura());
        // The Proto form keeps no name to look up and always answers false.
        await VeiculoKeepsTheContract(c, proto ? liteProto : lite, !proto);
    }

    /// <summary>
    /// The vehicle contract on records 1, 2 and 4 (3 left uncommitted), from an empty collection;
    /// pages count from 0.
    /// </summary>
    internal static async Task VeiculoKeepsTheContract(Container c, RepositorioVeiculoTeste repo, bool nomeGuardado)
    {
        static VeiculoTeste V(int id, string nome = "Veiculo") => new(new(id), nome + id, $"v{id}@x", id,
            1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 28, 29, 30.5f, "RJ");
        // A null context makes every direct call below run outside a unit of work.
        WorkContext semContexto = null!;

        Assert.Equal(1, (await repo.CriarNovaIdentidade(semContexto)).Valor);
        await AddInUnitOfWork<VeiculoTeste>(c, repo.Adicionar, id => V(id));
        await repo.Adicionar(V(4), semContexto);
        // Three records: 1, 2 and 4, since 3 was never committed.
        Assert.Equal(3, await repo.Contar(semContexto));
        Assert.Equal(5, (await repo.CriarNovaIdentidade(semContexto)).Valor);
        Assert.True(await repo.Existe(new(2), semContexto));
        Assert.False(await repo.Existe(new(3), semContexto));
        Assert.Equal(nomeGuardado, await repo.NomeExiste("Veiculo2", semContexto));
        Assert.False(await repo.NomeExiste("Veiculo3", semContexto));
        await repo.Salvar(V(2, "Outro"), semContexto);
        var veiculo = await repo.Restaurar(new(2), semContexto);
        // Checks the first and last float fields with the text fields, so a lost or shifted field
        // shows up.
        Assert.Equal(("Outro2", "v2@x", 2, 1f, 30.5f, "RJ"), (veiculo.Nome, veiculo.Email, veiculo.Idade, veiculo.Dado1, veiculo.Dado30, veiculo.Estado));
        Assert.Null(await repo.Restaurar(new(3), semContexto));
        await repo.Remover(new(1), semContexto);
        async Task<int[]> Pagina(int numero, int tamanho) => [.. (await repo.RestaurarTodos(numero, tamanho, semContexto)).Itens.ToArray().Select(v => v.Identidade.Valor)];
        // A page past the end, here page 5 of size 10, comes back empty, not as an error.
        Assert.Equal([[2, 4], [2], [4], []], [await Pagina(0, 10), await Pagina(0, 1), await Pagina(1, 1), await Pagina(5, 10)]);
    }
}

/// <summary>
/// The Lite repositories only BenchmarckContainerBuilder registers, resolved from it as the jobs do.
/// </summary>
[Collection(FixedFiles.Name)]
public sealed class LiteContainerRepositoryTests : IDisposable
{
    public void Dispose() => FixedFiles.Clean();

    [Theory]
    [InlineData(typeof(RepositorioVeiculoLiteJson))]
    [InlineData(typeof(RepositorioVeiculoLiteMemory))]
    [InlineData(typeof(RepositorioVeiculoLitePack))]
    [InlineData(typeof(RepositorioVeiculoLitePackTypeless))]
    [InlineData(typeof(RepositorioVeiculoLiteProtoSolribex))]
    [InlineData(typeof(RepositorioVeiculoLiteSolribex))]
    public async Task RepositorioVeiculoKeepsTheContract(Type tipo)
    {
        // This builder uses the fixed files, which is why this class runs in the FixedFiles
        // collection.
        var c = new BenchmarckContainerBuilder(false).Build();
        using var db = c.Resolve<LiteDatabase>();
        // The type is only known at run time, so Container.Resolve is made generic by reflection
        // and invoked with null for its one parameter.
        var repo = (RepositorioVeiculoTeste)typeof(Container).GetMethod(nameof(Container.Resolve))!.MakeGenericMethod(tipo).Invoke(c, [null])!;
        // None of these forms keeps a name to look up.
        await LiteRepositoryTests.VeiculoKeepsTheContract(c, repo, false);
    }
}
