/*
 * Static PropertyChangedEventArgs instances, each built from nameof its own field, so the property
 * name every instance carries is the field's own name.
 */
using System.ComponentModel;

namespace APPBenchmark;

/// <summary>
/// One cached PropertyChangedEventArgs per message property, so raising a change allocates none.
/// </summary>
public static class Propriedades
{
    /// <summary>
    /// All of these are initialized together the first time the class is used. A listener receives
    /// exactly the field name (for example "Nome" or "Dado17"), so renaming a field also changes
    /// the name that subscribers see.
    /// </summary>
    public static readonly PropertyChangedEventArgs Identidade = new(nameof(Identidade)), Nome = new(nameof(Nome)),
        Email = new(nameof(Email)), Idade = new(nameof(Idade)), Estado = new(nameof(Estado)),
        Dado1 = new(nameof(Dado1)), Dado2 = new(nameof(Dado2)), Dado3 = new(nameof(Dado3)), Dado4 = new(nameof(Dado4)),
        Dado5 = new(nameof(Dado5)), Dado6 = new(nameof(Dado6)), Dado7 = new(nameof(Dado7)), Dado8 = new(nameof(Dado8)),
        Dado9 = new(nameof(Dado9)), Dado10 = new(nameof(Dado10)), Dado11 = new(nameof(Dado11)), Dado12 = new(nameof(Dado12)),
        Dado13 = new(nameof(Dado13)), Dado14 = new(nameof(Dado14)), Dado15 = new(nameof(Dado15)), Dado16 = new(nameof(Dado16)),
        Dado17 = new(nameof(Dado17)), Dado18 = new(nameof(Dado18)), Dado19 = new(nameof(Dado19)), Dado20 = new(nameof(Dado20)),
        Dado21 = new(nameof(Dado21)), Dado22 = new(nameof(Dado22)), Dado23 = new(nameof(Dado23)), Dado24 = new(nameof(Dado24)),
        Dado25 = new(nameof(Dado25)), Dado26 = new(nameof(Dado26)), Dado27 = new(nameof(Dado27)), Dado28 = new(nameof(Dado28)),
        Dado29 = new(nameof(Dado29)), Dado30 = new(nameof(Dado30));
}
