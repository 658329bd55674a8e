// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Maquina.CasosDeUso.Servicos;

/// <summary>
/// What a service answered: a value, or the warnings that tell why there is none.
/// </summary>
public sealed class ResultadoServico<T>
{
    private readonly T valor;
    private readonly AvisosServico avisos;
    private readonly bool sucesso;

    private ResultadoServico(T valor, AvisosServico avisos, bool sucesso) => (this.valor, this.avisos, this.sucesso) = (valor, avisos, sucesso);

    public static ResultadoServico<T> Sucesso(T valor) => new(valor, AvisosServico.Nenhum, true);

    public static ResultadoServico<T> Falha(AvisosServico avisos) => new(default!, avisos, false);

    /// <summary>
    /// True with the value when the service answered; false with the warnings otherwise.
    /// </summary>
    public bool TryGetValue(out T valor, out AvisosServico avisos)
    {
        (valor, avisos) = (this.valor, this.avisos);
        return sucesso;
    }
}

/// <summary>
/// Why a service gave no answer.
/// </summary>
[Flags]
public enum AvisosServico
{
    Nenhum = 0,
    SolicitanteDesconhecido = 1,
    SolicitanteNaoEncontrado = 2,
    ServicoNaoAutorizado = 4,
}
