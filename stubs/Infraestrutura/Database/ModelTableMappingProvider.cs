// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Infraestrutura.Database.DataMapping;

namespace Solribex.Infraestrutura.Database;

/// <summary>
/// Gives the table mapping of a model to the factories that build its SQL.
/// </summary>
public interface TableMappingProvider<TModel>
{
    IndexedTableMapping Mapping { get; }
}

/// <summary>
/// Ties the model TModel to its mapping TMapping.
/// </summary>
public sealed class ModelTableMappingProvider<TModel, TMapping>(TMapping mapping) : TableMappingProvider<TModel>
    where TMapping : IndexedTableMapping
{
    public IndexedTableMapping Mapping => mapping;
}
