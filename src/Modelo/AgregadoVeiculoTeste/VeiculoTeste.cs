/*
 * Test vehicle entity keyed by IdentidadeVeiculoTeste that carries name, email, age and state plus
 * thirty float values, Dado1 to Dado30. The floats are set once in the constructor and, with
 * private setters and no method that writes them, stay fixed afterwards. The text fields and age
 * change only through the Alterar methods. These methods report AlteracaoRealizada.SemMudancas
 * when the value is unchanged and Corretamente after assigning it.
 */
using Solribex.Framework.Modelo;
using Solribex.Validation;

namespace Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;

public class VeiculoTeste:EntityBase<IdentidadeVeiculoTeste>
{
    public VeiculoTeste(IdentidadeVeiculoTeste identidade, string nome, string email, int idade, 
                   float dado1,
                   float dado2,
                   float dado3,
                   float dado4,
                   float dado5,
                   float dado6,
                   float dado7,
                   float dado8,
                   float dado9,
                   float dado10,
                   float dado11,
                   float dado12,
                   float dado13,
                   float dado14,
                   float dado15,
                   float dado16,
                   float dado17,
                   float dado18,
                   float dado19,
                   float dado20,
                   float dado21,
                   float dado22,
                   float dado23,
                   float dado24,
                   float dado25,
                   float dado26,
                   float dado27,
                   float dado28,
                   float dado29,
                   float dado30, string estado) : base(identidade)
    {
        // The floats are copied without validation, so NaN or infinities pass through as given.
        Dado1 = dado1;
        Dado2 = dado2;
        Dado3 = dado3;
        Dado4 = dado4;
        Dado5 = dado5;
        Dado6 = dado6;
        Dado7 = dado7;
        Dado8 = dado8;
        Dado9 = dado9;
        Dado10 = dado10;
        Dado11 = dado11;
        Dado12 = dado12;
        Dado13 = dado13;
        Dado14 = dado14;
        Dado15 = dado15;
        Dado16 = dado16;
        Dado17 = dado17;
        Dado18 = dado18;
        Dado19 = dado19;
        Dado20 = dado20;
        Dado21 = dado21;
        Dado22 = dado22;
        Dado23 = dado23;
        Dado24 = dado24;
        Dado25 = dado25;
        Dado26 = dado26;
        Dado27 = dado27;
        Dado28 = dado28;
        Dado29 = dado29;
        Dado30 = dado30;
        // Runs after the floats, so the null checks used by later edits also apply at creation;
        // the returned events are discarded.
        AlterarNome(nome);
        AlterarEmail(email);
        AlterarIdade(idade);
        AlterarEstado(estado);
    }
    /// <summary>
    /// Exposes the base class Identity under a local name.
    /// </summary>
    public IdentidadeVeiculoTeste Identidade=> Identity;
    public string Nome { get; private set; }
    public string Email { get; private set; }
    public int Idade { get; private set; }
    /// <summary>
    /// Thirty independent float values; nothing in this class relates them to one another.
    /// </summary>
    public float Dado1 { get; private set; }
    public float Dado2 { get; private set; }
    public float Dado3 { get; private set; }
    public float Dado4 { get; private set; }
    public float Dado5 { get; private set; }
    public float Dado6 { get; private set; }
    public float Dado7 { get; private set; }
    public float Dado8 { get; private set; }
    public float Dado9 { get; private set; }
    public float Dado10 { get; private set; }
    public float Dado11 { get; private set; }
    public float Dado12 { get; private set; }
    public float Dado13 { get; private set; }
    public float Dado14 { get; private set; }
    public float Dado15 { get; private set; }
    public float Dado16 { get; private set; }
    public float Dado17 { get; private set; }
    public float Dado18 { get; private set; }
    public float Dado19 { get; private set; }
    public float Dado20 { get; private set; }
    public float Dado21 { get; private set; }
    public float Dado22 { get; private set; }
    public float Dado23 { get; private set; }
    public float Dado24 { get; private set; }
    public float Dado25 { get; private set; }
    public float Dado26 { get; private set; }
    public float Dado27 { get; private set; }
    public float Dado28 { get; private set; }
    public float Dado29 { get; private set; }
    public float Dado30 { get; private set; }
    public string Estado { get; private set; }
    
    /// <summary>
    /// Uses string == (ordinal content equality), so a change of case counts as a change: "Ana" to
    /// "ANA" returns Corretamente.
    /// </summary>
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
    /// Any int is accepted and only equality with the current Idade is tested, so setting 30 twice
    /// returns Corretamente and then SemMudancas.
    /// </summary>
    public DomainEvent AlterarIdade(int novoIdade)
    { 
        if(Idade==novoIdade) return AlteracaoRealizada.SemMudancas;
         
        Idade=novoIdade;
        return AlteracaoRealizada.Corretamente;
    }

    /// <summary>
    /// Follows the same pattern as AlterarNome: null is checked before the comparison with the
    /// current Estado.
    /// </summary>
    public DomainEvent AlterarEstado(string novaEstado)
    { 
        Requires.NotNull(novaEstado);
        if(Estado==novaEstado) return AlteracaoRealizada.SemMudancas;
         
        Estado=novaEstado;
        return AlteracaoRealizada.Corretamente;
    }
}
