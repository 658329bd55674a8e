using Dapper;

using Microsoft.Data.Sqlite;

using InfraPessoa = Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies
{
    /// <summary>
    /// Baseline do Dapper: loop da versão sync <c>Execute</c>. SQLite é single-threaded, então
    /// chamar a versão sync evita task state-machine + await overhead por linha.
    /// </summary>
    public sealed class SyncInserter : PessoaInserter
    {
        private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) "
                                 + "values (@Id, @Nome, @Email, @Idade, @Estado)";

        public string Name => "Sync";

        /// <summary>
        /// Runs entirely synchronously and wraps the count in a completed task to fit the async
        /// signature; no await happens here.
        /// </summary>
        public Task<int> Insert(IReadOnlyList<InfraPessoa> pessoas, SqliteConnection connection, SqliteTransaction transaction)
        {
            int result = 0;
            foreach (InfraPessoa pessoa in pessoas)
                result += connection.Execute(Sql, pessoa, transaction);

            return Task.FromResult(result);
        }

        public override string ToString() => Name;
    }
}
