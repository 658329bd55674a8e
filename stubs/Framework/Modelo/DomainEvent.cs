// Stand-in for the unavailable in-house framework (Solribex): written from its callers in this program.
namespace Solribex.Framework.Modelo;

/// <summary>
/// What an aggregate's change method reports.
/// </summary>
public abstract class DomainEvent
{
}

/// <summary>
/// The outcome of a change: SemMudancas when the value was already the same, Corretamente when it
/// was applied.
/// </summary>
public sealed class AlteracaoRealizada : DomainEvent
{
    public static readonly AlteracaoRealizada SemMudancas = new(nameof(SemMudancas));
    public static readonly AlteracaoRealizada Corretamente = new(nameof(Corretamente));

    private readonly string nome;

    private AlteracaoRealizada(string nome) => this.nome = nome;

    public override string ToString() => nome;
}
