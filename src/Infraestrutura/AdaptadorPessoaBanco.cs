/*
 * Converts people between the domain model (Pessoa) and the storage row (PessoaBanco), one at a
 * time or in bulk, and wraps a set of converted rows in a PaginaResultado.
 */
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;
using Solribex.Framework.Modelo.Consulta;
using System;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura
{
    internal static class AdaptadorPessoaBanco
    {
        public static PessoaBanco ParaBanco(this Pessoa pessoa)
        {
            return new()
            {
                Id = pessoa.Identidade.Valor,
                Nome = pessoa.Nome,
                Email = pessoa.Email,
                Idade = pessoa.Idade,
                Estado = pessoa.Estado
            };
        }
        public static Pessoa ParaModelo(this PessoaBanco pessoa)
        {
            // The stored Id is wrapped back into the domain identity type before the remaining
            // fields are copied across unchanged.
            return new(new(pessoa.Id), pessoa.Nome, pessoa.Email, pessoa.Idade, pessoa.Estado);
        }

        public static PaginaResultado<Pessoa> CriarPaginaResultadoDeDados(this IEnumerable<PessoaBanco> dados)
        {
            // A null sequence is replaced with an empty collection, so a page is still built and
            // holds no people.
            dados ??= [];
            return new PaginaResultado<Pessoa>(dados.ToMemory().ParaModelo(), 0, true);
        }
        public static ReadOnlyMemory<Pessoa> ParaModelo(this ReadOnlyMemory<PessoaBanco> pessoas)
        {
            // The method group resolves to the single-row overload above and is applied to each
            // element.
            return pessoas.ConvertAll(ParaModelo);
        }
    }
}
