/*
 * Repository for VeiculoTeste built on BancoDadosRepositorioBaseComIdentidade, which receives the
 * identity generator, the table and CRUD query factories, and the connection manager. The explicit
 * interface members forward RepositorioVeiculoTeste and RepositorioLeituraVeiculoTeste calls to
 * the base methods of the same name. On top of that, the class creates two criteria queries once
 * per instance from their factories. It allocates new ids from the generator under a scope derived
 * from VeiculoTeste and serves pages of vehicles filtered by id.
 */
using System.Threading.Tasks;
using Solribex.Dominio.Infraestrutura.BancoDados.Estrutura;
using Solribex.Framework.Infraestrutura.IdentityGeneration;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.IdentityGeneration;
using Solribex.Infraestrutura.Database.RepositoryServicing;
using Solribex.Infraestrutura.Database.RepositoryServicing.Factories;
using Solribex.Infraestrutura.Database.Sql;
using Solribex.Dominio.Infraestrutura.BancoDados;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;

public sealed class RepositorioVeiculoTesteSolribex
    (
        DatabaseInt32IdentityGenerator identityGenerator,
        CreateTableIfNotExistsFactory<VeiculoTeste> createTableFactory,
        CreateTableIndexesFactory<VeiculoTeste> createTableIndexesFactory,
        ExistsFactory<VeiculoTeste, IdentidadeVeiculoTeste> existsFactory,
        CountAllFactory<VeiculoTeste> countAllFactory,
        InsertOneFactory<VeiculoTeste> insertOneFactory,
        FindOneFactory<VeiculoTeste, IdentidadeVeiculoTeste> findOneFactory,
        FindAllFactory<VeiculoTeste> findAllFactory,
        UpdateOneFactory<VeiculoTeste> updateOneFactory,
        DeleteOneFactory<VeiculoTeste, IdentidadeVeiculoTeste> deleteOneFactory,
        FindAllWithDynamicCriteriaFactory<VeiculoTeste> findAllWithCriteriaFactory,
        CountAllByDynamicCriteriaFactory<VeiculoTeste> countAllByCriteriaFactory,
        Database.DataAccess.ConnectionManager connectionManager
    )
    : BancoDadosRepositorioBaseComIdentidade<VeiculoTeste, IdentidadeVeiculoTeste, int, DatabaseInt32IdentityGenerator>(
        identityGenerator,
        createTableFactory,
        createTableIndexesFactory,
        existsFactory,
        countAllFactory,
        insertOneFactory,
        findOneFactory,
        findAllFactory,
        updateOneFactory,
        deleteOneFactory,
        connectionManager
    ),
      RepositorioVeiculoTeste,
      RepositorioLeituraVeiculoTeste
{
    /// <summary>
    /// Created once at construction. ConverteParaPaginacao gives the query the PaginaResultado
    /// result type that RestaurarPorVeiculo returns.
    /// </summary>
    private readonly RepositoryQuery<FindAllWithCriteriaRequest, PaginaResultado<VeiculoTeste>> restaurarComFiltroQuery =
        findAllWithCriteriaFactory.Create().ConverteParaPaginacao();

    private readonly RepositoryQuery<CountAllByCriteriaRequest,long> contarComFiltroQuery =
        countAllByCriteriaFactory.Create();

    /// <summary>
    /// Static, so every instance passes the same scope to the generator, both when allocating ids
    /// and when moving the counter forward.
    /// </summary>
    private static readonly IdentityScope Scope = IdentityScope.FromType<VeiculoTeste>();

    Task RepositorioVeiculoTeste.Adicionar(VeiculoTeste veiculoTeste, WorkContext context)
        => Adicionar(veiculoTeste, context);

    Task RepositorioVeiculoTeste.Remover(IdentidadeVeiculoTeste veiculoTeste, WorkContext context)
        => Remover(veiculoTeste, context);

    Task RepositorioVeiculoTeste.Salvar(VeiculoTeste veiculoTeste, WorkContext context)
        => Salvar(veiculoTeste, context);

    Task<bool> RepositorioLeituraVeiculoTeste.Existe(IdentidadeVeiculoTeste identidade, WorkContext context)
        => Existe(identidade, context);

    Task<VeiculoTeste> RepositorioLeituraVeiculoTeste.Restaurar(IdentidadeVeiculoTeste identidade, WorkContext context)
        => Restaurar(identidade, context);

    Task<PaginaResultado<VeiculoTeste>> RepositorioLeituraVeiculoTeste.RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext context)
        => RestaurarTodos(numeroPagina, tamanhoPagina, context);

    Task<long> RepositorioLeituraVeiculoTeste.Contar(WorkContext context)
        => Contar(context);

    public Task<bool> NomeExiste(string nome, WorkContext context)
        => Task.FromResult(false);

    /// <summary>
    /// The id comes from the generator under Scope. The command provider and cancellation token are
    /// taken from context through extension methods, which are called even when context is null.
    /// </summary>
    public async Task<IdentidadeVeiculoTeste> CriarNovaIdentidade(WorkContext? context = null)
    {
        int id = await IdentityGenerator.NextId(
            Scope,
            context.TryGetDbCommandProvider(),
            context.GetWorkCanceledOrDefault()
        ).NoSync();

        return new(id);
    }

    /// <summary>
    /// Builds a criteria request from the id filter, leaves its second argument at default, and
    /// passes the caller's page number and size (100 unless given). For example, numeroPagina 1
    /// with the default size asks for the first page of up to 100 vehicles whose id equals
    /// identidade.Valor.
    /// </summary>
    public async Task<PaginaResultado<VeiculoTeste>> RestaurarPorVeiculo(IdentidadeVeiculoTeste identidade, int numeroPagina, int tamanhoPagina = 100, WorkContext? context = null)
    {
        return await restaurarComFiltroQuery.Execute(
            new FindAllWithCriteriaRequest(
                CriarFiltroIdentidadeVeiculo(identidade),
                default,
                numeroPagina,
                tamanhoPagina
            ),
            context
        ).NoSync();
    }

    /// <summary>
    /// Called by the base repository as an override. It hands identidade.Valor to GoForwardTo under
    /// the same Scope that CriarNovaIdentidade uses. Unlike CriarNovaIdentidade, it reads
    /// workContext.WorkCanceled directly rather than through the defaulting helper, so workContext
    /// must not be null here.
    /// </summary>
    protected override Task AvancarContadorIdentidade(IdentidadeVeiculoTeste identidade, WorkContext workContext)
        => IdentityGenerator.GoForwardTo(Scope, identidade.Valor, workContext.TryGetDbCommandProvider(), workContext.WorkCanceled);

    /// <summary>
    /// Uses the id column name from MapeamentoVeiculoSolribex, so the filter targets the column the
    /// adapter writes the identity to.
    /// </summary>
    private static MatchCriteriaCollection CriarFiltroIdentidadeVeiculo(IdentidadeVeiculoTeste identidade)
        => MatchCriteriaFactory.ColumnEqualsTo(MapeamentoVeiculoSolribex.Identidade, identidade.Valor);
}
