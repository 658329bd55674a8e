/*
 * Holds the same five person fields as PessoaBanco plus thirty float values, Dado1 to Dado30.
 * Attributes and hand-written methods let MemoryPack, MessagePack, protobuf-net, ISerializable and
 * LiteDB each write an instance. Each format finds a field in a different place: MessagePack by
 * Key, protobuf-net by ProtoMember, GetObjectData and AsDocument by the string names in code, and
 * LiteDB by property name plus BsonId. Adding a property means updating all of these consistently.
 */
using System;
using System.Runtime.Serialization;
using LiteDB;
using MemoryPack;
using MessagePack;
using ProtoBuf;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura
{
    [MemoryPackable]
    [MessagePackObject]
    [Serializable]
    [ProtoContract]
    public sealed partial class VeiculoBanco : ISerializable
    {
        /// <summary>
        /// Key and ProtoMember numbers match for every member except Id, where Dado n uses n + 3 in
        /// both (Dado30 is 33). Id is Key 0 but ProtoMember 35, since protobuf field numbers must
        /// be positive. Renumbering any member makes previously written data load into the wrong
        /// property.
        /// </summary>
        [Key(1)][ProtoMember(1)] public string Nome { get; set; } = string.Empty;
        [Key(2)][ProtoMember(2)] public string Email { get; set; } = string.Empty;
        /// <summary>
        /// Estado is declared beside the strings but numbered last, after Dado30 at 33. MessagePack
        /// integer keys map to array positions, so keys 0 to 34 give a 35-slot array with no gaps.
        /// </summary>
        [Key(34)][ProtoMember(34)] public string Estado { get; set; } = string.Empty;

        public VeiculoBanco()
        {
            Id = 0; Nome = string.Empty; Email = string.Empty; Idade = 0; Estado = string.Empty;
        }

        /// <summary>
        /// BsonId(false) turns off LiteDB's automatic id generation, so the caller sets Id, and
        /// records left at the default 0 share the same _id.
        /// </summary>
        [BsonId(false)]
        [Key(0)][ProtoMember(35)] public int Id { get; set; }
        [Key(3)][ProtoMember(3)] public int Idade { get; set; }
        [Key(4)][ProtoMember(4)] public float Dado1 { get; set; }
        [Key(5)][ProtoMember(5)] public float Dado2 { get; set; }
        [Key(6)][ProtoMember(6)] public float Dado3 { get; set; }
        [Key(7)][ProtoMember(7)] public float Dado4 { get; set; }
        [Key(8)][ProtoMember(8)] public float Dado5 { get; set; }
        [Key(9)][ProtoMember(9)] public float Dado6 { get; set; }
        [Key(10)][ProtoMember(10)] public float Dado7 { get; set; }
        [Key(11)][ProtoMember(11)] public float Dado8 { get; set; }
        [Key(12)][ProtoMember(12)] public float Dado9 { get; set; }
        [Key(13)][ProtoMember(13)] public float Dado10 { get; set; }
        [Key(14)][ProtoMember(14)] public float Dado11 { get; set; }
        [Key(15)][ProtoMember(15)] public float Dado12 { get; set; }
        [Key(16)][ProtoMember(16)] public float Dado13 { get; set; }
        [Key(17)][ProtoMember(17)] public float Dado14 { get; set; }
        [Key(18)][ProtoMember(18)] public float Dado15 { get; set; }
        [Key(19)][ProtoMember(19)] public float Dado16 { get; set; }
        [Key(20)][ProtoMember(20)] public float Dado17 { get; set; }
        [Key(21)][ProtoMember(21)] public float Dado18 { get; set; }
        [Key(22)][ProtoMember(22)] public float Dado19 { get; set; }
        [Key(23)][ProtoMember(23)] public float Dado20 { get; set; }
        [Key(24)][ProtoMember(24)] public float Dado21 { get; set; }
        [Key(25)][ProtoMember(25)] public float Dado22 { get; set; }
        [Key(26)][ProtoMember(26)] public float Dado23 { get; set; }
        [Key(27)][ProtoMember(27)] public float Dado24 { get; set; }
        [Key(28)][ProtoMember(28)] public float Dado25 { get; set; }
        [Key(29)][ProtoMember(29)] public float Dado26 { get; set; }
        [Key(30)][ProtoMember(30)] public float Dado27 { get; set; }
        [Key(31)][ProtoMember(31)] public float Dado28 { get; set; }
        [Key(32)][ProtoMember(32)] public float Dado29 { get; set; }
        [Key(33)][ProtoMember(33)] public float Dado30 { get; set; }

        /// <summary>
        /// Prints only the five person fields, with Estado labelled UF, and none of the Dado
        /// values.
        /// </summary>
        public override string ToString()
        {
            return $"ID: {Id}, Nome: {Nome}, Email: {Email}, Idade: {Idade}, UF: {Estado}";
        }

        /// <summary>
        /// Builds the document by hand with the key names PessoaBanco's BsonDocument constructor
        /// reads, including "_id" for Id. Each float widens to a double BsonValue, so 0.1f is
        /// stored as 0.10000000149011612.
        /// </summary>
        public BsonValue AsDocument()
        {
            return new BsonDocument
            {
                ["_id"] = Id,
                ["Nome"] = Nome,
                ["Email"] = Email,
                ["Idade"] = Idade,
                ["Dado1"] = Dado1,
                ["Dado2"] = Dado2,
                ["Dado3"] = Dado3,
                ["Dado4"] = Dado4,
                ["Dado5"] = Dado5,
                ["Dado6"] = Dado6,
                ["Dado7"] = Dado7,
                ["Dado8"] = Dado8,
                ["Dado9"] = Dado9,
                ["Dado10"] = Dado10,
                ["Dado11"] = Dado11,
                ["Dado12"] = Dado12,
                ["Dado13"] = Dado13,
                ["Dado14"] = Dado14,
                ["Dado15"] = Dado15,
                ["Dado16"] = Dado16,
                ["Dado17"] = Dado17,
                ["Dado18"] = Dado18,
                ["Dado19"] = Dado19,
                ["Dado20"] = Dado20,
                ["Dado21"] = Dado21,
                ["Dado22"] = Dado22,
                ["Dado23"] = Dado23,
                ["Dado24"] = Dado24,
                ["Dado25"] = Dado25,
                ["Dado26"] = Dado26,
                ["Dado27"] = Dado27,
                ["Dado28"] = Dado28,
                ["Dado29"] = Dado29,
                ["Dado30"] = Dado30,
                ["Estado"] = Estado
            };
        }

        /// <summary>
        /// This is an explicit interface implementation, so it runs only through an ISerializable
        /// reference. It uses "Id" where AsDocument uses "_id", and each Dado goes through
        /// AddValue's float overload.
        /// </summary>
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("Id", Id);
            info.AddValue<string>("Nome", Nome);
            info.AddValue<string>("Email", Email);
            info.AddValue("Idade", Idade);
            info.AddValue("Dado1", Dado1);
            info.AddValue("Dado2", Dado2);
            info.AddValue("Dado3", Dado3);
            info.AddValue("Dado4", Dado4);
            info.AddValue("Dado5", Dado5);
            info.AddValue("Dado6", Dado6);
            info.AddValue("Dado7", Dado7);
            info.AddValue("Dado8", Dado8);
            info.AddValue("Dado9", Dado9);
            info.AddValue("Dado10", Dado10);
            info.AddValue("Dado11", Dado11);
            info.AddValue("Dado12", Dado12);
            info.AddValue("Dado13", Dado13);
            info.AddValue("Dado14", Dado14);
            info.AddValue("Dado15", Dado15);
            info.AddValue("Dado16", Dado16);
            info.AddValue("Dado17", Dado17);
            info.AddValue("Dado18", Dado18);
            info.AddValue("Dado19", Dado19);
            info.AddValue("Dado20", Dado20);
            info.AddValue("Dado21", Dado21);
            info.AddValue("Dado22", Dado22);
            info.AddValue("Dado23", Dado23);
            info.AddValue("Dado24", Dado24);
            info.AddValue("Dado25", Dado25);
            info.AddValue("Dado26", Dado26);
            info.AddValue("Dado27", Dado27);
            info.AddValue("Dado28", Dado28);
            info.AddValue("Dado29", Dado29);
            info.AddValue("Dado30", Dado30);
            info.AddValue<string>("Estado", Estado);
        }
    }
}
