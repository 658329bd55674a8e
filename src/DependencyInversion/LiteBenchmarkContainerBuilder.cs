/*
 * Builds the immutable container for the LiteDB benchmark. It combines the LiteDB registration for
 * the given mobile flag and database with a nested builder holding the Lite repositories, exposed
 * with their abstractions.
 */
namespace Solribex.Infraestrutura.APPBenchmark.DependencyInversion
{
    using System.Collections.Generic;

    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
    using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
    using Solribex.Infraestrutura.Collections.DependencyInversion;
    using Solribex.Infraestrutura.Dependency;

    public class LiteBenchmarkContainerBuilder : ImmutableContainerBuilder
    {
        public LiteBenchmarkContainerBuilder(bool mobile, string database)
            : base(GetBuilders(mobile, database)) { }

        /// <summary>
        /// Yields the LiteDB registration first, then the repository builder. Both are created
        /// lazily, only when the base builder enumerates the sequence.
        /// </summary>
        private static IEnumerable<ContainerBuilder> GetBuilders(bool mobile, string database)
        {
            yield return new LiteDbContainerRegistration(mobile, database);
            yield return new ImmutableContainerBuilder(GetRegistrations()).WithAbstractions();
        }

        /// <summary>
        /// Registers each of the three Lite repositories as a singleton, so every resolution shares
        /// one instance.
        /// </summary>
        private static IEnumerable<ContainerRegistration> GetRegistrations()
        {
            yield return CreateSingleton<RepositorioPessoaLite>();
            yield return CreateSingleton<RepositorioVeiculoLite>();
            yield return CreateSingleton<RepositorioVeiculoLiteProto>();
        }
    }
}
