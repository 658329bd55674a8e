/*
 * Person entity keyed by IdentidadePessoa, whose name, email, age and state change only through
 * the Alterar methods. Each method returns AlteracaoRealizada.SemMudancas when the value already
 * matches, and Corretamente after assigning it. The constructor routes its arguments through these
 * methods, so the same null checks apply at creation.
 */
using Solribex.Framework.Modelo;
using Solribex.Validation;

namespace Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;

public class Pessoa : EntityBase<IdentidadePessoa>
{
    /// <summary>
    /// The returned events are discarded here. Because the strings start null and must be non-null,
    /// each one counts as a change; an age of 0 reports no change but leaves Idade at 0 either way.
    /// </summary>
    public Pessoa(IdentidadePessoa identidade, string nome,string email, int idade, string estado) : base(identidade)
    {
        AlterarNome(nome);
        AlterarEmail(email);
        AlterarIdade(idade);
        AlterarEstado(estado);
    }
    public IdentidadePessoa Identidade=> Identity;
    public string Nome { get; private set; }
    public string Email { get; private set; }
    public int Idade { get; private set; }
    public string Estado { get; private set; }
    
    public DomainEvent AlterarNome(string novoNome)
    {   
        Requires.NotNull(novoNome);
        if(Nome==novoNome) return AlteracaoRealizada.SemMudancas;
         
        Nome=novoNome;
        return AlteracaoRealizada.Corretamente;
    }
    
    public DomainEvent AlterarEmail(string novoEmail)
    {   
        Requires.NotNull(novoEmail);
        if(Email==novoEmail) return AlteracaoRealizada.SemMudancas;
         
        Email=novoEmail;
        return AlteracaoRealizada.Corretamente;
    }
    
    /// <summary>
    /// Accepts any int; only equality with the current Idade is tested.
    /// </summary>
    public DomainEvent AlterarIdade(int novoIdade)
    { 
        if(Idade==novoIdade) return AlteracaoRealizada.SemMudancas;
         
        Idade=novoIdade;
        return AlteracaoRealizada.Corretamente;
    }
    
    public DomainEvent AlterarEstado(string novaEstado)
    { 
        Requires.NotNull(novaEstado);
        if(Estado==novaEstado) return AlteracaoRealizada.SemMudancas;
         
        Estado=novaEstado;
        return AlteracaoRealizada.Corretamente;
    }
    
}
