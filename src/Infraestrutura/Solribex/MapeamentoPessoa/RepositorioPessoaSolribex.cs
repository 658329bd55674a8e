/*
 * Persists Pessoa aggregates in a relational database by inheriting generic insert, find, update,
 * delete, exists and count operations from its base class, which receives the injected query
 * factories and connection manager. On top of these it draws new ids from a database-backed Int32
 * generator under a scope tied to the Pessoa type. It also offers a paged lookup filtered on a
 * person's identity column.
 */
using Solribex.Dominio.Infraestrutura.BancoDados;
using Solribex.Dominio.Infraestrutura.BancoDados.Estrutura;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Infraestrutura.IdentityGeneration;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.Database;
using Solribex.Infraestrutura.Database.DataAccess;
using Solribex.Infraestrutura.Database.IdentityGeneration;
using Solribex.Infraestrutura.Database.RepositoryServicing;
using Solribex.Infraestrutura.Database.RepositoryServicing.Factories;
using Solribex.Infraestrutura.Database.Sql;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa
{
    public sealed class RepositorioPessoaSolribex
        : BancoDadosRepositorioBaseComIdentidadeNome<
            Pessoa,
            IdentidadePessoa,
            int,
            DatabaseInt32IdentityGenerator>,
            RepositorioPessoa
    {

        /// <summary>
        /// One scope is shared by NextId and GoForwardTo, so issuing ids and advancing the counter
        /// act on the same sequence.
        /// </summary>
        private static readonly IdentityScope Scope =
                Framework.Infraestrutura.IdentityGeneration.IdentityScope
                    .FromType<Pessoa>();

        /// <summary>
        /// Built once in the constructor by wrapping the criteria-based find query so that its
        /// result comes back as a PaginaResultado of Pessoa.
        /// </summary>
        private readonly RepositoryQuery<FindAllWithCriteriaRequest, PaginaResultado<Pessoa>>
            restaurarComFiltroQuery;

        private readonly RepositoryQuery<CountAllByCriteriaRequest, long>
            contarComFiltroQuery;

        public RepositorioPessoaSolribex(
        DatabaseInt32IdentityGenerator identityGenerator,
        CreateTableIfNotExistsFactory<Pessoa> createTableFactory,
        CreateTableIndexesFactory<Pessoa> createTableIndexesFactory,
        ExistsFactory<Pessoa, IdentidadePessoa> existsFactory,
        NameExistsFactory<Pessoa> nameExistsFactory,
        CountAllFactory<Pessoa> countAllFactory,
        InsertOneFactory<Pessoa> insertOneFactory,
        FindOneFactory<Pessoa, IdentidadePessoa> findOneFactory,
        FindAllFactory<Pessoa> findAllFactory,
        UpdateOneFactory<Pessoa> updateOneFactory,
        DeleteOneFactory<Pessoa, IdentidadePessoa> deleteOneFactory,
        FindAllWithDynamicCriteriaFactory<Pessoa> findAllWithCriteriaFactory,
        CountAllByDynamicCriteriaFactory<Pessoa> countAllByCriteriaFactory,
        ConnectionManager connectionManager)
        : base(
            identityGenerator,
            createTableFactory,
            createTableIndexesFactory,
            existsFactory,
            nameExistsFactory,
            countAllFactory,
            insertOneFactory,
            findOneFactory,
            findAllFactory,
            updateOneFactory,
            deleteOneFactory,
            connectionManager)
        {
            // These two factories are not passed to the base class. Their queries are created here
            // once and kept for the lifetime of the repository.
            restaurarComFiltroQuery = AdaptadorPaginacao.ConverteParaPaginacao<Pessoa>(
                findAllWithCriteriaFactory.Create());
            contarComFiltroQuery = countAllByCriteriaFactory.Create();
        }

        /// <summary>
        /// Asks the generator for the next value in the Pessoa scope, passing the context's command
        /// provider and cancellation, and wraps it as an IdentidadePessoa. The context parameter is
        /// nullable and may be left out.
        /// </summary>
        public async Task<IdentidadePessoa> CriarNovaIdentidade(
            WorkContext? context = null)
        {
            var id = await IdentityGenerator.NextId(
                    Scope,
                    context.TryGetDbCommandProvider(),
                    context.GetWorkCanceledOrDefault())
                .NoSync();

            return new IdentidadePessoa(id);
        }

        public async Task<PaginaResultado<Pessoa>> RestaurarPorPessoa(
             IdentidadePessoa identidade,
             int numeroPagina,
             int tamanhoPagina = 100,
             WorkContext? context = null)
        {
            // Filters on the identity column equal to the given value. The second request argument
            // is left at its default, and the page size falls back to 100 when none is given.
            return await
                restaurarComFiltroQuery.Execute
                (new FindAllWithCriteriaRequest(
                        CriarFiltroIdentidadePessoa(identidade),
                        default,
                        numeroPagina,
                        tamanhoPagina), context)
                .NoSync();
        }

        /// <summary>
        /// Overrides a base-class hook to move the generator forward to an identity's value. Unlike
        /// CriarNovaIdentidade, it reads workContext.WorkCanceled directly, so workContext must not
        /// be null here.
        /// </summary>
        protected override Task AvancarContadorIdentidade(
            IdentidadePessoa identidade,
            WorkContext workContext)
        {
            return IdentityGenerator.GoForwardTo(
                Scope,
                identidade.Valor,
                workContext.TryGetDbCommandProvider(),
                workContext.WorkCanceled
            );
        }

        private static MatchCriteriaCollection CriarFiltroIdentidadePessoa(
            IdentidadePessoa identidade)
        {
            // Builds an equality match between the column mapped as
            // MapeamentoPessoaSolribex.Identidade and the identity's underlying value.
            return MatchCriteriaFactory.ColumnEqualsTo(MapeamentoPessoaSolribex.Identidade, identidade.Valor);
        }
    }
}
