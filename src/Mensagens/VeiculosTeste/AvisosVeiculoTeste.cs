/*
 * Warnings for test-vehicle operations as ushort bit flags. Powers of two combine with bitwise OR.
 */
namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste;

[Flags]
public enum AvisosVeiculoTeste : ushort
{
    Nenhum = 0,
    SolicitanteDesconhecido = 1,
    SolicitanteNaoPermitido = 2,
    IdentidadeJaExiste = 4,
    VeiculoNaoEncontrado = 8,
    ErroValidacao = 16,
    ErroComunicacao = 32,
    NomeJaExiste = 64,
    OutrosAgregadosReferenciam = 128,
    /// <summary>
    /// This is 256 here but 32768 in the person warnings, so raw bits don't map across the two
    /// enums.
    /// </summary>
    IdentidadeNaoExiste = 256
}
