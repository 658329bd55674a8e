// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using LiteDB;
using Solribex.Infraestrutura.Collections.Transaction;
using Solribex.Infraestrutura.Dependency;

namespace Solribex.Infraestrutura.Collections.DependencyInversion;

/// <summary>
/// Registers the LiteDatabase on the file database, opened on first resolve, and the
/// LiteUnitOfWorkFactory over it. With recreate, the file and its "-log" companion are deleted
/// first. The file sits in the current directory on desktop and on mobile alike (a mobile app runs
/// in its own data folder), where the benchmarks' cleanups delete it.
/// </summary>
public class LiteDbContainerRegistration : ImmutableContainerBuilder
{
    public LiteDbContainerRegistration(bool mobile, string database, bool recreate = false)
        : base(GetRegistrations(database, recreate))
    {
    }

    private static IEnumerable<ContainerRegistration> GetRegistrations(string database, bool recreate)
    {
        yield return CreateSingleton<LiteDatabase>(_ =>
        {
            if (recreate)
            {
                File.Delete(database);
                File.Delete(Path.ChangeExtension(database, null) + "-log" + Path.GetExtension(database));
            }
            return new LiteDatabase(database);
        });
        yield return CreateSingleton<LiteUnitOfWorkFactory>();
    }
}
