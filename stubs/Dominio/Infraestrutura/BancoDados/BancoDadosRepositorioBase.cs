// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Dominio.Infraestrutura.BancoDados.Estrutura;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.Database.DataAccess;
using Solribex.Infraestrutura.Database.RepositoryServicing;
using Solribex.Infraestrutura.Database.RepositoryServicing.Factories;
using Solribex.Infraestrutura.Database.Sql;

namespace Solribex.Dominio.Infraestrutura.BancoDados;

/// <summary>
/// SQL repository of an aggregate with an identity, over the factories' queries. Every operation
/// runs in the given unit of work, or in one of its own (through the ConnectionManager) without
/// one; an insert and the identity counter's move forward run in the same unit of work.
/// </summary>
public abstract class BancoDadosRepositorioBaseComIdentidade<TEntidade, TIdentidade, TValor, TGerador>
    where TEntidade : EntityBase<TIdentidade>
{
    private readonly RepositoryQuery<ValueTuple, int> criarTabela;
    private readonly RepositoryQuery<ValueTuple, int> criarIndices;
    private readonly RepositoryQuery<TIdentidade, bool> existe;
    private readonly RepositoryQuery<CountAllByCriteriaRequest, long> contar;
    private readonly RepositoryQuery<TEntidade, int> inserir;
    private readonly RepositoryQuery<TIdentidade, TEntidade?> restaurar;
    private readonly RepositoryQuery<FindAllWithCriteriaRequest, PaginaResultado<TEntidade>> restaurarTodos;
    private readonly RepositoryQuery<TEntidade, int> salvar;
    private readonly RepositoryQuery<TIdentidade, int> remover;
    private readonly ConnectionManager connectionManager;

    protected BancoDadosRepositorioBaseComIdentidade(
        TGerador identityGenerator,
        CreateTableIfNotExistsFactory<TEntidade> createTableFactory,
        CreateTableIndexesFactory<TEntidade> createTableIndexesFactory,
        ExistsFactory<TEntidade, TIdentidade> existsFactory,
        CountAllFactory<TEntidade> countAllFactory,
        InsertOneFactory<TEntidade> insertOneFactory,
        FindOneFactory<TEntidade, TIdentidade> findOneFactory,
        FindAllFactory<TEntidade> findAllFactory,
        UpdateOneFactory<TEntidade> updateOneFactory,
        DeleteOneFactory<TEntidade, TIdentidade> deleteOneFactory,
        ConnectionManager connectionManager)
    {
        IdentityGenerator = identityGenerator;
        criarTabela = createTableFactory.Create();
        criarIndices = createTableIndexesFactory.Create();
        existe = existsFactory.Create();
        contar = countAllFactory.Create();
        inserir = insertOneFactory.Create();
        restaurar = findOneFactory.Create();
        restaurarTodos = findAllFactory.Create().ConverteParaPaginacao();
        salvar = updateOneFactory.Create();
        remover = deleteOneFactory.Create();
        this.connectionManager = connectionManager;
    }

    protected TGerador IdentityGenerator { get; }

    /// <summary>
    /// Moves the identity counter past an identity just stored, in the insert's unit of work.
    /// </summary>
    protected abstract Task AvancarContadorIdentidade(TIdentidade identidade, WorkContext workContext);

    public Task Adicionar(TEntidade entidade, WorkContext? context = null)
        => connectionManager.Run(context, async provider =>
        {
            await inserir.Execute(entidade, provider.Context).NoSync();
            await AvancarContadorIdentidade(entidade.Identity, provider.Context).NoSync();
        });

    public Task Remover(TIdentidade identidade, WorkContext? context = null) => remover.Execute(identidade, context);

    public Task Salvar(TEntidade entidade, WorkContext? context = null) => salvar.Execute(entidade, context);

    public Task<bool> Existe(TIdentidade identidade, WorkContext? context = null) => existe.Execute(identidade, context);

    public Task<TEntidade?> Restaurar(TIdentidade identidade, WorkContext? context = null) => restaurar.Execute(identidade, context);

    /// <summary>
    /// One page of every row in key order; the first page is 0.
    /// </summary>
    public Task<PaginaResultado<TEntidade>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext? context = null)
        => restaurarTodos.Execute(new(new MatchCriteriaCollection(), null, numeroPagina, tamanhoPagina), context);

    public Task<long> Contar(WorkContext? context = null) => contar.Execute(new(new MatchCriteriaCollection()), context);

    /// <summary>
    /// Creates the table and its indexes when missing.
    /// </summary>
    public Task CriarEstrutura(WorkContext? context = null)
        => connectionManager.Run(context, async provider =>
        {
            await criarTabela.Execute(default, provider.Context).NoSync();
            await criarIndices.Execute(default, provider.Context).NoSync();
        });
}

/// <summary>
/// The repository with identity whose table has a name column (see TableMappingColumnGroups).
/// </summary>
public abstract class BancoDadosRepositorioBaseComIdentidadeNome<TEntidade, TIdentidade, TValor, TGerador>
    : BancoDadosRepositorioBaseComIdentidade<TEntidade, TIdentidade, TValor, TGerador>
    where TEntidade : EntityBase<TIdentidade>
{
    private readonly RepositoryQuery<string, bool> nomeExiste;

    protected BancoDadosRepositorioBaseComIdentidadeNome(
        TGerador identityGenerator,
        CreateTableIfNotExistsFactory<TEntidade> createTableFactory,
        CreateTableIndexesFactory<TEntidade> createTableIndexesFactory,
        ExistsFactory<TEntidade, TIdentidade> existsFactory,
        NameExistsFactory<TEntidade> nameExistsFactory,
        CountAllFactory<TEntidade> countAllFactory,
        InsertOneFactory<TEntidade> insertOneFactory,
        FindOneFactory<TEntidade, TIdentidade> findOneFactory,
        FindAllFactory<TEntidade> findAllFactory,
        UpdateOneFactory<TEntidade> updateOneFactory,
        DeleteOneFactory<TEntidade, TIdentidade> deleteOneFactory,
        ConnectionManager connectionManager)
        : base(identityGenerator, createTableFactory, createTableIndexesFactory, existsFactory, countAllFactory,
            insertOneFactory, findOneFactory, findAllFactory, updateOneFactory, deleteOneFactory, connectionManager)
        => nomeExiste = nameExistsFactory.Create();

    public Task<bool> NomeExiste(string nome, WorkContext? context = null) => nomeExiste.Execute(nome, context);
}
