/*
 * Splits test-vehicle persistence into a read-only interface and a full repository that inherits
 * it. The read side covers existence and name checks, restore by identity, paged restore and
 * count. The full repository adds, saves, removes and creates identities. Each call is
 * asynchronous with a WorkContext.
 */
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;

namespace Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;

public interface RepositorioLeituraVeiculoTeste
{
    Task<bool> Existe(IdentidadeVeiculoTeste identidade, WorkContext context);
    Task<bool> NomeExiste(string nome, WorkContext context);
    Task<VeiculoTeste> Restaurar(IdentidadeVeiculoTeste identidade, WorkContext context);
    Task<PaginaResultado<VeiculoTeste>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext context);
    Task<long> Contar(WorkContext context);
}

public interface RepositorioVeiculoTeste : Repositorio, RepositorioLeituraVeiculoTeste
{
    Task Adicionar(VeiculoTeste veiculoTeste, WorkContext context);
    Task<IdentidadeVeiculoTeste> CriarNovaIdentidade(WorkContext context);
    /// <summary>
    /// Removal needs only the identity, while adding and saving take the whole aggregate.
    /// </summary>
    Task Remover(IdentidadeVeiculoTeste veiculoTeste, WorkContext context);
    Task Salvar(VeiculoTeste veiculoTeste, WorkContext context);
}
