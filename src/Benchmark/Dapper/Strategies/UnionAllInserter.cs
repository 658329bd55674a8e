/*
 * Inserts Pessoa rows in chunks of rowsPerCommand rows, sending each chunk as one INSERT ...
 * SELECT statement whose rows are joined by UNION ALL. The SQL text and a fresh DynamicParameters
 * set are rebuilt for every chunk, and each parameter name carries the row's position within its
 * chunk. The affected-row counts from each awaited ExecuteAsync are summed.
 */
using System.Globalization;
using System.Text;

using Dapper;

using Microsoft.Data.Sqlite;

using InfraPessoa = Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies
{
    /// <summary>
    /// Híbrido: batches de N linhas via <c>INSERT ... SELECT UNION ALL SELECT ...</c>.
    /// Reduz round-trips (N vezes menos com N = rowsPerCommand) mantendo prepared statement reutilizável.
    /// </summary>
    public sealed class UnionAllInserter : PessoaInserter
    {
        private readonly int rowsPerCommand;

        public UnionAllInserter(int rowsPerCommand = 50) =>
            this.rowsPerCommand = rowsPerCommand;

        public string Name => $"UnionAll{rowsPerCommand}";

        public async Task<int> Insert(IReadOnlyList<InfraPessoa> pessoas, SqliteConnection connection, SqliteTransaction transaction)
        {
            int total = 0;

            // With 120 rows and rowsPerCommand 50, chunks start at 0, 50 and 100 and hold 50, 50
            // and 20 rows. An empty list runs no command and returns 0.
            for (int start = 0; start < pessoas.Count; start += rowsPerCommand)
            {
                int count = Math.Min(rowsPerCommand, pessoas.Count - start);

                StringBuilder sql = new("insert into Pessoa (Id, Nome, Email, Idade, Estado) ");
                DynamicParameters parameters = new();

                for (int i = 0; i < count; i++)
                {
                    // For two rows the text reads select @Id0, ... union all select @Id1, ...,
                    // which matches the names added below.
                    sql.Append(i == 0 ? "select " : " union all select ");
                    sql.Append(CultureInfo.InvariantCulture, $"@Id{i}, @Nome{i}, @Email{i}, @Idade{i}, @Estado{i}");

                    InfraPessoa pessoa = pessoas[start + i];
                    parameters.Add($"Id{i}", pessoa.Id);
                    parameters.Add($"Nome{i}", pessoa.Nome);
                    parameters.Add($"Email{i}", pessoa.Email);
                    parameters.Add($"Idade{i}", pessoa.Idade);
                    parameters.Add($"Estado{i}", pessoa.Estado);
                }

                total += await connection.ExecuteAsync(sql.ToString(), parameters, transaction).NoSync();
            }

            return total;
        }

        public override string ToString() => Name;
    }
}
