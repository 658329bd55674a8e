/*
 * Measures LiteDB write and read costs in four BenchmarkDotNet classes, each run once per
 * combination of its [Params] values. CreateLiteIsolated resolves repositories and a unit-of-work
 * factory from a container and empties the database before every iteration. It then compares
 * adding records one at a time, adding them all under one unit of work, and adding them with a new
 * unit of work per record, with every record numbered by a static id counter that the Create
 * helpers bump. The three sweep classes skip the repositories. Each one builds a list of
 * PessoaBanco records in GlobalSetup, keeps a database file in the temp folder, and opens a
 * LiteDatabase inside every timed method, so open and close cost is part of each measurement.
 */
using BenchmarkDotNet.Attributes;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using LiteDB;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.Collections.Transaction;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Lite
{
    [Config(typeof(BenchmarkConfig))]
    [BenchmarkCategory("Lite", "Isolated")]
    public class CreateLiteIsolated : BenchmarkBase
    {
        /// <summary>
        /// Shared by CreateVeiculo and CreatePessoa and bumped before each record is built;
        /// IterationSetup resets it to 0, so every iteration numbers its records from 1 against
        /// freshly emptied collections.
        /// </summary>
        static int id;
        /// <summary>
        /// BenchmarkDotNet runs every benchmark in this class once per value, so each method writes
        /// 10, 50 or 200 records per invocation.
        /// </summary>
        [Params(10, 50, 200)]
        public int Lenght { get; set; }
        
        RepositorioPessoaLite pessoaRepository;
        RepositorioVeiculoLite veiculoRepository;
        RepositorioVeiculoLiteProto veiculoProtoRepository;
        LiteDatabase liteDb;
        LiteUnitOfWorkFactory liteUoW;

        [GlobalSetup]
        public void Setup()
        {
            // The container receives the database file name and the inherited IsMobile flag; the
            // database handle, the repositories and the unit-of-work factory all come from this
            // one container.
            var container = new LiteBenchmarkContainerBuilder(IsMobile, "LiteIsolado.db").Build();
            
            // This LiteDatabase is the handle that IterationSetup empties and Cleanup disposes.
            liteDb = container.Resolve<LiteDatabase>();
            pessoaRepository = container.Resolve<RepositorioPessoaLite>();
            veiculoRepository = container.Resolve<RepositorioVeiculoLite>();
            veiculoProtoRepository = container.Resolve<RepositorioVeiculoLiteProto>();
            liteUoW = container.Resolve<LiteUnitOfWorkFactory>();
        }

        [IterationSetup]
        public void IterationSetup()
        {
            // Limpar as coleções antes de cada iteração
            foreach (var colName in liteDb.GetCollectionNames())
            {
                // Dropping every collection instead of deleting the file leaves the open
                // LiteDatabase usable between iterations.
                liteDb.DropCollection(colName);
            }
            id = 0;
        }

        [GlobalCleanup]
        public void Cleanup()
        {
            // Disposing first releases the file so the deletes below can remove it; Delete skips
            // any file that is absent.
            liteDb.Dispose();
            Delete("LiteIsolado.db");
            // The companion -log file next to the data file is removed as well.
            Delete("LiteIsolado-log.db");
        }

        [Benchmark]
        public async Task PessoaLite()
        {
            for (int i = 0; i < Lenght; i++)
            {
                var pessoa = CreatePessoa();
                // Each record is added on its own with no unit of work, giving Lenght separate
                // writes.
                await pessoaRepository.Adicionar(pessoa).WithSync();
            }
        }

        /// <summary>
        /// The baseline: the other benchmarks in this class are reported relative to these Lenght
        /// standalone Veiculo adds.
        /// </summary>
        [Benchmark(Baseline = true)]
        public async Task VeiculoLite()
        {
            for (int i = 0; i < Lenght; i++)
            {
                var veiculo = CreateVeiculo();
                await veiculoRepository.Adicionar(veiculo).WithSync();
            }
        }

        [Benchmark]
        public async Task VeiculoProto()
        {
            for (int i = 0; i < Lenght; i++)
            {
                var veiculo = CreateVeiculo();
                // Same records and loop as VeiculoLite, written through the Proto repository, so
                // only the repository differs.
                await veiculoProtoRepository.Adicionar(veiculo).WithSync();
            }
        }

        [Benchmark]
        public async Task VeiculoLiteOne()
        {
            // One unit of work spans all Lenght adds: Begin is awaited before the first add, every
            // add receives its Context, and a single Commit runs after the loop, before the using
            // disposes the unit of work.
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();

            for (int i = 0; i < Lenght; i++)
            {
                var veiculo = CreateVeiculo();
                await veiculoRepository.Adicionar(veiculo, unitOfWork.Context).WithSync();
            }

            unitOfWork.Commit();
        }

        [Benchmark]
        public async Task VeiculoProtoOne()
        {
            // Same single-unit-of-work pattern as VeiculoLiteOne, with the Proto repository.
            using var unitOfWork = liteUoW.Create();
            await unitOfWork.Begin().WithSync();

            for (int i = 0; i < Lenght; i++)
            {
                var veiculo = CreateVeiculo();
                await veiculoProtoRepository.Adicionar(veiculo, unitOfWork.Context).WithSync();
            }

            unitOfWork.Commit();
        }

        [Benchmark]
        public async Task VeiculoLiteTransaction()
        {
            for (int i = 0; i < Lenght; i++)
            { 
                // A new unit of work is created, begun and committed for every record, so with
                // Lenght 200 the loop pays 200 begin/commit cycles; the using var disposes each
                // one at the end of its loop pass.
                using var unitOfWork = liteUoW.Create();
                await unitOfWork.Begin().WithSync();

                var veiculo = CreateVeiculo();
                await veiculoRepository.Adicionar(veiculo, unitOfWork.Context).WithSync();

                unitOfWork.Commit();
            }
        }

        static void Delete(string file)
        {
            if (System.IO.File.Exists(file))
                System.IO.File.Delete(file);
        }

        /// <summary>
        /// The fixed dado values keep every record's payload the same size, so only the id-derived
        /// fields vary.
        /// </summary>
        VeiculoTeste CreateVeiculo()
        {
            return new VeiculoTeste(
                identidade: new IdentidadeVeiculoTeste(id += 1),
                nome: $"Veiculo {id}",
                email: $"email_{id}@email.com",
                idade: id,
                dado1: 1, dado2: 2, dado3: 3, dado4: 4,
                dado5: 5, dado6: 6, dado7: 7, dado8: 8,
                dado9: 9, dado10: 10, dado11: 11, dado12: 12,
                dado13: 13, dado14: 14, dado15: 15, dado16: 16,
                dado17: 17, dado18: 18, dado19: 19, dado20: 20,
                dado21: 21, dado22: 22, dado23: 23, dado24: 24,
                dado25: 25, dado26: 26, dado27: 27, dado28: 28,
                dado29: 29, dado30: 30,
                estado: "SP"
            );
        }

        Pessoa CreatePessoa()
        {
            // As in CreateVeiculo, the increment comes first, so identity, name, email and age all
            // carry the same new id.
            return new Pessoa(
                identidade: new IdentidadePessoa(id += 1),
                nome: $"Pessoa {id}",
                email: $"email_{id}@email.com",
                idade: id,
                estado: "SP"
            );
        }
    }

    [Config(typeof(BenchmarkConfig))]
    [BenchmarkCategory("LiteDB", "Sweep", "Fase21")]
    public class LiteIndexSweep : BenchmarkBase
    {
        /// <summary>
        /// Built once in Setup; QueryById reads its middle element to choose the id to look up.
        /// </summary>
        private string dbPath;
        private List<Infraestrutura.PessoaBanco> pessoas;

        /// <summary>
        /// Each value gets its own GlobalSetup, so the database file is rebuilt either with or
        /// without an Estado index.
        /// </summary>
        [Params(true, false)]
        public bool Indexed { get; set; }

        [Params(10000)]
        public int Lenght { get; set; }

        [GlobalSetup]
        public void Setup()
        {
            // Both Indexed cases use the same file name, so deleting it first keeps the false case
            // from inheriting the Estado index written by the true case.
            dbPath = Path.Combine(Path.GetTempPath(), "LIS_sweep.db");
            if (File.Exists(dbPath)) File.Delete(dbPath);

            pessoas = new List<Infraestrutura.PessoaBanco>(Lenght);
            // Ids run 1 to Lenght, and i % 5 == 0 makes every fifth record SP, so with Lenght
            // 10000 there are 2000 SP and 8000 RJ records.
            for (int i = 0; i < Lenght; i++)
                pessoas.Add(new Infraestrutura.PessoaBanco
                {
                    Id = i + 1,
                    Nome = $"Pessoa {i + 1}",
                    Email = $"email_{i + 1}@email.com",
                    Idade = i + 1,
                    Estado = i % 5 == 0 ? "SP" : "RJ"
                });

            // Since GlobalCleanup runs after the benchmark loop, data persists across iterations.
            using var db = new LiteDatabase(new ConnectionString { Filename = dbPath, Connection = ConnectionType.Direct });
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            // The index is non-unique because thousands of records share each state.
            if (Indexed)
                col.EnsureIndex(x => x.Estado, false);
            col.InsertBulk(pessoas);
        }

        [GlobalCleanup]
        public void Cleanup()
        {
            if (File.Exists(dbPath)) File.Delete(dbPath);
        }

        [Benchmark]
        public int QueryById()
        {
            // Opening and disposing the database inside the method puts connection cost into every
            // measurement.
            using var db = new LiteDatabase(new ConnectionString { Filename = dbPath, Connection = ConnectionType.Direct });
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            // With 10000 records this is pessoas[5000], whose Id is 5001.
            var targetId = pessoas[pessoas.Count / 2].Id;
            var found = col.FindById(targetId);
            // Returning the id gives BenchmarkDotNet a result to consume; the expression yields 0
            // when nothing is found.
            return found?.Id ?? 0;
        }

        [Benchmark]
        public int QueryByEstado()
        {
            using var db = new LiteDatabase(new ConnectionString { Filename = dbPath, Connection = ConnectionType.Direct });
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            // Materializes every SP match; with Lenght 10000 the count is 2000.
            var results = col.Query().Where(x => x.Estado == "SP").ToList();
            return results.Count;
        }
    }

    [Config(typeof(BenchmarkConfig))]
    [BenchmarkCategory("LiteDB", "Sweep", "Fase21")]
    public class LiteConnectionStrategySweep : BenchmarkBase
    {
        private string dbPath;
        private List<Infraestrutura.PessoaBanco> pessoas;

        /// <summary>
        /// This string property hides the LiteDB.ConnectionType enum inside this class, which is
        /// why OpenDb names the enum with its namespace.
        /// </summary>
        [Params("Direct", "Shared")]
        public string ConnectionType { get; set; } = "Direct";

        [Params(200)]
        public int Lenght { get; set; }

        [GlobalSetup]
        public void Setup()
        {
            // The file name includes the connection type, so Direct and Shared runs never share a
            // file.
            dbPath = Path.Combine(Path.GetTempPath(), $"LCS_{ConnectionType}.db");
            if (File.Exists(dbPath)) File.Delete(dbPath);

            pessoas = new List<Infraestrutura.PessoaBanco>(Lenght);
            for (int i = 0; i < Lenght; i++)
                pessoas.Add(new Infraestrutura.PessoaBanco
                {
                    Id = i + 1,
                    Nome = $"Pessoa {i + 1}",
                    Email = $"email_{i + 1}@email.com",
                    Idade = i + 1,
                    Estado = "SP"
                });
        }

        [IterationSetup]
        public void IterationSetup()
        {
            // Recreating the file before every iteration means each iteration inserts ids 1 to 200
            // into an empty collection, and creating the collection and its unique Id index here
            // keeps that work out of the timed methods.
            if (File.Exists(dbPath)) File.Delete(dbPath);
            using var db = OpenDb();
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            col.EnsureIndex(x => x.Id, true);
        }

        [GlobalCleanup]
        public void Cleanup()
        {
            if (File.Exists(dbPath)) File.Delete(dbPath);
        }

        private LiteDatabase OpenDb() =>
            new LiteDatabase(new ConnectionString
            {
                Filename = dbPath,
                Connection = ConnectionType == "Direct" ? LiteDB.ConnectionType.Direct : LiteDB.ConnectionType.Shared
            });

        [Benchmark(Baseline = true)]
        public int InsertBulk()
        {
            using var db = OpenDb();
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            // InsertBulk returns how many documents it inserted, 200 here.
            return col.InsertBulk(pessoas);
        }

        [Benchmark]
        public int SingletonInsert()
        {
            using var db = OpenDb();
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            // One open database and one Insert call per record.
            foreach (var p in pessoas)
                col.Insert(p);
            return pessoas.Count;
        }

        [Benchmark]
        public int PerOperation()
        {
            foreach (var p in pessoas)
            {
                // A fresh database is opened and disposed for every record, so 200 records mean
                // 200 open/close cycles.
                using var db = OpenDb();
                var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
                col.Insert(p);
            }
            return pessoas.Count;
        }
    }

    [Config(typeof(BenchmarkConfig))]
    [BenchmarkCategory("LiteDB", "Sweep", "Fase21")]
    public class LiteUpsertSweep : BenchmarkBase
    {
        private string dbPath;
        private List<Infraestrutura.PessoaBanco> pessoas;

        [Params(200)]
        public int Lenght { get; set; }

        [GlobalSetup]
        public void Setup()
        {
            dbPath = Path.Combine(Path.GetTempPath(), "LUS_sweep.db");
            if (File.Exists(dbPath)) File.Delete(dbPath);

            pessoas = new List<Infraestrutura.PessoaBanco>(Lenght);
            for (int i = 0; i < Lenght; i++)
                pessoas.Add(new Infraestrutura.PessoaBanco
                {
                    Id = i + 1,
                    Nome = $"Pessoa {i + 1}",
                    Email = $"email_{i + 1}@email.com",
                    Idade = i + 1,
                    Estado = "SP"
                });
        }

        [IterationSetup]
        public void IterationSetup()
        {
            // Because the file is gone before each iteration, Upsert only ever meets ids that are
            // not yet stored, so it is compared with Insert on new records only.
            if (File.Exists(dbPath)) File.Delete(dbPath);
        }

        [GlobalCleanup]
        public void Cleanup()
        {
            if (File.Exists(dbPath)) File.Delete(dbPath);
        }

        [Benchmark(Baseline = true)]
        public int Insert()
        {
            using var db = new LiteDatabase(new ConnectionString { Filename = dbPath, Connection = ConnectionType.Direct });
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            return col.InsertBulk(pessoas);
        }

        [Benchmark]
        public int Upsert()
        {
            using var db = new LiteDatabase(new ConnectionString { Filename = dbPath, Connection = ConnectionType.Direct });
            var col = db.GetCollection<Infraestrutura.PessoaBanco>("Pessoa");
            foreach (var p in pessoas)
                col.Upsert(p);
            // Returns the list size, matching the count Insert reports for a fresh file.
            return pessoas.Count;
        }
    }
}
