// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
using Solribex.Infraestrutura.Dependency;
using Solribex.Infraestrutura.Serialization.BinarySlim.DotNetSerialization;
using Solribex.Infraestrutura.Serialization.Header.Code;

namespace Solribex.Maquina.Cadastro.Infraestrutura;

/// <summary>
/// Registers the serialization of the records: the TypeRegistrationProvider the program's Serializer
/// is built with, and the HeaderSerializer&lt;CodeHeader&gt; over that Serializer and every
/// HeaderCodeRegistration the program registers. The number the program passes (1000) has no
/// meaning known from the callers; nothing here uses it.
/// </summary>
public sealed class CadastroContainerBuilder : ImmutableContainerBuilder
{
    public CadastroContainerBuilder(int valor)
        : base([CreateSingleton<TypeRegistrationProvider>(), CreateSingleton<CodeHeaderSerializer>().WithAbstractions()])
    {
    }
}
