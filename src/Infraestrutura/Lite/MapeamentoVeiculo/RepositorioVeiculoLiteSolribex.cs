/*
 * Keeps VeiculoTeste aggregates as VeiculoSerializadoBanco documents. AdaptadorVeiculoBanco turns
 * each vehicle into its stored form and back with the injected HeaderSerializer. Writes
 * (Adicionar, Salvar) and reads (Restaurar, RestaurarTodos) use the same serializer instance, so
 * stored documents are read back with the serializer that wrote them. Ids are plain numbers chosen
 * by CriarNovaIdentidade.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Framework.Modelo.Transaction;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Modelo.Identificacao;
using Solribex.Infraestrutura.Serialization.Header.Code;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;

    /// <summary>
    /// Stores each vehicle in serialized form through the supplied serializer, in the collection
    /// "VeiculoBancoSolribex"; every call runs synchronously and returns an already completed task,
    /// and the work context is ignored.
    /// </summary>
    public sealed class RepositorioVeiculoLiteSolribex : RepositorioVeiculoTeste, RepositorioLeituraVeiculoTeste
    {
        /// <summary>
        /// Supplied by the caller, kept for the repository's lifetime and passed to every
        /// conversion in both directions.
        /// </summary>
        private readonly HeaderSerializer<CodeHeader> serializer;
        
        private readonly ILiteCollection<VeiculoSerializadoBanco> veiculos;

        public RepositorioVeiculoLiteSolribex(LiteDatabase db, HeaderSerializer<CodeHeader> serializer)
        {
            this.serializer = serializer;
            veiculos = db.GetCollection<VeiculoSerializadoBanco>("VeiculoBancoSolribex", BsonAutoId.ObjectId);
        }

        public Task Adicionar(VeiculoTeste veiculoTeste, WorkContext? context = null)
        {
            veiculos.Insert(AdaptadorVeiculoBanco.ParaBancoSolribex(veiculoTeste, serializer));
            return Task.CompletedTask;
        }

        public Task<IdentidadeVeiculoTeste> CriarNovaIdentidade(WorkContext? context = null)
        {
            // Max is skipped on an empty collection, giving 1; a highest Id of 9 gives 10, and
            // nothing is stored until Adicionar runs.
            var novoId = (veiculos.Count() == 0 ? 0 : veiculos.Max(p => p.Id)) + 1;
            return Task.FromResult(new IdentidadeVeiculoTeste(novoId));
        }

        public Task Remover(IdentidadeVeiculoTeste veiculoTeste, WorkContext? context = null)
        {
            // Delete matches the document id, and a missing one is passed over without error.
            veiculos.Delete(veiculoTeste.Valor);
            return Task.CompletedTask;
        }

        public Task Salvar(VeiculoTeste veiculoTeste, WorkContext? context = null)
        {
            // Update only replaces an existing document with the same id, so an unknown vehicle is
            // not inserted.
            veiculos.Update(AdaptadorVeiculoBanco.ParaBancoSolribex(veiculoTeste, serializer));
            return Task.CompletedTask;
        }

        public Task<bool> Existe(IdentidadeVeiculoTeste identidade, WorkContext? context = null)
        {
            // The predicate tests only the stored Id; no serialized content is converted here.
            var existe = veiculos.Exists(p => p.Id == identidade.Valor);
            return Task.FromResult(existe);
        }
        
        public Task<bool> NomeExiste(string nome, WorkContext? context = null)
        {
            return Task.FromResult(false);
        }

        public Task<VeiculoTeste?> Restaurar(IdentidadeVeiculoTeste identidade, WorkContext? context = null)
        {
            var resultado = veiculos.FindOne(p => p.Id == identidade.Valor);
            // Only a found document is deserialized; a missing id gives a null result.
            return Task.FromResult(resultado != null ? AdaptadorVeiculoBanco.ParaModeloSolribex(resultado, serializer) : null);
        }

        public Task<PaginaResultado<VeiculoTeste>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext? context = null)
        {
            // Reads only the requested page, counting pages from 0.
            var veiculosBanco = veiculos.Find(Query.All(), numeroPagina * tamanhoPagina, tamanhoPagina);
            // Each document on the page is deserialized with the same serializer; for example,
            // page 2 of size 50 skips 100 documents and converts up to 50.
            return Task.FromResult(AdaptadorVeiculoBanco.CriarPaginaResultadoDeDadosSolribex(veiculosBanco, serializer));
        }

        public Task<long> Contar(WorkContext? context = null)
        {
            var quantidade = veiculos.Count();
            // LiteDB's int count is widened to fit the Task<long> result.
            return Task.FromResult((long)quantidade);
        }
        
        public Task CriarEstrutura(WorkContext? context = null)
        {
            return Task.CompletedTask;
        }
    }
