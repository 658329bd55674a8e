/*
 * Warnings for person operations as ushort bit flags. Each nonzero member is a distinct power of
 * two, so several warnings combine with bitwise OR.
 */
namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas;

[Flags]
public enum AvisosPessoa : ushort
{
    Nenhum = 0,
    SolicitanteDesconhecido = 1,
    SolicitanteNaoPermitido = 2,
    IdentidadeJaExiste = 4,
    OperadorNaoEncontrado = 8,
    ErroValidacao = 16,
    ErroComunicacao = 32,
    NomeJaExiste = 64,
    OutrosAgregadosReferenciam = 128,
    OperadorNaoPermitido = 256,
    PlanejamentoNaoPermitido = 8192,
    PlanejamentoNaoExiste = 16384,
    /// <summary>
    /// This is the top ushort bit, and the values 512 through 4096 are unassigned.
    /// </summary>
    IdentidadeNaoExiste = 32768
}
