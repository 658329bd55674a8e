/*
 * Holds one serialized vehicle for LiteDB, keyed by Id with the blob in Entidade. The BsonDocument
 * constructor and AsDocument read and write the same _id and Entidade fields by hand.
 */
using LiteDB;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

public sealed class VeiculoSerializadoBanco
{
    [BsonCtor]
    public VeiculoSerializadoBanco(int id, byte[] entidade)
    {
        Id = id;
        Entidade = entidade;
    }

    public VeiculoSerializadoBanco(BsonDocument doc)
    {
        Id = doc["_id"].AsInt32;
        Entidade = doc["Entidade"].AsBinary;
    }

    [BsonId(autoId: false)]
    public int Id { get; }
    public byte[] Entidade { get; }

    public BsonValue AsDocument()
        => new BsonDocument
        {
            ["_id"] = Id,
            ["Entidade"] = Entidade
        };
}
