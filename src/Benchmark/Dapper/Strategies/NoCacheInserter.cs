/*
 * Inserts the Pessoa rows one at a time, each with its own awaited Dapper ExecuteAsync using
 * CommandFlags.NoCache, so Dapper skips its query cache for the command. The affected-row counts
 * are summed and returned.
 */
using Dapper;

using Microsoft.Data.Sqlite;

using InfraPessoa = Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies
{
    public sealed class NoCacheInserter : PessoaInserter
    {
        private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) "
                                 + "values (@Id, @Nome, @Email, @Idade, @Estado)";

        public string Name => "NoCache";

        public async Task<int> Insert(IReadOnlyList<InfraPessoa> pessoas, SqliteConnection connection, SqliteTransaction transaction)
        {
            int result = 0;
            // An empty list issues no command and returns 0. Each row's properties are bound to
            // the matching @ parameters.
            foreach (InfraPessoa pessoa in pessoas)
            {
                CommandDefinition command = new(
                    Sql,
                    pessoa,
                    transaction,
                    flags: CommandFlags.NoCache);
                result += await connection.ExecuteAsync(command).NoSync();
            }

            return result;
        }

        public override string ToString() => Name;
    }
}
