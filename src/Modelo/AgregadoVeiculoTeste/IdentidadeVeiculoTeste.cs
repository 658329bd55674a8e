/*
 * Wraps an int as an immutable identity value with value equality and ordering. Two instances are
 * equal when their Valor matches, ordering follows Valor, and null sorts before any instance.
 */
using System;

namespace Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste
{
    public sealed class IdentidadeVeiculoTeste : IEquatable<IdentidadeVeiculoTeste>, IComparable<IdentidadeVeiculoTeste>, IComparable
    {
        public IdentidadeVeiculoTeste(int valor)
        {

            this.Valor = valor;

        }

        public int Valor { get; }


        /// <summary>
        /// Shared instance for 0. It equals any new IdentidadeVeiculoTeste(0), so compare with ==
        /// rather than by reference.
        /// </summary>
        public static readonly IdentidadeVeiculoTeste Nenhum = new(0);

        #region IEquatable implementation

        public static bool operator !=(IdentidadeVeiculoTeste left, IdentidadeVeiculoTeste right)
         => !object.Equals(left, right);
        /// <summary>
        /// object.Equals gives true when both sides are null and false when only one is; otherwise
        /// it calls the Equals(object) override.
        /// </summary>
        public static bool operator ==(IdentidadeVeiculoTeste left, IdentidadeVeiculoTeste right)
         => object.Equals(left, right);

        #endregion

        #region IEquatable implementation

        public bool Equals(IdentidadeVeiculoTeste other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return Valor == other.Valor;
        }
        #endregion Equality implementation

        public override bool Equals(object obj)
         => ReferenceEquals(this, obj) || Equals(obj as IdentidadeVeiculoTeste);

        /// <summary>
        /// Hashes only Valor, so equal instances always get equal hash codes.
        /// </summary>
        public override int GetHashCode()
         => HashCode.Combine(Valor);

        public override string ToString()
         => $"{Valor}";

        #region IComparable implementation

        #region IComparable

        int IComparable.CompareTo(object obj)
        {
            // A null argument returns 1, so null sorts first. An argument of another type goes to
            // Throws.CompareTypeMismatch.
            return obj == null ? 1 : (obj is IdentidadeVeiculoTeste other ? CompareTo(other) : Throws.CompareTypeMismatch(typeof(IdentidadeVeiculoTeste)));
        }
        #endregion IComparable

        public int CompareTo(IdentidadeVeiculoTeste other)
        {
            if (other is null)
                return 1;


            return Valor.CompareTo(other.Valor);
        }


        public static bool operator <(IdentidadeVeiculoTeste left, IdentidadeVeiculoTeste right)
        {
            // A null left side counts as 0 against null and as -1 against an instance. So null < x
            // is true for any non-null x, and null <= null is true.
            return (left?.CompareTo(right) ?? (right is null ? 0 : -1)) < 0;
        }
        public static bool operator <=(IdentidadeVeiculoTeste left, IdentidadeVeiculoTeste right)
        {
            return (left?.CompareTo(right) ?? (right is null ? 0 : -1)) <= 0;
        }
        public static bool operator >(IdentidadeVeiculoTeste left, IdentidadeVeiculoTeste right)
        {
            return (left?.CompareTo(right) ?? (right is null ? 0 : -1)) > 0;
        }
        public static bool operator >=(IdentidadeVeiculoTeste left, IdentidadeVeiculoTeste right)
        {
            return (left?.CompareTo(right) ?? (right is null ? 0 : -1)) >= 0;
        }
        #endregion
    }
}
