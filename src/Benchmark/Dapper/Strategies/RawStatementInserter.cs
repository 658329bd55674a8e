/*
 * Inserts Pessoa rows through SQLite's C API via SQLitePCL.raw, working on the open connection's
 * native handle instead of Dapper or ADO.NET commands. One statement is prepared and reused: for
 * each row it binds five positional values, steps, resets and clears its bindings. The number of
 * stepped rows is returned in an already-completed task.
 */
using Microsoft.Data.Sqlite;

using SQLitePCL;

using InfraPessoa = Solribex.Infraestrutura.APPBenchmark.Infraestrutura.PessoaBanco;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies
{
    /// <summary>
    /// Baseline contra Dapper: Microsoft.Data.Sqlite (SQLitePCL.raw) + P/Invoke direto.
    /// Reuso total — nenhum cache de Dapper/adapter/command, nenhum parameter lookup por label.
    /// </summary>
    public sealed class RawStatementInserter : PessoaInserter
    {
        private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (?, ?, ?, ?, ?)";

        public string Name => "RawStatement";

        public Task<int> Insert(IReadOnlyList<InfraPessoa> pessoas, SqliteConnection connection, SqliteTransaction transaction)
        {
            // Without a native handle no statement can be prepared, so this fails before any
            // native call.
            sqlite3 db = connection.Handle ?? throw new InvalidOperationException("Connection has no native handle; is it open?");
            ThrowIfError(raw.sqlite3_prepare_v2(db, Sql, out sqlite3_stmt stmt), db);

            // Disposing the statement finalizes it, even when a step throws midway.
            using (stmt)
            {
                int result = 0;

                foreach (InfraPessoa pessoa in pessoas)
                {
                    raw.sqlite3_bind_int64(stmt, 1, pessoa.Id);
                    raw.sqlite3_bind_text(stmt, 2, pessoa.Nome);
                    raw.sqlite3_bind_text(stmt, 3, pessoa.Email);
                    raw.sqlite3_bind_int64(stmt, 4, pessoa.Idade);
                    raw.sqlite3_bind_text(stmt, 5, pessoa.Estado);

                    int rc = raw.sqlite3_step(stmt);
                    // A finished insert returns SQLITE_DONE, not SQLITE_OK. Any other code, such
                    // as a constraint error on a duplicate Id, reaches ThrowIfError and throws.
                    if (rc != raw.SQLITE_DONE)
                        ThrowIfError(rc, db);

                    result++;
                    // Reset makes the statement runnable again, and clear_bindings sets all five
                    // parameters back to NULL before the next row.
                    raw.sqlite3_reset(stmt);
                    raw.sqlite3_clear_bindings(stmt);
                }

                return Task.FromResult(result);
            }
        }

        public override string ToString() => Name;

        private static void ThrowIfError(int resultCode, sqlite3 db)
        {
            if (resultCode != raw.SQLITE_OK)
                throw new InvalidOperationException($"SQLite error {resultCode}: {raw.sqlite3_errmsg(db).utf8_to_string()}");
        }
    }
}
