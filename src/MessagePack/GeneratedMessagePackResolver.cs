/*
 * Supplies MessagePack formatters for three types and writes each as an array in fixed positions.
 * GetFormatter<T> reads FormatterCache<T>, whose static constructor asks the helper once per T.
 * The helper maps the exact Type through closedTypeLookup to an index and creates the matching
 * formatter, or gives null for any other type. VeiculoBanco and VeiculoTesteMsg use 35-element
 * arrays and IdentidadeVeiculoTeste uses 2. Each Deserialize reads by position, skips positions it
 * does not know and leaves missing trailing members at their defaults. Strings and nested values
 * are resolved through options.Resolver.
 */
using MessagePack;

namespace MessagePack {
    /// <summary>
    /// Implements IFormatterResolver for exactly the three types listed in closedTypeLookup.
    /// </summary>
    internal class GeneratedMessagePackResolver : IFormatterResolver {
        /// <summary>
        /// The private constructor leaves Instance as the only object of this class.
        /// </summary>
        GeneratedMessagePackResolver() { }

        /// <summary>
        /// Delegates to the per-type static cache, so after the first call for a given T this is a
        /// plain field read with no dictionary lookup.
        /// </summary>
        public MessagePack.Formatters.IMessagePackFormatter<T> GetFormatter<T>() {
            return FormatterCache<T>.Formatter;
        }

        /// <summary>
        /// This resolver alone returns no formatter for string, yet its formatters ask
        /// options.Resolver for one, so options.Resolver must also cover built-in types.
        /// </summary>
        public static readonly IFormatterResolver Instance = new GeneratedMessagePackResolver();

        /// <summary>
        /// The runtime runs this static constructor once for each closed T, so each T's formatter
        /// is created at most once and then shared.
        /// </summary>
        static class FormatterCache<T> {
            internal static readonly MessagePack.Formatters.IMessagePackFormatter<T> Formatter;

            static FormatterCache() {
                // Called with typeof(T) once per T; the result is stored in Formatter and never
                // looked up again for that T.
                var f = GeneratedMessagePackResolverGetFormatterHelper.GetFormatter(typeof(T));
                // For a type outside the lookup, f is null and Formatter stays null, which is how
                // the resolver reports that it has no formatter for T.
                if(f != null) {
                    // The cast holds because each lookup index pairs a type with the formatter for
                    // that same type.
                    Formatter = (MessagePack.Formatters.IMessagePackFormatter<T>)f;
                }
            }
        }

        static class GeneratedMessagePackResolverGetFormatterHelper {
            /// <summary>
            /// The dictionary compares Type objects, so only these exact types match. A derived
            /// type or any other type falls through to null.
            /// </summary>
            internal static object GetFormatter(System.Type t) {
                int lookup;
                if(closedTypeLookup.TryGetValue(t, out lookup)) {
                    switch(lookup) {
                        // A new formatter is created on each call here. FormatterCache keeps the
                        // one used afterwards.
                        case 0: return new GeneratedMessagePackResolver.Solribex.Infraestrutura.APPBenchmark.Infraestrutura.VeiculoBancoFormatter();
                        case 1: return new GeneratedMessagePackResolver.Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTesteFormatter();
                        case 2: return new GeneratedMessagePackResolver.Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.VeiculoTesteMsgFormatter();
                        // Reached only if the lookup held an index that has no case here.
                        default: return null;
                    }
                }
                return null;
            }

            /// <summary>
            /// The capacity of 3 matches the three entries. Each index must agree with its case in
            /// the switch above.
            /// </summary>
            static readonly System.Collections.Generic.Dictionary<System.Type, int> closedTypeLookup = new System.Collections.Generic.Dictionary<System.Type, int>(3) {
                { typeof(global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.VeiculoBanco), 0 },
                { typeof(global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste), 1 },
                { typeof(global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.VeiculoTesteMsg), 2 },
            };
        }

        /// <summary>
        /// These nested classes repeat the model types' namespace path inside the resolver, which
        /// gives each formatter the full name the switch above spells out.
        /// </summary>
        internal class Solribex {
        internal class Infraestrutura {
        internal class APPBenchmark {

        internal class Infraestrutura {

        /// <summary>
        /// Positions in the array: 0 Id, 1 Nome, 2 Email, 3 Idade, 4 to 33 Dado1 to Dado30 (Dado n
        /// sits at n + 3, so Dado10 is at 13), and 34 Estado. Serialize and Deserialize must keep
        /// the same positions.
        /// </summary>
        internal sealed class VeiculoBancoFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.VeiculoBanco> {

            public void Serialize(ref MessagePackWriter writer, global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.VeiculoBanco value, MessagePackSerializerOptions options) {
                // A null object is written as a single nil, which Deserialize turns back into
                // null.
                if(value == null)
                {
                    writer.WriteNil();
                    return;
                }

                // Strings go through the options' resolver rather than direct writes, so that
                // resolver's string formatter decides their encoding, null included.
                IFormatterResolver formatterResolver = options.Resolver;
                // 35 = Id + Nome + Email + Idade + 30 Dado values + Estado. If this count differs
                // from the number of writes that follow, the array is malformed.
                writer.WriteArrayHeader(35);
                // Integers are written directly, and the writer picks the smallest MessagePack
                // integer form that fits.
                writer.Write(value.Id);
                formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Nome, options);
                formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Email, options);
                writer.Write(value.Idade);
                // Dado1 to Dado30 fill positions 4 to 33 in this order, and Deserialize reads them
                // back with ReadSingle.
                writer.Write(value.Dado1);
                writer.Write(value.Dado2);
                writer.Write(value.Dado3);
                writer.Write(value.Dado4);
                writer.Write(value.Dado5);
                writer.Write(value.Dado6);
                writer.Write(value.Dado7);
                writer.Write(value.Dado8);
                writer.Write(value.Dado9);
                writer.Write(value.Dado10);
                writer.Write(value.Dado11);
                writer.Write(value.Dado12);
                writer.Write(value.Dado13);
                writer.Write(value.Dado14);
                writer.Write(value.Dado15);
                writer.Write(value.Dado16);
                writer.Write(value.Dado17);
                writer.Write(value.Dado18);
                writer.Write(value.Dado19);
                writer.Write(value.Dado20);
                writer.Write(value.Dado21);
                writer.Write(value.Dado22);
                writer.Write(value.Dado23);
                writer.Write(value.Dado24);
                writer.Write(value.Dado25);
                writer.Write(value.Dado26);
                writer.Write(value.Dado27);
                writer.Write(value.Dado28);
                writer.Write(value.Dado29);
                writer.Write(value.Dado30);
                // Estado closes the array at position 34.
                formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Estado, options);
            }

            public global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.VeiculoBanco Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options) {
                // A nil where the array should be means the object was null, so no depth step is
                // taken.
                if(reader.TryReadNil()) return null;

                // DepthStep raises the reader's depth and throws once the options' maximum is
                // passed, which limits nesting. The matching decrement comes before the return.
                options.Security.DepthStep(ref reader);
                var formatterResolver = options.Resolver;
                // ReadArrayHeader throws if the next value is not an array, so data encoded as a
                // map is rejected.
                var length = reader.ReadArrayHeader();
                // The object is built before the loop and filled one property at a time, so
                // positions missing from a shorter array keep their defaults. For example, a
                // 4-element array sets only Id, Nome, Email and Idade.
                var target = new global::Solribex.Infraestrutura.APPBenchmark.Infraestrutura.VeiculoBanco();

                for(int i = 0; i < length; i++) {
                    // Only the position decides the target property, since the array carries no
                    // names.
                    switch(i) {
                        case 0:
                            target.Id = reader.ReadInt32();
                            break;
                        case 1:
                            target.Nome = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                            break;
                        case 2:
                            target.Email = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                            break;
                        case 3:
                            target.Idade = reader.ReadInt32();
                            break;
                        case 4:
                            target.Dado1 = reader.ReadSingle();
                            break;
                        case 5:
                            target.Dado2 = reader.ReadSingle();
                            break;
                        case 6:
                            target.Dado3 = reader.ReadSingle();
                            break;
                        case 7:
                            target.Dado4 = reader.ReadSingle();
                            break;
                        case 8:
                            target.Dado5 = reader.ReadSingle();
                            break;
                        case 9:
                            target.Dado6 = reader.ReadSingle();
                            break;
                        case 10:
                            target.Dado7 = reader.ReadSingle();
                            break;
                        case 11:
                            target.Dado8 = reader.ReadSingle();
                            break;
                        case 12:
                            target.Dado9 = reader.ReadSingle();
                            break;
                        case 13:
                            target.Dado10 = reader.ReadSingle();
                            break;
                        case 14:
                            target.Dado11 = reader.ReadSingle();
                            break;
                        case 15:
                            target.Dado12 = reader.ReadSingle();
                            break;
                        case 16:
                            target.Dado13 = reader.ReadSingle();
                            break;
                        case 17:
                            target.Dado14 = reader.ReadSingle();
                            break;
                        case 18:
                            target.Dado15 = reader.ReadSingle();
                            break;
                        case 19:
                            target.Dado16 = reader.ReadSingle();
                            break;
                        case 20:
                            target.Dado17 = reader.ReadSingle();
                            break;
                        case 21:
                            target.Dado18 = reader.ReadSingle();
                            break;
                        case 22:
                            target.Dado19 = reader.ReadSingle();
                            break;
                        case 23:
                            target.Dado20 = reader.ReadSingle();
                            break;
                        case 24:
                            target.Dado21 = reader.ReadSingle();
                            break;
                        case 25:
                            target.Dado22 = reader.ReadSingle();
                            break;
                        case 26:
                            target.Dado23 = reader.ReadSingle();
                            break;
                        case 27:
                            target.Dado24 = reader.ReadSingle();
                            break;
                        case 28:
                            target.Dado25 = reader.ReadSingle();
                            break;
                        case 29:
                            target.Dado26 = reader.ReadSingle();
                            break;
                        case 30:
                            target.Dado27 = reader.ReadSingle();
                            break;
                        case 31:
                            target.Dado28 = reader.ReadSingle();
                            break;
                        case 32:
                            target.Dado29 = reader.ReadSingle();
                            break;
                        case 33:
                            target.Dado30 = reader.ReadSingle();
                            break;
                        // Position 34 is the last one this layout knows.
                        case 34:
                            target.Estado = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                            break;
                        // Positions 35 and above are skipped, so the reader still moves past every
                        // element of a longer array.
                        default:
                            reader.Skip();
                            break;
                    }
                }

                // Undoes the DepthStep above; this runs only when the method returns normally.
                reader.Depth--;
                return target;
            }
        }
        }

        /// <summary>
        /// Same nesting scheme, repeating the message types' namespace path.
        /// </summary>
        internal class Mensagens {
        internal class VeiculosTeste {
        internal class Dados {

        /// <summary>
        /// Writes a 2-element array: position 0 is always nil and position 1 holds Valor.
        /// Deserialize ignores position 0 and passes Valor to the constructor.
        /// </summary>
        internal sealed class IdentidadeVeiculoTesteFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste> {

            public void Serialize(ref MessagePackWriter writer, global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste value, MessagePackSerializerOptions options) {
                if(value == null)
                {
                    writer.WriteNil();
                    return;
                }

                writer.WriteArrayHeader(2);
                // Position 0 carries no member. The nil keeps Valor at position 1.
                writer.WriteNil();
                // Valor is written as a plain integer, and Deserialize reads it back with
                // ReadInt32.
                writer.Write(value.Valor);
            }

            public global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options) {
                if(reader.TryReadNil()) return null;

                options.Security.DepthStep(ref reader);
                // Only the element count is needed here; what each position holds is decided in
                // the loop.
                var length = reader.ReadArrayHeader();
                // Valor is collected here and handed to the constructor after the loop. It stays 0
                // if the array has fewer than 2 elements.
                int __Valor__ = default(int);

                for(int i = 0; i < length; i++)
                {
                    switch (i)
                    {
                        // Only position 1 is read. Position 0 and any position past 1 go to Skip.
                        case 1:
                            __Valor__ = reader.ReadInt32();
                            break;
                        default:
                            reader.Skip();
                            break;
                    }
                }

                // The object is created only after every element is consumed, so the reader
                // already sits past the whole array.
                var ____result = new global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste(__Valor__);
                reader.Depth--;
                return ____result;
            }
        }


        /// <summary>
        /// Uses the same 35-position layout as VeiculoBancoFormatter, except that position 0 holds
        /// Identidade, a nested IdentidadeVeiculoTeste value, instead of an int Id.
        /// </summary>
        internal sealed class VeiculoTesteMsgFormatter : global::MessagePack.Formatters.IMessagePackFormatter<global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.VeiculoTesteMsg> {

            public void Serialize(ref MessagePackWriter writer, global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.VeiculoTesteMsg value, MessagePackSerializerOptions options) {
                if(value == null)
                {
                    writer.WriteNil();
                    return;
                }

                IFormatterResolver formatterResolver = options.Resolver;
                writer.WriteArrayHeader(35);
                // Identidade is written by whatever formatter options.Resolver returns for
                // IdentidadeVeiculoTeste, and GetFormatterWithVerify throws if it has none. With
                // this resolver in the chain, that is IdentidadeVeiculoTesteFormatter, which
                // writes null as nil.
                formatterResolver.GetFormatterWithVerify<global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste>().Serialize(ref writer, value.Identidade, options);
                formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Nome, options);
                formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Email, options);
                // Idade at position 3 and the 30 Dado values at 4 to 33 follow, in the order
                // Deserialize reads them.
                writer.Write(value.Idade);
                writer.Write(value.Dado1);
                writer.Write(value.Dado2);
                writer.Write(value.Dado3);
                writer.Write(value.Dado4);
                writer.Write(value.Dado5);
                writer.Write(value.Dado6);
                writer.Write(value.Dado7);
                writer.Write(value.Dado8);
                writer.Write(value.Dado9);
                writer.Write(value.Dado10);
                writer.Write(value.Dado11);
                writer.Write(value.Dado12);
                writer.Write(value.Dado13);
                writer.Write(value.Dado14);
                writer.Write(value.Dado15);
                writer.Write(value.Dado16);
                writer.Write(value.Dado17);
                writer.Write(value.Dado18);
                writer.Write(value.Dado19);
                writer.Write(value.Dado20);
                writer.Write(value.Dado21);
                writer.Write(value.Dado22);
                writer.Write(value.Dado23);
                writer.Write(value.Dado24);
                writer.Write(value.Dado25);
                writer.Write(value.Dado26);
                writer.Write(value.Dado27);
                writer.Write(value.Dado28);
                writer.Write(value.Dado29);
                writer.Write(value.Dado30);
                // Estado closes the array at position 34.
                formatterResolver.GetFormatterWithVerify<string>().Serialize(ref writer, value.Estado, options);
            }

            public global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.VeiculoTesteMsg Deserialize(ref MessagePackReader reader, MessagePackSerializerOptions options) {
                if(reader.TryReadNil()) return null;

                options.Security.DepthStep(ref reader);
                var formatterResolver = options.Resolver;
                var length = reader.ReadArrayHeader();
                // A shorter array leaves the later properties at their defaults, as in
                // VeiculoBancoFormatter.
                var target = new global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.VeiculoTesteMsg();

                for(int i = 0; i < length; i++) {
                    switch(i) {
                        case 0:
                            // The nested formatter consumes the whole inner value, so the loop
                            // goes on at position 1 with the reader in the right place.
                            target.Identidade = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<global::Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados.IdentidadeVeiculoTeste>(formatterResolver).Deserialize(ref reader, options);
                            break;
                        case 1:
                            target.Nome = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                            break;
                        case 2:
                            target.Email = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                            break;
                        case 3:
                            target.Idade = reader.ReadInt32();
                            break;
                        case 4:
                            target.Dado1 = reader.ReadSingle();
                            break;
                        case 5:
                            target.Dado2 = reader.ReadSingle();
                            break;
                        case 6:
                            target.Dado3 = reader.ReadSingle();
                            break;
                        case 7:
                            target.Dado4 = reader.ReadSingle();
                            break;
                        case 8:
                            target.Dado5 = reader.ReadSingle();
                            break;
                        case 9:
                            target.Dado6 = reader.ReadSingle();
                            break;
                        case 10:
                            target.Dado7 = reader.ReadSingle();
                            break;
                        case 11:
                            target.Dado8 = reader.ReadSingle();
                            break;
                        case 12:
                            target.Dado9 = reader.ReadSingle();
                            break;
                        case 13:
                            target.Dado10 = reader.ReadSingle();
                            break;
                        case 14:
                            target.Dado11 = reader.ReadSingle();
                            break;
                        case 15:
                            target.Dado12 = reader.ReadSingle();
                            break;
                        case 16:
                            target.Dado13 = reader.ReadSingle();
                            break;
                        case 17:
                            target.Dado14 = reader.ReadSingle();
                            break;
                        case 18:
                            target.Dado15 = reader.ReadSingle();
                            break;
                        case 19:
                            target.Dado16 = reader.ReadSingle();
                            break;
                        case 20:
                            target.Dado17 = reader.ReadSingle();
                            break;
                        case 21:
                            target.Dado18 = reader.ReadSingle();
                            break;
                        case 22:
                            target.Dado19 = reader.ReadSingle();
                            break;
                        case 23:
                            target.Dado20 = reader.ReadSingle();
                            break;
                        case 24:
                            target.Dado21 = reader.ReadSingle();
                            break;
                        case 25:
                            target.Dado22 = reader.ReadSingle();
                            break;
                        case 26:
                            target.Dado23 = reader.ReadSingle();
                            break;
                        case 27:
                            target.Dado24 = reader.ReadSingle();
                            break;
                        case 28:
                            target.Dado25 = reader.ReadSingle();
                            break;
                        case 29:
                            target.Dado26 = reader.ReadSingle();
                            break;
                        case 30:
                            target.Dado27 = reader.ReadSingle();
                            break;
                        case 31:
                            target.Dado28 = reader.ReadSingle();
                            break;
                        case 32:
                            target.Dado29 = reader.ReadSingle();
                            break;
                        case 33:
                            target.Dado30 = reader.ReadSingle();
                            break;
                        case 34:
                            target.Estado = global::MessagePack.FormatterResolverExtensions.GetFormatterWithVerify<string>(formatterResolver).Deserialize(ref reader, options);
                            break;
                        // Positions past 34 are skipped.
                        default:
                            reader.Skip();
                            break;
                    }
                }

                // Restores the depth raised by DepthStep.
                reader.Depth--;
                return target;
            }
        }
        }
        }
        }

        }
        }
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>
    /// Marks a method with the source path and position of the call site it serves. Because of
    /// Conditional("DEBUG"), the attribute is kept on methods only when DEBUG is defined.
    /// AllowMultiple lets one method carry several positions. The constructor arguments are not
    /// stored in any member.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    internal sealed class CallSiteLocationAttribute(string path, int lineNumber, int columnNumber) : Attribute;
}
