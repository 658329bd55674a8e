/*
 * Extension methods that convert person identities and persons between the domain model and the
 * message types. Each method rejects a null argument through Requires.NotNull before reading it.
 */
namespace Solribex.Infraestrutura.APPBenchmark.CasosDeUso
{
    using System;
    using Solribex.Framework.Infraestrutura.DependencyInversion;
    using Solribex.Framework.Modelo.Consulta;
    using Solribex.Infraestrutura.APPBenchmark.Mensagens.Pessoas.Dados;
    using Solribex.Validation;

    public static class AdaptadorPessoa
    {
        /// <summary>
        /// Both identity conversions copy only Valor, so a round trip through CriarDado and
        /// CriarModelo gives an identity with the same value.
        /// </summary>
        public static IdentidadePessoa CriarDado(this Modelo.AgregadoPessoa.IdentidadePessoa modelo)
        {
            Requires.NotNull(modelo, nameof(modelo));
            return new IdentidadePessoa(modelo.Valor);
        }
        public static Modelo.AgregadoPessoa.IdentidadePessoa CriarModelo(this IdentidadePessoa dado)
        {
            Requires.NotNull(dado, nameof(dado));
            return new Modelo.AgregadoPessoa.IdentidadePessoa(dado.Valor);
        }

        public static PaginaResultado<PessoaMsg> CriarPaginaResultadoDeDados(this PaginaResultado<Modelo.AgregadoPessoa.Pessoa> paginaResultado)
        {
            Requires.NotNull(paginaResultado, nameof(paginaResultado));

            // Only the items are converted; the page number and last-page value are carried over
            // unchanged.
            var itensMsg = paginaResultado.Itens.CriarDados();
            return new PaginaResultado<PessoaMsg>(itensMsg, paginaResultado.NumeroPagina, paginaResultado.UltimaPagina);
        }

        public static ReadOnlyMemory<PessoaMsg> CriarDados(this ReadOnlyMemory<Modelo.AgregadoPessoa.Pessoa> pessoas)
        {
            // Passes the single-person CriarDado as the per-element converter.
            return pessoas.ConvertAll(CriarDado);
        }

        public static PessoaMsg CriarDado(this Modelo.AgregadoPessoa.Pessoa pessoa)
        {
            Requires.NotNull(pessoa, nameof(pessoa));

            // The identity goes through its own conversion, while the other fields are assigned
            // directly.
            return new PessoaMsg
            {
                Identidade = pessoa.Identidade.CriarDado(),
                Nome = pessoa.Nome,
                Email = pessoa.Email,
                Idade = pessoa.Idade,
                Estado = pessoa.Estado,
            };
        }
    }
}
