/*
 * Holds one person record (Id, Nome, Email, Idade, Estado) and converts it between three forms.
 * The BsonDocument constructor reads it from a LiteDB document and AsDocument writes it back.
 * GetObjectData writes it for ISerializable and the private constructor reads it back. ToString
 * gives a one-line text form. Each reader and writer in a pair must use the same key names, or a
 * round trip will not find its fields.
 */
using System;
using System.Runtime.Serialization;
using LiteDB;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura
{
    [Serializable]
    public sealed class PessoaBanco : ISerializable
    {
        public string Nome { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string Estado { get; set; } = string.Empty;

        public PessoaBanco()
        {
            Id = 0; Nome = string.Empty; Email = string.Empty; Idade = 0; Estado = string.Empty;
        }

        /// <summary>
        /// Reads each field by its stored key, so Id comes from "_id", the key AsDocument writes it
        /// under. The AsInt32 and AsString reads expect the document to hold those types.
        /// </summary>
        public PessoaBanco(BsonDocument doc)
        {
            Id = doc["_id"].AsInt32;
            Nome = doc["Nome"].AsString;
            Email = doc["Email"].AsString;
            Idade = doc["Idade"].AsInt32;
            Estado = doc["Estado"].AsString;
        }

        private PessoaBanco(SerializationInfo info, StreamingContext context)
        {
            Id = info.GetInt32("Id");
            Nome = info.GetNotNullValue<string>("Nome");
            Email = info.GetNotNullValue<string>("Email");
            Idade = info.GetInt32("Idade");
            Estado = info.GetNotNullValue<string>("Estado");
        }

        [BsonId(false)]
        public int Id { get; set; }
        public int Idade { get; set; }

        public override string ToString()
        {
            return $"ID: {Id}, Nome: {Nome}, Email: {Email}, Idade: {Idade}, UF: {Estado}";
        }

        public BsonValue AsDocument()
        {
            return new BsonDocument
            {
                ["_id"] = Id,
                ["Nome"] = Nome,
                ["Email"] = Email,
                ["Idade"] = Idade,
                ["Estado"] = Estado
            };
        }

        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", Id);
            info.AddValue<string>("Nome", Nome);
            info.AddValue<string>("Email", Email);
            info.AddValue("Idade", Idade);
            info.AddValue<string>("Estado", Estado);
        }
    }
}
