// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using System.Data;
using System.Globalization;
using Dapper;

namespace Solribex.Infraestrutura.Dapper.DataAccess;

/// <summary>
/// Stores DateTimeOffset as round-trip ISO text ("O"), offset included, and reads it back.
/// </summary>
public sealed class SqliteDateTimeOffsetHandler : SqlMapper.TypeHandler<DateTimeOffset>
{
    public override DateTimeOffset Parse(object value) =>
        DateTimeOffset.Parse((string)value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

    public override void SetValue(IDbDataParameter parameter, DateTimeOffset value)
    {
        parameter.DbType = DbType.String;
        parameter.Value = value.ToString("O", CultureInfo.InvariantCulture);
    }
}
