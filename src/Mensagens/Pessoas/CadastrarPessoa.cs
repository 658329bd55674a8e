/*
 * A serializable command in which a requesting device asks to register a person, declared to
 * answer with AvisosPessoa. The public constructor rejects a null PessoaMsg. The private
 * parameterless one fills in an empty message. The serialization constructor reads back the same
 * PessoaMsg entry that GetObjectData writes after the base data.
 */
using System;
using Solribex.Dominio.Mensagens.ModuloCapacidade;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using System.Runtime.Serialization;
using Solribex;
using Solribex.Validation;
using Solribex.Framework.Aplicacao.Messaging;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados;

namespace Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas;

[Serializable]
public sealed class CadastrarPessoa : RequisicaoDispositivo, Command<AvisosPessoa>
{
    public CadastrarPessoa(IdentidadeDispositivo solicitante, PessoaMsg pessoaMsg) : base(solicitante)
    {
        Requires.NotNull(pessoaMsg, nameof(pessoaMsg));
        PessoaMsg = pessoaMsg;
    }

    private CadastrarPessoa()
    {
        PessoaMsg = new PessoaMsg();
    }

    private CadastrarPessoa(SerializationInfo info, StreamingContext context) : base(info, context)
    {
        // The key must match the one written in GetObjectData, and the base constructor has
        // already read the device's own entries.
        PessoaMsg = info.GetNotNullValue<PessoaMsg>(nameof(PessoaMsg));
    }

    public PessoaMsg PessoaMsg { get; }

    protected override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        base.GetObjectData(info, context);
        info.AddValue<PessoaMsg>(nameof(PessoaMsg), PessoaMsg);
    }
}
