/*
 * Stores Pessoa aggregates as PessoaBanco documents in a LiteDB collection, converting both ways
 * through AdaptadorPessoaBanco. Every call runs synchronously and returns an already completed
 * task, and the WorkContext is never used.
 */
using System.Threading.Tasks;
using LiteDB;
using Solribex.Framework.Modelo;
using Solribex.Framework.Modelo.Consulta;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.Modelo.Identificacao;

namespace Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;

    public sealed class RepositorioPessoaLite : RepositorioPessoa, RepositorioLeituraPessoa
    {
        private readonly ILiteCollection<PessoaBanco> pessoas;
        public RepositorioPessoaLite(LiteDatabase db)
        {
            pessoas = db.GetCollection<PessoaBanco>("PessoaBanco", BsonAutoId.ObjectId);
        }

        public Task Adicionar(Pessoa pessoa, WorkContext? context = null)
        {
            pessoas.Insert(AdaptadorPessoaBanco.ParaBanco(pessoa));
            return Task.CompletedTask;
        }

        public Task<IdentidadePessoa> CriarNovaIdentidade(WorkContext? context = null)
        {
            // Max is called only when the collection has documents, so an empty one yields 1 and a
            // highest Id of 41 yields 42; the number is not held until Adicionar stores it.
            var novoId = (pessoas.Count() == 0 ? 0 : pessoas.Max(p => p.Id)) + 1;
            return Task.FromResult(new IdentidadePessoa(novoId));
        }

        public Task Remover(IdentidadePessoa pessoa, WorkContext? context = null)
        {
            // Delete looks the document up by its id; a missing one makes it return false, which
            // is ignored.
            pessoas.Delete(pessoa.Valor);
            return Task.CompletedTask;
            
        }

        public Task Salvar(Pessoa pessoa, WorkContext? context = null)
        {
            // Update replaces the document with the same id and returns false, ignored here, when
            // there is none, so Salvar never inserts.
            pessoas.Update(AdaptadorPessoaBanco.ParaBanco(pessoa));
            return Task.CompletedTask;
        }

        public Task<bool> Existe(IdentidadePessoa identidade, WorkContext? context = null)
        {
            return Task.FromResult(pessoas.Exists(p => p.Id == identidade.Valor));
        }

        /// <inheritdoc/>
        public Task<bool> NomeExiste(string nome, WorkContext? context = null)
        {
            return Task.FromResult(pessoas.Exists(p => p.Nome == nome));
        }

        public Task<Pessoa?> Restaurar(IdentidadePessoa identidade, WorkContext? context = null)
        {
            var pessoa = pessoas.FindOne(p => p.Id == identidade.Valor);
            return Task.FromResult(pessoa != null ? AdaptadorPessoaBanco.ParaModelo(pessoa) : null);
        }

        public Task<PaginaResultado<Pessoa>> RestaurarTodos(int numeroPagina, int tamanhoPagina, WorkContext? context = null)
        {
            // Only the requested page is loaded, counting pages from 0.
            var pessoasBanco = pessoas.Find(Query.All(), numeroPagina * tamanhoPagina, tamanhoPagina);
            // With page 3 and size 25, the query above skips 75 documents and returns up to 25.
            return Task.FromResult(AdaptadorPessoaBanco.CriarPaginaResultadoDeDados(pessoasBanco));
        }

        public Task<long> Contar(WorkContext? context = null)
        {
            var quantidade = pessoas.Count();
            return Task.FromResult((long)quantidade);
        }
        
        public Task CriarEstrutura(WorkContext? context = null)
        {
            // Sends a placeholder Pessoa with Id 0 through Salvar; since Update never inserts, a
            // collection without a document of that id is left as it was.
            return Salvar(new Pessoa(new IdentidadePessoa(0), "Nome", "Email", 0, "Estado"), context);
        }
    }
