/*
 * Compares LiteDB writes made through the Pessoa repository, with and without a unit of work,
 * against direct inserts into two raw collections that differ only by an Email index. GlobalSetup
 * opens its own database for the raw collections and also resolves a second LiteDatabase, the
 * repository and the unit-of-work factory from a container. GlobalCleanup drops every collection
 * in both databases and disposes them. A static id counter is never reset and feeds all four
 * benchmarks, so keys keep rising across iterations and invocations.
 */
using BenchmarkDotNet.Attributes;
using LiteDB;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.Collections.Transaction;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite
{
    public class RepositorioLite : BenchmarkBase, IDisposable
    {
        static int id;
        LiteDatabase db;
        LiteDatabase liteDb;
        LiteUnitOfWorkFactory liteUoW;
        RepositorioPessoaLite repositorioPessoa;

        ILiteCollection<PessoaBanco> pessoasComIndice;
        ILiteCollection<PessoaBanco> pessoasSemIndice;

        [Params(10)]
        public int Lenght { get; set; }

        [GlobalSetup]
        public void Setup()
        {
            var fileName = "LiteRepositorio.db";
            // A leftover LiteRepositorio.db is removed before anything opens.
            if (File.Exists(fileName)) File.Delete(fileName);

            // SelectLite uses this same file name and also deletes the file before opening it, so
            // neither class reads the other's rows.
            const string dataBaseName = @"BenchmarkIndice3.db";
            if (File.Exists(dataBaseName))
                File.Delete(dataBaseName);

            db = new LiteDatabase(dataBaseName);
            pessoasComIndice = db.GetCollection<PessoaBanco>("pessoasComIndice");
            // EnsureIndex with no unique flag builds a non-unique index, so repeated emails are
            // accepted.
            pessoasComIndice.EnsureIndex(x => x.Email);

            pessoasSemIndice = db.GetCollection<PessoaBanco>("pessoasSemIndice");

            var container = new BenchmarckContainerBuilder(IsMobile).Build();
            liteDb = container.Resolve<LiteDatabase>();
            repositorioPessoa = container.Resolve<RepositorioPessoaLite>();
            liteUoW = container.Resolve<LiteUnitOfWorkFactory>();
        }



        [GlobalCleanup]
        public void Cleanup()
        {

            foreach (var colName in db.GetCollectionNames())
                db.DropCollection(colName);

            foreach (var colName in liteDb.GetCollectionNames())
                liteDb.DropCollection(colName);

            db.Dispose();
            liteDb.Dispose();
        }



        [Benchmark]
        public void CriarReposotorioLite()
        {
            for (int i = 0; i < Lenght; i++)
            {
                var pessoa = CriarPessoa();
                repositorioPessoa.Adicionar(pessoa);
            }
        }

        [Benchmark]
        public async Task CriarRepositorioTransactionOne()
        {
            // A single unit of work covers all Lenght adds: Begin is awaited first, each add
            // receives its Context, and Commit runs once after the loop.
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().NoSync();

            for (int i = 0; i < Lenght; i++)
            {
                var pessoa = CriarPessoa();
                await repositorioPessoa.Adicionar(pessoa, unitOfWork.Context).NoSync();
            }

            unitOfWork.Commit();
        }

        [Benchmark]
        public void CriarComIndice()
        {
            for (int i = 0; i < Lenght; i++)
            {
                // Id comes from the shared counter, but Nome, Email and Idade come from the loop
                // index, so the same ten emails recur on every invocation.
                var pessoa = new PessoaBanco
                {
                    Id = ++id,
                    Nome = $"Pessoa {i}",
                    Email = $"email_{i}@email.com",
                    Idade = i,
                    Estado = "SP"
                };
                pessoasComIndice.Insert(pessoa);
            }
        }

        [Benchmark]
        public void CriarSemIndice()
        {
            for (int i = 0; i < Lenght; i++)
            {
                var pessoa = new PessoaBanco
                {
                    Id = ++id,
                    Nome = $"Pessoa {i}",
                    Email = $"email_{i}@email.com",
                    Idade = i,
                    Estado = "SP"
                };
                pessoasSemIndice.Insert(pessoa);
            }
        }

        /// <summary>
        /// Disposing runs the same drop-and-dispose sequence as GlobalCleanup.
        /// </summary>
        public void Dispose()
        {
            Cleanup();
        }

        private Pessoa CriarPessoa()
        {
            return new Pessoa(
                identidade: new IdentidadePessoa( id += 1),
                nome: $"Pessoa {id}",
                email: $"email_{id}@email.com",
                idade: id,
                estado: "SP"
            );
        }
    }
}
