/*
 * Times a single Email lookup in two LiteDB collections that hold the same 999 records, one
 * collection with an Email index and one without. GlobalSetup recreates the database file, fills
 * both collections and leaves the database open for both benchmarks; GlobalCleanup and Dispose
 * close it.
 */
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using LiteDB;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite
{
    public class SelectLite : BenchmarkBase, IDisposable
    {
        LiteDatabase db;
        ILiteCollection<PessoaBanco> pessoasComIndice;
        ILiteCollection<PessoaBanco> pessoasSemIndice;

        [GlobalSetup]
        public void Setup()
        {

            const string dataBaseName = @"BenchmarkIndice3.db";
            if (File.Exists(dataBaseName))
            {
                File.Delete(dataBaseName);
            }

            db = new LiteDatabase(dataBaseName);

            // Índice no campo Email
            pessoasComIndice = db.GetCollection<PessoaBanco>("pessoasComIndiceDireto");
            pessoasComIndice.EnsureIndex(x => x.Email);

            // Sem índice
            pessoasSemIndice = db.GetCollection<PessoaBanco>("pessoasSemIndiceDirete");

            // i runs from 1 to 999, so ids and emails go from 1 to 999, and email_1 is the first
            // record in each collection.
            for (int i = 1; i < 1000; i++)
            {
                var pessoa = new PessoaBanco
                {
                    Id = i,
                    Nome = $"Pessoa {i}",
                    Email = $"email_{i}@email.com",
                    Idade = i,
                    Estado = "SP"
                };

                // Inserindo nos dois
                pessoasComIndice.Insert(pessoa);
                // The same object goes into both collections, and because its Id is set
                // explicitly, both store identical documents.
                pessoasSemIndice.Insert(pessoa);
            }

        }

        [GlobalCleanup]
        public void Cleanup()
        {
            db.Dispose();
        }

        [Benchmark]
        public void BuscarComIndice() => pessoasComIndice.FindOne(p => p.Email == "email_1@email.com");

        [Benchmark]
        public void BuscarSemIndice() => pessoasSemIndice.FindOne(p => p.Email == "email_1@email.com");

        public void Dispose()
        {
            Cleanup();
        }
    }
}
