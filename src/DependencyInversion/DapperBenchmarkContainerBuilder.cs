/*
 * Registers a Dapper-over-SQLite setup for the benchmark. The options and path factory feed a
 * database factory, whose connection singleton prepares the database file before creating the
 * connection. That one connection is wrapped by the connection source and injected into the
 * repositories, and the unit-of-work factory is registered beside them.
 */
using Solribex.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoVeiculo;
using Solribex.Infraestrutura.Dapper.DataAccess;
using Solribex.Infraestrutura.Dapper.Transaction;
using Solribex.Infraestrutura.Dependency;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.Serialization.BinarySlim;
using Solribex.Infraestrutura.Serialization.BinarySlim.Contract;
using Solribex.Infraestrutura.Serialization.BinarySlim.DotNetSerialization;
using Solribex.Infraestrutura.Serialization.BinarySlim.TypeFormatting;
using Solribex.Maquina.CasosDeUso.Cliente.Infraestrutura.DependencyInversion;
using Solribex.Maquina.Cadastro.Infraestrutura;
using Microsoft.Data.Sqlite;

namespace Solribex.Infraestrutura.APPBenchmark.DependencyInversion;

/// <summary>
/// Estrutura de DI alternativa para o benchmark, com backend Dapper.
///
/// Componentes registrados:
///  - SqliteOptions
///  - SqliteFilePathFactory
///  - SqliteDbFactory (singleton)
///  - SqliteConnection (singleton)
///  - SingletonSqliteConnectionSource (wraps SqliteConnection)
///  - DapperUnitOfWorkFactory
///  - RepositorioPessoaDapper (singleton)
///  - RepositorioVeiculoDapper (singleton)
/// </summary>
public class DapperBenchmarkContainerBuilder : ImmutableContainerBuilder
{
	/// <summary>
	/// A null options argument becomes SqliteOptions.Default, and a null rootDir is passed
	/// unchanged to the factory as dir.
	/// </summary>
	public DapperBenchmarkContainerBuilder(bool mobile, string database, SqliteOptions? options = null, string? rootDir = null)
		: base(GetRegistrations(mobile, database, options ?? SqliteOptions.Default, rootDir))
	{
	}

	/// <summary>
	/// Registration order follows dependencies, but the lambdas resolve their inputs only when
	/// their own singleton is built.
	/// </summary>
	private static IEnumerable<ContainerRegistration> GetRegistrations(bool mobile, string database, SqliteOptions options, string? rootDir)
	{
		// === Options & FilePathFactory ===
		yield return CreateSingleton(options);
		yield return CreateSingleton(new SqliteFilePathFactory(mobile));

		// === SqliteDbFactory ===
		yield return CreateSingleton(container =>
		{
			var filePathFactory = container.Resolve<SqliteFilePathFactory>();
			// The lambda closes over the options parameter, which is the same instance registered
			// as a singleton above.
			return new SqliteDbFactory(filePathFactory, options);
		});

		// === SqliteConnection (singleton) ===
		yield return CreateSingleton(container =>
		{
			// Because recreate is true, building this singleton resets the database file before
			// the connection is created from it.
			var dbFactory = container.Resolve<SqliteDbFactory>();
			// Garante que o arquivo do banco existe
			dbFactory.PrepareDatabaseFile(database, recreate: true, dir: rootDir);
			return dbFactory.CreateConnection(database, dir: rootDir);
		});

		// === ISqliteConnectionSource ===
		yield return CreateSingleton(container => new SingletonSqliteConnectionSource(
			container.Resolve<SqliteConnection>())).WithAbstractions();

		// === Unit of Work ===
		yield return CreateSingleton<DapperUnitOfWorkFactory>().WithAbstractions();

		// === Repositórios Dapper ===
		yield return CreateSingleton<RepositorioPessoaDapper>();
		yield return CreateSingleton<RepositorioVeiculoDapper>();
	}
}
