// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Framework.Aplicacao;
using Solribex.Infraestrutura.Database.DataAccess;
using Solribex.Infraestrutura.Database.IdentityGeneration;
using Solribex.Infraestrutura.Database.RepositoryServicing.Factories;
using Solribex.Infraestrutura.Dependency;

namespace Solribex.Infraestrutura.Database.DependencyInversion;

/// <summary>
/// Registers the database-independent part of the SQL repositories: the UnitOfWorkFactory (the
/// ConnectionManager a database builder such as FileSqliteContainerBuilder registers), the
/// identity generator and the repository factories as open generics, which take the model's
/// TableMappingProvider and adapters registered by the app.
/// </summary>
public class DatabaseContainerBuilder : ImmutableContainerBuilder
{
    public DatabaseContainerBuilder() : base(GetRegistrations())
    {
    }

    private static IEnumerable<ContainerRegistration> GetRegistrations()
    {
        yield return CreateSingleton<UnitOfWorkFactory>(container => container.Resolve<ConnectionManager>());
        yield return CreateSingleton<DatabaseInt32IdentityGenerator>();
        Type[] factories =
        [
            typeof(CreateTableIfNotExistsFactory<>), typeof(CreateTableIndexesFactory<>), typeof(ExistsFactory<,>),
            typeof(NameExistsFactory<>), typeof(CountAllFactory<>), typeof(CountAllByDynamicCriteriaFactory<>),
            typeof(InsertOneFactory<>), typeof(FindOneFactory<,>), typeof(FindAllFactory<>),
            typeof(FindAllWithDynamicCriteriaFactory<>), typeof(UpdateOneFactory<>), typeof(DeleteOneFactory<,>),
        ];
        foreach (var factory in factories)
            yield return CreateSingleton(factory, factory);
    }
}
