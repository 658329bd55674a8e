using Microsoft.Data.Sqlite;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Database;
using Solribex.Infraestrutura.Database.DependencyInversion;
using Solribex.Infraestrutura.Database.Sqlite.DataAccess;
using Solribex.Infraestrutura.Database.Sqlite.Microsoft.DependencyInversion;
using Solribex.Infraestrutura.Dependency;
using Solribex.Infraestrutura.Serialization.BinarySlim;
using Solribex.Infraestrutura.Serialization.BinarySlim.Contract;
using Solribex.Infraestrutura.Serialization.BinarySlim.DotNetSerialization;
using Solribex.Infraestrutura.Serialization.BinarySlim.TypeFormatting;
using Solribex.Infraestrutura.Serialization.Header.Code;
using static Solribex.Infraestrutura.Dependency.ImmutableContainerBuilder;

namespace APPBenchmark.Tests.Solribex;

/// <summary>
/// The SQL repositories through DatabaseContainerBuilder, FileSqliteContainerBuilder and the app's
/// registrations as BenchmarckContainerBuilder composes them, on a file under a temp root.
/// </summary>
public sealed class SolribexRepositoryTests : IDisposable
{
    private readonly string dir = Directory.CreateTempSubdirectory("solribex-repo").FullName;

    public void Dispose() => Directory.Delete(dir, true);

    private Container Build() => new ImmutableContainerBuilder(
    [
        new FileSqliteContainerBuilder(false, true, true, true),
        new DatabaseContainerBuilder(),
        new ImmutableContainerBuilder(Registrations()).WithAbstractions(),
    ]).Build();

    private IEnumerable<ContainerRegistration> Registrations()
    {
        // TypeRegistrationProvider and the header serializer stand for the app's CadastroContainerBuilder.
        yield return CreateSingleton(new TypeRegistrationProvider());
        yield return CreateSingleton<CodeHeaderSerializer>();
        yield return CreateSingleton<Serializer>(x => new BinarySlimSerializer(new BinarySlimSerializerDefinition(ArrayFormat.ArrayPrefixDimensions), new DefaultContractResolver(x.Resolve<TypeRegistrationProvider>()), new TypeFormatDefinitionProvider()));
        yield return CreateSingleton(new HeaderCodeRegistration(60000, typeof(PessoaBanco)));
        yield return CreateSingleton(new HeaderCodeRegistration(60001, typeof(VeiculoBanco)));
        yield return CreateSingleton<MapeamentoPessoaSolribex>();
        yield return CreateSingleton<ModelTableMappingProvider<Pessoa, MapeamentoPessoaSolribex>>();
        yield return CreateSingleton<AdaptadorPessoaSolribex>();
        yield return CreateSingleton<RepositorioPessoaSolribex>();
        yield return CreateSingleton<MapeamentoVeiculoSolribex>();
        yield return CreateSingleton<ModelTableMappingProvider<VeiculoTeste, MapeamentoVeiculoSolribex>>();
        yield return CreateSingleton<AdaptadorVeiculoSolribex>();
        yield return CreateSingleton<RepositorioVeiculoTesteSolribex>();
        yield return CreateSingleton<SqliteConnectionStringBuilder>(c =>
        {
            var path = c.Resolve<EnvironmentBasedSqliteFilePathFactory>().Create("SolribexRepositorio.db", dir);
            Directory.CreateDirectory(path.BaseDirectory);
            return new SqliteConnectionStringBuilder("Data Source=" + path.FullPath);
        });
    }

    /// <summary>
    /// Adds 1 and 2 in a committed unit of work, then 3 in a second Begin of the same unit that is
    /// disposed uncommitted (its identity counter move goes with it), then 4 without a unit.
    /// </summary>
    private static async Task AddFour<T>(Container c, Func<T, WorkContext?, Task> adicionar, Func<int, T> criar)
    {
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
        Assert.Equal(3, await repo.Contar());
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
        var paginas = new[] { await repo.RestaurarTodos(0, 1), await repo.RestaurarTodos(1, 1), await repo.RestaurarTodos(2, 1) };
        Assert.Equal([[2], [4], []], paginas.Select(p => p.Itens.ToArray().Select(x => x.Identidade.Valor)));
        Assert.Equal([false, true, true], paginas.Select(p => p.UltimaPagina));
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
        Assert.False(await repo.NomeExiste("Veiculo2", null!));
        await repo.Salvar(V(2, "Outro"));
        var veiculo = await repo.Restaurar(new(2));
        Assert.Equal(("Outro2", "v2@x", 2, 1f, 30.5f, "RJ"), (veiculo!.Nome, veiculo.Email, veiculo.Idade, veiculo.Dado1, veiculo.Dado30, veiculo.Estado));
        Assert.Null(await repo.Restaurar(new(3)));
        await repo.Remover(new(1));
        var paginas = new[] { await repo.RestaurarTodos(0, 2), await repo.RestaurarTodos(1, 2) };
        Assert.Equal([[2, 4], []], paginas.Select(p => p.Itens.ToArray().Select(x => x.Identidade.Valor)));
        Assert.Equal([true, true], paginas.Select(p => p.UltimaPagina));
        var filtrada = await repo.RestaurarPorVeiculo(new(4), 0);
        Assert.Equal("Veiculo4", Assert.Single(filtrada.Itens.ToArray()).Nome);
    }
}
