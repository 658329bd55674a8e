/*
 * Immutable integer identity of a person, whose equality, hash and ordering depend on Valor alone;
 * Nenhum is a shared instance with Valor 0. The comparison operators follow CompareTo and rank
 * null below any instance. ToString yields just the number, e.g. "42".
 */
using Solribex.Dominio.Infraestrutura.BancoDados;
using Solribex.Validation;

namespace Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;

public sealed class IdentidadePessoa:IEquatable<IdentidadePessoa>,IComparable<IdentidadePessoa>,IComparable
{
    public static readonly IdentidadePessoa Nenhum=new IdentidadePessoa(valor:0);

    public IdentidadePessoa(int valor)
    {
        Valor=valor;
    }

    public int Valor { get; }

    public static bool operator !=(IdentidadePessoa? left,IdentidadePessoa? right) => !object.Equals(left,right);

    public static bool operator ==(IdentidadePessoa? left,IdentidadePessoa? right) => object.Equals(left,right);

    /// <summary>
    /// A null left side gives 0 against null and -1 otherwise, so null &lt; new IdentidadePessoa(1)
    /// is true and null &gt;= null is true.
    /// </summary>
    public static bool operator <(IdentidadePessoa? left,IdentidadePessoa? right) => (left?.CompareTo(other:right)??(right==null?0:-1))<0;

    public static bool operator <=(IdentidadePessoa? left,IdentidadePessoa? right) => (left?.CompareTo(other:right)??(right==null?0:-1))<=0;

    public static bool operator >(IdentidadePessoa? left,IdentidadePessoa? right) => (left?.CompareTo(other:right)??(right==null?0:-1))>0;

    public static bool operator >=(IdentidadePessoa? left,IdentidadePessoa? right) => (left?.CompareTo(other:right)??(right==null?0:-1))>=0;

    public bool Equals(IdentidadePessoa? other)
    {
        if(other==null)
        {   
            return false;
        }
        if(ReferenceEquals(this,other))
        {   
            return true;
        }
        return Valor==other.Valor;
    }

    /// <summary>
    /// Checks reference identity first and then type, so null and objects of other types are
    /// unequal.
    /// </summary>
    public override bool Equals(object obj) => ReferenceEquals(objA:this,objB:obj)||obj is IdentidadePessoa identity&&Equals(other:identity);

    public override int GetHashCode() => System.HashCode.Combine(value1:Valor);

    public override string ToString() => $"{Valor}";

    /// <summary>
    /// On the non-generic path, null ranks below this instance (returns 1), the same type defers to
    /// CompareTo, and other types go to Throws.CompareTypeMismatch.
    /// </summary>
    int IComparable.CompareTo(object? obj)
    {
        if(obj==null)
        {   
            return 1;
        }
        return obj is IdentidadePessoa identity ? CompareTo(other:identity):Throws.CompareTypeMismatch(type:typeof(IdentidadePessoa));
    }

    public int CompareTo(IdentidadePessoa? other)
    {
        if(other==null)
        {   
            return 1;
        }
        return Valor.CompareTo(value:other.Valor);
    } 
}
