/*
 * Stores VeiculoTeste aggregates in the LiteDB collection "VeiculoBancoPack". Vehicles are written
 * and read through the Pack methods of AdaptadorVeiculoBanco, so documents in this collection are
 * expected to be in that format in both directions. Every method runs synchronously, returns a
 * completed task and ignores its WorkContext. Identities are derived from the stored maximum Id,
 * so each identity should be used by an Adicionar before the next one is requested.
 */
using LiteDB;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;

public sealed class RepositorioVeiculoLitePack : RepositorioVeiculoTeste
{
    /// <summary>
    /// This collection holds every vehicle this repository reads or writes.
    /// </summary>
    private readonly ILiteCollection<VeiculoSerializadoBanco> veiculos;

    public RepositorioVeiculoLitePack(LiteDatabase db)
    {
        veiculos = db.GetCollection<VeiculoSerializadoBanco>("VeiculoBancoPack",
            BsonAutoId.ObjectId);
    }

    public Task Adicionar(VeiculoTeste veiculoTeste, WorkContext context = null)
    {
        veiculos.Insert(AdaptadorVeiculoBanco.ParaBancoPack(veiculoTeste));
        return Task.CompletedTask;
    }

    public Task<IdentidadeVeiculoTeste> CriarNovaIdentidade(WorkContext context = null)
    {
        // One past the largest Id already stored; an empty collection starts at 1.
        var proximoId = (veiculos.Count() == 0 ? 0 : veiculos.Max(p => p.Id)) + 1;
        return Task.FromResult(new IdentidadeVeiculoTeste(proximoId));
    }

    public Task Remover(IdentidadeVeiculoTeste veiculoTeste, WorkContext context = null)
    {
        veiculos.Delete(veiculoTeste.Valor);
        return Task.CompletedTask;
    }

    public Task Salvar(VeiculoTeste veiculoTeste, WorkContext context = null)
    {
        // Update matches the document by key and returns false when none exists. That result is
        // discarded, so Salvar on a vehicle that was never added changes nothing.
        veiculos.Update(AdaptadorVeiculoBanco.ParaBancoPack(veiculoTeste));
        return Task.CompletedTask;
    }

    public Task<bool> Existe(IdentidadeVeiculoTeste identidade, WorkContext context = null)
    {
        return Task.FromResult(veiculos.Exists(p => p.Id == identidade.Valor));
    }

    public Task<bool> NomeExiste(string nome, WorkContext context = null)
    {
        // Returns false for any name; no name check is done.
        return Task.FromResult(false);
    }

    public Task<VeiculoTeste?> Restaurar(IdentidadeVeiculoTeste identidade, WorkContext context = null)
    {
        var encontrado = veiculos.FindOne(p => p.Id == identidade.Valor);
        // Returns null when no document has the Id, and converts a document only when one is
        // found.
        return Task.FromResult(encontrado != null ? AdaptadorVeiculoBanco.ParaModeloPack(encontrado) : null);
    }

    public Task<PaginaResultado<VeiculoTeste>> RestaurarTodos(int numeroPagina, int tamanhoPagina,
        WorkContext context = null)
    {
        // Only the requested page is read, counting pages from 0, and handed to the adapter.
        var veiculosLista = veiculos.Find(Query.All(), numeroPagina * tamanhoPagina, tamanhoPagina);
        return Task.FromResult(AdaptadorVeiculoBanco.CriarPaginaResultadoDeDadosPack(veiculosLista));
    }

    public Task<long> Contar(WorkContext context = null)
    {
        var totalVeiculos = veiculos.Count();
        // Counts the whole collection and widens LiteDB's int result to long.
        return Task.FromResult((long)totalVeiculos);
    }

    public Task CriarEstrutura(WorkContext context = null)
    {
        // Does nothing, because this repository creates no structure of its own.
        return Task.CompletedTask;
    }
}
