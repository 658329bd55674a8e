/*
 * Stores test vehicles in a LiteDB database through two repositories that share the same contract
 * but use separate collections. The first maps each vehicle to a VeiculoBanco document and the
 * second to a VeiculoSerializadoBanco document, both through AdaptadorVeiculoBanco. Every method
 * runs synchronously against its collection and wraps the outcome in an already completed Task.
 * The WorkContext argument is accepted but never read.
 */
using LiteDB;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Framework.Modelo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo
{
    public sealed class RepositorioVeiculoLite : RepositorioVeiculoTeste, RepositorioLeituraVeiculoTeste
    {
        /// <summary>
        /// Resolved once in the constructor; every operation in this class reads or writes only
        /// this collection.
        /// </summary>
        private readonly ILiteCollection<VeiculoBanco> veiculos;

        public RepositorioVeiculoLite(LiteDatabase db)
        {
            veiculos = db.GetCollection<VeiculoBanco>("VeiculoBancoLite");
        }

        public Task Adicionar(VeiculoTeste veiculoTeste, WorkContext context = null!)
        {
            veiculos.Insert(AdaptadorVeiculoBanco.ParaBanco(veiculoTeste));
            return Task.CompletedTask;
        }

        public Task<IdentidadeVeiculoTeste> CriarNovaIdentidade(WorkContext context = null!)
        {
            // The next id is the highest stored Id plus one, or 1 when the collection is empty.
            // With stored ids 1, 2 and 5 it yields 6, so gaps left by removals are reused only if
            // the highest id itself was removed.
            var proximoId = (veiculos.Count() == 0 ? 0 : veiculos.Max(p => p.Id)) + 1;
            return Task.FromResult(new IdentidadeVeiculoTeste(proximoId));
        }

        public Task Remover(IdentidadeVeiculoTeste veiculoTeste, WorkContext context = null!)
        {
            // Deletes by document id. LiteDB reports a missing id through the bool result, which
            // is discarded here, so removing an absent vehicle raises no error.
            veiculos.Delete(veiculoTeste.Valor);
            return Task.CompletedTask;
        }

        public Task Salvar(VeiculoTeste veiculoTeste, WorkContext context = null!)
        {
            // LiteDB Update replaces only a document whose id already exists and returns false
            // otherwise. The result is discarded, so saving a vehicle that was never added stores
            // nothing.
            veiculos.Update(AdaptadorVeiculoBanco.ParaBanco(veiculoTeste));
            return Task.CompletedTask;
        }

        public Task<bool> Existe(IdentidadeVeiculoTeste identidade, WorkContext context = null!)
        {
            return Task.FromResult(veiculos.Exists(p => p.Id == identidade.Valor));
        }

        public Task<bool> NomeExiste(string nome, WorkContext context = null!)
        {
            return Task.FromResult(veiculos.Exists(p => p.Nome == nome));
        }

        public Task<VeiculoTeste> Restaurar(IdentidadeVeiculoTeste identidade, WorkContext context = null!)
        {
            var retorno = veiculos.FindOne(p => p.Id == identidade.Valor);
            // Yields null when no document has the id; otherwise the document is converted back to
            // a VeiculoTeste.
            return Task.FromResult(retorno == null ? null! : AdaptadorVeiculoBanco.ParaModelo(retorno));
        }

        public Task<PaginaResultado<VeiculoTeste>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext context = null!)
        {
            // Pages are numbered from zero, since skip is numeroPagina * tamanhoPagina. Page 2
            // with size 10 skips 20 documents and returns at most the next 10.
            var veiculosEncontrados = veiculos.Find(Query.All(), numeroPagina * tamanhoPagina, tamanhoPagina);
            return Task.FromResult(AdaptadorVeiculoBanco.CriarPaginaResultadoDeDados(veiculosEncontrados));
        }

        public Task<long> Contar(WorkContext context = null!)
        {
            var resultado = veiculos.Count();
            return Task.FromResult((long)resultado);
        }

        public Task CriarEstrutura(WorkContext context = null!)
        {
            // Prepares no structure here; the collection is obtained in the constructor.
            return Task.CompletedTask;
        }

    }

    public sealed class RepositorioVeiculoLiteJson : RepositorioVeiculoTeste, RepositorioLeituraVeiculoTeste
    {
        /// <summary>
        /// A separate collection name keeps these serialized documents apart from those of
        /// RepositorioVeiculoLite, even when both use the same LiteDatabase.
        /// </summary>
        private readonly ILiteCollection<VeiculoSerializadoBanco> veiculos;

        public RepositorioVeiculoLiteJson(LiteDatabase db)
        {
            veiculos = db.GetCollection<VeiculoSerializadoBanco>("VeiculoBancoJson");
        }

        public Task Adicionar(VeiculoTeste veiculoTeste, WorkContext context = null!)
        {
            veiculos.Insert(AdaptadorVeiculoBanco.ParaBancoJson(veiculoTeste));
            return Task.CompletedTask;
        }

        public Task<IdentidadeVeiculoTeste> CriarNovaIdentidade(WorkContext context = null!)
        {
            // Same rule as in RepositorioVeiculoLite, but counted only over this collection, so
            // the two repositories hand out ids independently.
            var proximoId = (veiculos.Count() == 0 ? 0 : veiculos.Max(p => p.Id)) + 1;
            return Task.FromResult(new IdentidadeVeiculoTeste(proximoId));
        }

        public Task Remover(IdentidadeVeiculoTeste veiculoTeste, WorkContext context = null!)
        {
            veiculos.Delete(veiculoTeste.Valor);
            return Task.CompletedTask;
        }

        public Task Salvar(VeiculoTeste veiculoTeste, WorkContext context = null!)
        {
            veiculos.Update(AdaptadorVeiculoBanco.ParaBancoJson(veiculoTeste));
            return Task.CompletedTask;
        }

        public Task<bool> Existe(IdentidadeVeiculoTeste identidade, WorkContext context = null!)
        {
            return Task.FromResult(veiculos.Exists(p => p.Id == identidade.Valor));
        }

        public Task<bool> NomeExiste(string nome, WorkContext context = null!)
        {
            return Task.FromResult(false);

        }

        public Task<VeiculoTeste> Restaurar(IdentidadeVeiculoTeste identidade, WorkContext context = null!)
        {
            var retorno = veiculos.FindOne(p => p.Id == identidade.Valor);
            // Reads use the Json adapter counterparts, matching ParaBancoJson on writes, so
            // documents come back through ParaModeloJson and not ParaModelo.
            return Task.FromResult(retorno == null ? null! : AdaptadorVeiculoBanco.ParaModeloJson(retorno));
        }

        public Task<PaginaResultado<VeiculoTeste>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext context = null!)
        {
            var veiculosEncontrados = veiculos.Find(Query.All(), numeroPagina * tamanhoPagina, tamanhoPagina);

            return Task.FromResult(AdaptadorVeiculoBanco.CriarPaginaResultadoDeDadosJson(veiculosEncontrados));
        }

        public Task<long> Contar(WorkContext context = null!)
        {
            var resultado = veiculos.Count();
            return Task.FromResult((long)resultado);
        }

        public Task CriarEstrutura(WorkContext context = null!)
        {
            return Task.CompletedTask;
        }
    }
}
