// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Infraestrutura.Database.DataMapping;
using Solribex.Infraestrutura.Database.DataTransfer;

namespace Solribex.Infraestrutura.Database.Sql;

/// <summary>
/// Conditions a row must all meet; an empty collection matches every row.
/// </summary>
public sealed class MatchCriteriaCollection
{
    private readonly List<DbParameterDefinition> equalities = [];

    public MatchCriteriaCollection ColumnEqualsTo(string column, object? value)
    {
        equalities.Add(new(column, value));
        return this;
    }

    /// <summary>
    /// The WHERE clause (empty when there is no condition), adding its values to parameters.
    /// </summary>
    internal string ToWhere(List<DbParameterDefinition> parameters)
        => equalities.Count == 0 ? "" : " WHERE " + SqlText.Equalities(equalities, parameters, " AND ");
}

public static class MatchCriteriaFactory
{
    public static MatchCriteriaCollection ColumnEqualsTo(string column, object? value)
        => new MatchCriteriaCollection().ColumnEqualsTo(column, value);
}

/// <summary>
/// The column rows are sorted by, and in which order.
/// </summary>
public sealed record SortCriteria(string Column, SortOrder Order = SortOrder.Ascending);

/// <summary>
/// SQLite text helpers shared by the factories.
/// </summary>
internal static class SqlText
{
    public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

    /// <summary>
    /// "column" = @pN for each value, joined by separator; the values go to parameters as @pN.
    /// </summary>
    public static string Equalities(IEnumerable<DbParameterDefinition> values, List<DbParameterDefinition> parameters, string separator)
        => string.Join(separator, values.Select(v => Quote(v.Name) + " = " + Add(parameters, v.Value)));

    /// <summary>
    /// Adds value as the next parameter and returns its name.
    /// </summary>
    public static string Add(List<DbParameterDefinition> parameters, object? value)
    {
        var name = "@p" + parameters.Count;
        parameters.Add(new(name, value));
        return name;
    }

    public static string Order(SortOrder order) => order == SortOrder.Descending ? " DESC" : " ASC";
}
