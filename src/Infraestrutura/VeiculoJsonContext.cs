using System.Text.Json.Serialization;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura
{
    [JsonSerializable(typeof(VeiculoBanco))]
    internal sealed partial class VeiculoJsonContext : JsonSerializerContext
    {
    }
}
