/*
 * Offers interchangeable ways of writing PessoaBanco rows into Pessoa under a transaction the
 * caller supplies. Each returns the summed affected-row count and reports its Name through
 * ToString. Loop and Enumerable hand Dapper one parameterised statement per row, NewCommand builds
 * a fresh ADO.NET command per row, Prepared reuses one prepared command, and MultiValues packs
 * several rows into each statement. The synchronous ones wrap their result in a completed Task.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.Text;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Dapper.Strategies;

public sealed class LoopInserter : PessoaInserter
{
    private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
    public string Name => "Loop";

    public async Task<int> Insert(IReadOnlyList<PessoaBanco> pessoas, SqliteConnection connection, SqliteTransaction transaction)
    {
        var total = 0;

        foreach (PessoaBanco pessoa in pessoas)
        {
            // Each insert is awaited before the next starts, so rows go in list order, with one
            // Dapper call per row.
            total += await connection.ExecuteAsync(Sql, pessoa, transaction).NoSync();
        }

        return total;
    }

    public override string ToString() => Name;
}

public sealed class EnumerableInserter : PessoaInserter
{
    private const string Sql = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
    public string Name => "Enumerable";

    public async Task<int> Insert(IReadOnlyList<PessoaBanco> pessoas, SqliteConnection connection, SqliteTransaction transaction)
    {
        // Given an enumerable parameter, Dapper runs the statement once per element and returns
        // the total affected rows.
        return await connection.ExecuteAsync(Sql, pessoas, transaction).NoSync();
    }

    public override string ToString() => Name;
}

public sealed class NewCommandInserter : PessoaInserter
{
    public string Name => "NewCommand";

    public Task<int> Insert(IReadOnlyList<PessoaBanco> pessoas, SqliteConnection connection, SqliteTransaction transaction)
    {
        var total = 0;

        foreach (PessoaBanco pessoa in pessoas)
        {
            // New command (and new native statement) for every row.
            using SqliteCommand command = connection.CreateCommand();
            command.Transaction = transaction;
            command.CommandText = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
            // AddWithValue infers each parameter's SQLite type from the value, and this repeats
            // for every row.
            command.Parameters.AddWithValue("@Id", pessoa.Id);
            command.Parameters.AddWithValue("@Nome", pessoa.Nome);
            command.Parameters.AddWithValue("@Email", pessoa.Email);
            command.Parameters.AddWithValue("@Idade", pessoa.Idade);
            command.Parameters.AddWithValue("@Estado", pessoa.Estado);
            total += command.ExecuteNonQuery();
        }

        // All the work has already run synchronously; Task.FromResult only satisfies the
        // Task-returning signature.
        return Task.FromResult(total);
    }

    public override string ToString() => Name;
}

public sealed class PreparedInserter : PessoaInserter
{
    public string Name => "Prepared";

    public Task<int> Insert(IReadOnlyList<PessoaBanco> pessoas, SqliteConnection connection, SqliteTransaction transaction)
    {
        var total = 0;

        using SqliteCommand command = connection.CreateCommand();
        command.Transaction = transaction;
        command.CommandText = "insert into Pessoa (Id, Nome, Email, Idade, Estado) values (@Id, @Nome, @Email, @Idade, @Estado)";
        // Parameters are created once with explicit types and kept as locals, so the loop only
        // swaps their values.
        SqliteParameter id = command.Parameters.Add("@Id", SqliteType.Integer);
        SqliteParameter nome = command.Parameters.Add("@Nome", SqliteType.Text);
        SqliteParameter email = command.Parameters.Add("@Email", SqliteType.Text);
        SqliteParameter idade = command.Parameters.Add("@Idade", SqliteType.Integer);
        SqliteParameter estado = command.Parameters.Add("@Estado", SqliteType.Text);
        // Prepare runs once, after all parameters exist, so every row reuses the same prepared
        // statement.
        command.Prepare();

        foreach (PessoaBanco pessoa in pessoas)
        {
            id.Value = pessoa.Id;
            nome.Value = pessoa.Nome;
            email.Value = pessoa.Email;
            idade.Value = pessoa.Idade;
            estado.Value = pessoa.Estado;
            total += command.ExecuteNonQuery();
        }

        return Task.FromResult(total);
    }

    public override string ToString() => Name;
}

public sealed class MultiValuesInserter(int rowsPerCommand = 50) : PessoaInserter
{
    /// <summary>
    /// Name carries the batch size, for example MultiValues50 for the default.
    /// </summary>
    public string Name => $"MultiValues{rowsPerCommand}";

    public async Task<int> Insert(IReadOnlyList<PessoaBanco> pessoas, SqliteConnection connection, SqliteTransaction transaction)
    {
        var total = 0;

        for (var start = 0; start < pessoas.Count; start += rowsPerCommand)
        {
            // count is the number of rows in this statement. With 120 rows and the default 50, it
            // is 50, 50, then Math.Min(50, 20) = 20.
            var count = Math.Min(rowsPerCommand, pessoas.Count - start);
            var sql = new StringBuilder("insert into Pessoa (Id, Nome, Email, Idade, Estado) values ");
            var parameters = new DynamicParameters();

            for (var i = 0; i < count; i++)
            {
                if (i > 0) sql.Append(',');

                // Placeholders are suffixed with the row's index within this statement, so names
                // are unique per statement and restart at 0 for the next. A 50-row statement has
                // 250 parameters.
                sql.Append(CultureInfo.InvariantCulture, $"(@Id{i}, @Nome{i}, @Email{i}, @Idade{i}, @Estado{i})");

                PessoaBanco pessoa = pessoas[start + i];
                parameters.Add($"Id{i}", pessoa.Id);
                parameters.Add($"Nome{i}", pessoa.Nome);
                parameters.Add($"Email{i}", pessoa.Email);
                parameters.Add($"Idade{i}", pessoa.Idade);
                parameters.Add($"Estado{i}", pessoa.Estado);
            }

            // There is one ExecuteAsync per chunk, and its result is the number of rows that
            // multi-row statement inserted.
            total += await connection.ExecuteAsync(sql.ToString(), parameters, transaction).NoSync();
        }

        return total;
    }

    public override string ToString() => Name;
}
