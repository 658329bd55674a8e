/*
 * An integer key that identifies a person, compared and ordered only by Valor and serialized as a
 * single Int32 entry. Equality, hashing and both CompareTo forms all rest on Valor. The comparison
 * operators accept nulls and sort null before any instance. Clone hands back the same object,
 * because Valor cannot be changed after construction.
 */
using System;
using System.Collections.Immutable;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using Solribex;
using Solribex.Validation;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados;

[Serializable]
public class IdentidadePessoa : IEquatable<IdentidadePessoa>, IComparable<IdentidadePessoa>, Cloneable<IdentidadePessoa>, ICloneable, IComparable, ISerializable, INotifyPropertyChanged
{
    public IdentidadePessoa(int valor)
    {
        Valor = valor;
    }

    /// <summary>
    /// An identity made this way holds 0, so it equals every other default-built instance.
    /// </summary>
    public IdentidadePessoa()
    {
        Valor = 0;
    }

    /// <summary>
    /// Reads the entry that GetObjectData writes under the name Valor, so renaming the property
    /// changes the stored key.
    /// </summary>
    protected IdentidadePessoa(SerializationInfo info, StreamingContext context)
    {
        Requires.NotNull(info, nameof(info));
        Valor = info.GetInt32(nameof(Valor));
    }

    [field: NonSerialized]
    public event PropertyChangedEventHandler? PropertyChanged;

    [Key]
    [Display(Name = "Identidade")]
    public int Valor { get; }

    public static bool operator ==(IdentidadePessoa? left, IdentidadePessoa? right) => Equals(left, right);
    public static bool operator !=(IdentidadePessoa? left, IdentidadePessoa? right) => !Equals(left, right);
    /// <summary>
    /// When left is null, the result is 0 if right is also null and -1 if not, so null sorts first.
    /// For example, null &lt; new IdentidadePessoa(3) gives -1 &lt; 0, which is true.
    /// </summary>
    public static bool operator <(IdentidadePessoa? left, IdentidadePessoa? right) => (left?.CompareTo(right) ?? ((right == null) ? 0 : -1)) < 0;
    public static bool operator <=(IdentidadePessoa? left, IdentidadePessoa? right) => (left?.CompareTo(right) ?? ((right == null) ? 0 : -1)) <= 0;
    public static bool operator >(IdentidadePessoa? left, IdentidadePessoa? right) => (left?.CompareTo(right) ?? ((right == null) ? 0 : -1)) > 0;
    public static bool operator >=(IdentidadePessoa? left, IdentidadePessoa? right) => (left?.CompareTo(right) ?? ((right == null) ? 0 : -1)) >= 0;

    public override bool Equals(object? obj)
    {
        return Equals(obj as IdentidadePessoa);
    }

    public bool Equals([AllowNull] IdentidadePessoa? other)
    {
        // A null other never equals an instance, while == on two nulls is true through the static
        // Equals.
        if (other is null)
            return false;

        if (ReferenceEquals(this, other))
            return true;

        return Valor == other.Valor;
    }

    public override int GetHashCode() => HashCode.Combine(Valor);

    /// <summary>
    /// Null sorts before any instance, as in the generic CompareTo, and an object of another type
    /// goes to Throws.CompareTypeMismatch instead of being compared.
    /// </summary>
    int IComparable.CompareTo(object? obj)
    {
        if (obj is null)
            return 1;

        return obj is IdentidadePessoa other ? CompareTo(other) : Throws.CompareTypeMismatch(typeof(IdentidadePessoa));
    }

    public int CompareTo([AllowNull] IdentidadePessoa? other)
    {
        if (other is null)
            return 1;

        return Valor.CompareTo(other.Valor);
    }

    /// <summary>
    /// The same instance is returned, since Valor has no setter and sharing the object cannot let
    /// one holder change another's value through this class.
    /// </summary>
    public IdentidadePessoa Clone()
    {
        return this;
    }

    object ICloneable.Clone()
    {
        return Clone();
    }

    void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
    {
        GetObjectData(info, context);
    }

    /// <summary>
    /// Derived classes that override this should call the base so Valor is still written.
    /// </summary>
    protected virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        Requires.NotNull(info, nameof(info));
        info.AddValue(nameof(Valor), Valor);
    }

    protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
    {
        PropertyChanged?.Invoke(this, eventArgs);
    }
}
