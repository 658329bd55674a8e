// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Infraestrutura.Database.DataTransfer;

/// <summary>
/// One value handed to the database, named by the mapped column it belongs to.
/// </summary>
public readonly record struct DbParameterDefinition(string Name, object? Value);
