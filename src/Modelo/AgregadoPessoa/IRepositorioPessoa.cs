/*
 * Splits person persistence into a read-only interface and a full repository built on it. The read
 * side covers existence and name checks, restore by identity, paged restore and count. The full
 * repository adds creating, saving and removing. Every operation is asynchronous and takes a
 * WorkContext.
 */
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;

namespace Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;

/// <summary>
/// Consumers that only query can depend on this narrower interface.
/// </summary>
public interface RepositorioLeituraPessoa
{
    Task<bool> Existe(IdentidadePessoa identidade, WorkContext context);
    Task<bool> NomeExiste(string nome, WorkContext context);
    Task<Pessoa> Restaurar(IdentidadePessoa identidade, WorkContext context);
    Task<PaginaResultado<Pessoa>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext context);
    Task<long> Contar(WorkContext context);
}

public interface RepositorioPessoa : Repositorio, RepositorioLeituraPessoa
{
    Task Adicionar(Pessoa pessoa, WorkContext context);
    Task<IdentidadePessoa> CriarNovaIdentidade(WorkContext context);
    Task Remover(IdentidadePessoa pessoa, WorkContext context);
    Task Salvar(Pessoa pessoa, WorkContext context);
}
