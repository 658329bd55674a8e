/*
 * Wraps an integer Valor as the identity of a test vehicle. Equality, ordering, hashing and
 * cloning are all decided by that one number. The value is exposed to MessagePack through Key(1),
 * and to ISerializable through a constructor and GetObjectData pair that must use the same entry
 * name. The operators route through object.Equals and CompareTo, so null operands are handled in
 * one place.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using MessagePack;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Interfaces;
using Solribex.Validation;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.VeiculosTeste.Dados;

[Serializable]
[MessagePackObject]
public class IdentidadeVeiculoTeste : IEquatable<IdentidadeVeiculoTeste>, 
                                    IComparable<IdentidadeVeiculoTeste>,
                                    Cloneable<IdentidadeVeiculoTeste>,
                                    ICloneable,
                                    IComparable,
                                    ISerializable,
                                    INotifyPropertyChanged   
{
    public IdentidadeVeiculoTeste(int valor)
    {
        Valor=valor;
    }

    /// <summary>
    /// Yields an identity whose Valor is 0.
    /// </summary>
    public IdentidadeVeiculoTeste()
    {
        Valor=0;
    }

    /// <summary>
    /// Rebuilds the identity from the "Valor" entry written by GetObjectData; renaming one key
    /// without the other breaks round trips.
    /// </summary>
    protected IdentidadeVeiculoTeste(SerializationInfo info,StreamingContext context)
    {
        Requires.NotNull(info);
        Valor=info.GetInt32("Valor");
    }

    [System.ComponentModel.DataAnnotations.Key]
    [System.ComponentModel.DataAnnotations.Display(Name="Identidade")]
    [Key(1)]
    public int Valor { get; }

    public static bool operator ==(IdentidadeVeiculoTeste? left,IdentidadeVeiculoTeste? right) => object.Equals(left,right);

    public static bool operator !=(IdentidadeVeiculoTeste? left,IdentidadeVeiculoTeste right) => !object.Equals(left,right);

    /// <summary>
    /// A null left side gives 0 against null and -1 against any identity, so null sorts first: null
    /// &lt; x is true, null &lt;= null is true, and null &lt; null is false.
    /// </summary>
    public static bool operator <(IdentidadeVeiculoTeste? left,IdentidadeVeiculoTeste? right) => (left?.CompareTo(other:right)??(right==null?0:-1))<0;

    public static bool operator <=(IdentidadeVeiculoTeste? left,IdentidadeVeiculoTeste? right) => (left?.CompareTo(other:right)??(right==null?0:-1))<=0;

    public static bool operator >(IdentidadeVeiculoTeste? left,IdentidadeVeiculoTeste? right) => (left?.CompareTo(other:right)??(right==null?0:-1))>0;

    public static bool operator >=(IdentidadeVeiculoTeste? left,IdentidadeVeiculoTeste? right) => (left?.CompareTo(other:right)??(right==null?0:-1))>=0;

    /// <summary>
    /// Any object that is not an IdentidadeVeiculoTeste becomes null through as, and so compares
    /// unequal.
    /// </summary>
    public override bool Equals([NotNullWhen(true)] object? obj) => Equals(other:obj as IdentidadeVeiculoTeste);

    public bool Equals([NotNullWhen(true)] IdentidadeVeiculoTeste? other)
    {
        if(other==null) return false;
         
        if(ReferenceEquals(this,other)) return true;
         
        return Valor==other.Valor;
    }

    /// <summary>
    /// Hashes only Valor, matching Equals, so equal identities land in the same bucket.
    /// </summary>
    public override int GetHashCode() => System.HashCode.Combine(value1:Valor);

    int IComparable.CompareTo(object? obj)
    {
        if(obj==null)
        {   
            return 1;
        }
        return obj is IdentidadeVeiculoTeste identity ? CompareTo(other:identity):Throws.CompareTypeMismatch(type:typeof(IdentidadeVeiculoTeste));
    }

    /// <summary>
    /// A null other yields 1, so every instance ranks above null; otherwise identities order by
    /// Valor, e.g. 3 against 7 gives a negative result.
    /// </summary>
    public int CompareTo(IdentidadeVeiculoTeste? other)
    {
        if(other==null)
        {   
            return 1;
        }
        return Valor.CompareTo(value:other.Valor);
    }
    /// <summary>
    /// Returns this instance, not a copy; Valor has only a getter, so sharing the instance cannot
    /// change the value.
    /// </summary>
    public IdentidadeVeiculoTeste Clone()=> this;

    object ICloneable.Clone()=>Clone(); 

    void ISerializable.GetObjectData(SerializationInfo info,StreamingContext context) => GetObjectData(info:info,context:context);

    protected virtual void GetObjectData(SerializationInfo info,StreamingContext context)
    {
        Requires.NotNull(info);
        info.AddValue("Valor",Valor);
    }
    /// <summary>
    /// Keeps the handler field out of field-based serialization, so subscribers are not carried
    /// with the identity.
    /// </summary>
    [field:NonSerialized]
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs) => PropertyChanged?.Invoke(this,eventArgs);
}
