// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data.Common;
using Solribex.Infraestrutura.Database.DataTransfer;

namespace Solribex.Infraestrutura.Database.DataMapping;

/// <summary>
/// Converts a model both ways between objects and rows.
/// </summary>
public interface DatabaseAdapter<T> : DatabaseToObjectAdapter<T>, ObjectToDatabaseAdapter<T>
{
}

/// <summary>
/// Builds a model from the current row.
/// </summary>
public interface DatabaseToObjectAdapter<T>
{
    T FromDataReader(MappedDbDataReader reader);
}

/// <summary>
/// Gives the column values of a model (or of an identity: its key columns).
/// </summary>
public interface ObjectToDatabaseAdapter<T>
{
    IEnumerable<DbParameterDefinition> ToDbParameters(T value);
}

/// <summary>
/// Reads the current row by mapped column name.
/// </summary>
public sealed class MappedDbDataReader(DbDataReader reader)
{
    public int GetInt32(string column) => reader.GetInt32(reader.GetOrdinal(column));

    public string GetNotNullString(string column)
    {
        var ordinal = reader.GetOrdinal(column);
        return reader.IsDBNull(ordinal) ? throw new InvalidOperationException($"Column '{column}' is null.") : reader.GetString(ordinal);
    }

    public byte[] GetBytes(string column) => reader.GetFieldValue<byte[]>(reader.GetOrdinal(column));
}
