/*
 * Holds a person's identity, name, email, age and state as a mutable message object that raises
 * PropertyChanged whenever a setter actually changes a value. Each setter compares the incoming
 * value with its backing field and assigns and notifies only on a difference. OnPropertyChanged
 * gets the property name from CallerMemberName, so setters call it with no argument. The full
 * constructor assigns through these setters.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados
{
    [Serializable]
    [Display(Name = "Operador", Order = 5, GroupName = "Módulo Capacidade")]
    public class PessoaMsg : INotifyPropertyChanged
    {
        public PessoaMsg(IdentidadePessoa identidade, string nome, string email, int idade, string estado)
        {
            Identidade = identidade;
            Nome = nome;
            Email = email;
            Idade = idade;
            Estado = estado;
        }

        /// <summary>
        /// Leaves Idade at 0 and Estado at its empty-string initializer, and starts with a fresh
        /// identity.
        /// </summary>
        public PessoaMsg()
        {
            Identidade = new IdentidadePessoa();
            Nome = "";
            Email = "";
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        IdentidadePessoa identidade;
        [Key]
        [Display(Name = "IdentidadeOperador", Order = 1, GroupName = "Dados")]

        public IdentidadePessoa Identidade
        {
            get => identidade;
            set
            {
                // An equal identity leaves the field unchanged and raises no event.
                if (identidade != value)
                {
                    identidade = value;
                    OnPropertyChanged();
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string nome = string.Empty;
        public string Nome
        {
            get => nome;
            set
            {
                // Ordinal comparison is case-sensitive, so changing "Ana" to "ana" counts as a
                // change and raises an event.
                if (!string.Equals(nome, value, System.StringComparison.Ordinal))
                {
                    nome = value;
                    OnPropertyChanged();
                }
            }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string email = string.Empty;
        public string Email
        {
            get => email;
            set
            {
                if (!string.Equals(email, value, System.StringComparison.Ordinal))
                {
                    email = value;
                    OnPropertyChanged();
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        int idade;
        public int Idade
        {
            get => idade;
            set
            {
                if (idade != value)
                {
                    idade = value;
                    OnPropertyChanged();
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string estado = string.Empty;
        public string Estado
        {
            get => estado;
            set
            {
                if (!string.Equals(estado, value, System.StringComparison.Ordinal))
                {
                    estado = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The attribute targets the event's backing field, so subscribed handlers are not
        /// serialized along with the object's data.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        [DebuggerNonUserCode]
        protected void OnPropertyChanged([CallerMemberName] string nomePropriedade = null)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nomePropriedade));
        }
    }
}
