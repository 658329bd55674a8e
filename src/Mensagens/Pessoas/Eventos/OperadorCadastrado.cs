/*
 * An event message, published after an operator is registered, that carries the PessoaMsg. The
 * public constructor stores its argument without a null check. The private parameterless one
 * starts from an empty message.
 */
using System;
using Solribex;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados;
using System.Collections.Immutable;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Eventos;

[Serializable]
public sealed class OperadorCadastrado : EventMessage
{
    public OperadorCadastrado(PessoaMsg pessoaMsg)
    {
        PessoaMsg = pessoaMsg;
    }

    private OperadorCadastrado()
    {
        PessoaMsg = new PessoaMsg();
    }

    public PessoaMsg PessoaMsg { get; }
}
