/*
 * Assembles the benchmark's dependency container from a fixed sequence of builders. Feature and
 * storage builders come first, followed by three groups of registrations for the Lite, Solribex
 * and Dapper repositories. The Solribex group also supplies the serializer, header codes, use
 * cases and a connection string builder. The factory for that connection string builder calls
 * CheckDirectory to reset its database file. CheckDirectory resolves a path factory from the
 * container being built, makes sure the folder exists, and can delete the file and its companion
 * files before returning the full path.
 */
using MessagePack;
using MessagePack.Resolvers;
using System.Threading;
using Microsoft.Data.Sqlite;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Framework.Infraestrutura.Serialization;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Lite.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Dapper.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Infraestrutura.Database.DataTransfer;
using Solribex.Infraestrutura.Database.Sqlite.DataAccess;
using Solribex.Infraestrutura.Dependency;
using Solribex.Infraestrutura.Diagnostics;
using Solribex.Infraestrutura.Serialization.BinarySlim;
using Solribex.Infraestrutura.Serialization.BinarySlim.Contract;
using Solribex.Infraestrutura.Serialization.BinarySlim.DotNetSerialization;
using Solribex.Infraestrutura.Serialization.BinarySlim.TypeFormatting;
using Solribex.Infraestrutura.Serialization.Protobuf;
using Solribex.Maquina.Cadastro.Infraestrutura;
using Solribex.Maquina.CasosDeUso.Cliente.Infraestrutura.DependencyInversion;
using Solribex.Maquina.CasosDeUso.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.CasosDeUso;
using Solribex.Infraestrutura.Collections.DependencyInversion;
using Solribex.Infraestrutura.Database.Sqlite.Microsoft.DependencyInversion;
using Solribex.Infraestrutura.Database.DependencyInversion;
using Solribex.Infraestrutura.Dapper.DependencyInversion;
using Solribex.Infraestrutura.Database;

using static System.Console;
using static System.Environment;
using static Solribex.Infraestrutura.Dependency.ImmutableContainerBuilder;

namespace Solribex.Infraestrutura.APPBenchmark.DependencyInversion;

public class BenchmarckContainerBuilder : ImmutableContainerBuilder
{
	/// <summary>
	/// The mobile flag reaches the Lite, file Sqlite and Dapper Sqlite builders; the other builders
	/// take fixed arguments.
	/// </summary>
	public BenchmarckContainerBuilder(bool mobile) : base(GetBuilders(mobile))
	{
	}

	/// <summary>
	/// An iterator, so no builder is created until the base constructor enumerates the sequence,
	/// and they are handed over in the order written here.
	/// </summary>
	private static IEnumerable<ContainerBuilder> GetBuilders(bool mobile)
	{
		yield return new CadastroContainerBuilder(1000);
		yield return new MaquinaEletronicaCasosDeUsoClienteContainerBuilder(false);
		// Each backend gets its own database file name, so the Lite, Dapper and Solribex
		// benchmarks write to separate files.
		yield return new LiteDbContainerRegistration(mobile, "LiteRepositorio.db", true);
		yield return new FileSqliteContainerBuilder(mobile, true, true, true);
		yield return new SqliteContainerRegistration(mobile, "DapperRepositorio.db", true);
		yield return new DatabaseContainerBuilder();
		// Each group is wrapped in its own container builder and exposed by its abstractions, so
		// the Lite, Solribex and Dapper repositories sit side by side in one container.
		yield return new ImmutableContainerBuilder(GetRegistrationsLite()).WithAbstractions();
		yield return new ImmutableContainerBuilder(GetRegistrationsSolribex()).WithAbstractions();
		yield return new ImmutableContainerBuilder(GetRegistrationsDapper()).WithAbstractions();
	}

	/// <summary>
	/// These repositories are registered by concrete type only; RepositorioPessoaDapper needs a
	/// SqliteConnection, which has to come from another registration in the same container.
	/// </summary>
	private static IEnumerable<ContainerRegistration> GetRegistrationsDapper()
	{
		yield return CreateSingleton<RepositorioPessoaDapper>();
		yield return CreateSingleton<RepositorioVeiculoDapper>();
	}

	private static IEnumerable<ContainerRegistration> GetRegistrationsSolribex()
	{
		yield return CreateTransient<ProtobufSerializerBinarySemaphore>().WithAbstractions();
		// The factory lambda defers resolving TypeRegistrationProvider until the Serializer is
		// first requested, and the serializer writes arrays with their dimensions as a prefix.
		yield return CreateSingleton<Serializer>(x => new BinarySlimSerializer(new BinarySlimSerializerDefinition(ArrayFormat.ArrayPrefixDimensions), new DefaultContractResolver(x.Resolve<TypeRegistrationProvider>()), new TypeFormatDefinitionProvider()));
		// Evaluated when this sequence is enumerated, capturing the calling thread's context, or a
		// plain SynchronizationContext when none is set, as on a console thread.
		yield return CreateSingleton<SynchronizationContext>(SynchronizationContext.Current ?? new SynchronizationContext());
		yield return CreateSingleton<MemoryLogStorage>(new MemoryLogStorage()).WithAbstractions();
		// Two separate HeaderCodeRegistration instances are registered, one per stored type, each
		// with its own code.
		yield return CreateSingleton(new HeaderCodeRegistration(60000, typeof(PessoaBanco)));
		yield return CreateSingleton(new HeaderCodeRegistration(60001, typeof(VeiculoBanco)));
		yield return CreateSingleton(new ServicoNumeroSerieDispositivoManual("ola")).WithAbstractions();
		yield return CreateSingleton<CadastrandoPessoa>().WithAbstractions();
		yield return CreateSingleton<CadastrandoVeiculoTeste>().WithAbstractions();
		yield return CreateSingleton<ProcessandoPessoaCadastrada>().WithAbstractions();
		yield return CreateSingleton<ProcessandoVeiculoTesteCadastrado>().WithAbstractions();

		// Each aggregate follows the same four steps, first for Pessoa and then for VeiculoTeste:
		// mapping, mapping provider, adapter and repository.
		yield return CreateSingleton<MapeamentoPessoaSolribex>();
		yield return CreateSingleton<ModelTableMappingProvider<Pessoa,MapeamentoPessoaSolribex>>();
		yield return CreateSingleton<AdaptadorPessoaSolribex>();
		yield return CreateSingleton<RepositorioPessoaSolribex>();

		yield return CreateSingleton<MapeamentoVeiculoSolribex>();
		yield return CreateSingleton<ModelTableMappingProvider<VeiculoTeste, MapeamentoVeiculoSolribex>>();
		yield return CreateSingleton<AdaptadorVeiculoSolribex>();
		yield return CreateSingleton<RepositorioVeiculoTesteSolribex>();


		// Resolving this builder deletes SolribexRepositorio.db and its companion files, so it
		// should be resolved once per run, before any connection opens.
		yield return CreateSingleton<SqliteConnectionStringBuilder>((container) =>
		{
			return new SqliteConnectionStringBuilder("Data Source=" + CheckDirectory(container, "SolribexRepositorio.db", true));
		});
	}

	/// <summary>
	/// Registers nine Lite repositories as singletons: one for Pessoa and eight variants of the
	/// vehicle repository.
	/// </summary>
	private static IEnumerable<ContainerRegistration> GetRegistrationsLite()
	{
		yield return CreateSingleton<RepositorioPessoaLite>();
		yield return CreateSingleton<RepositorioVeiculoLite>();
		yield return CreateSingleton<RepositorioVeiculoLiteSolribex>();
		yield return CreateSingleton<RepositorioVeiculoLiteJson>();
		yield return CreateSingleton<RepositorioVeiculoLiteMemory>();
		yield return CreateSingleton<RepositorioVeiculoLitePack>();
		yield return CreateSingleton<RepositorioVeiculoLitePackTypeless>();
		yield return CreateSingleton<RepositorioVeiculoLiteProto>();
		yield return CreateSingleton<RepositorioVeiculoLiteProtoSolribex>();
	}

	/// <summary>
	/// The path comes from the platform-based factory resolved from the container, so this only
	/// works inside a factory lambda that has the container. With apagar false it only ensures the
	/// folder and returns the path.
	/// </summary>
	private static string CheckDirectory(Container container, string file, bool apagar)
	{
		var factory = container.Resolve<EnvironmentBasedSqliteFilePathFactory>();
		// ApplicationData is the base folder the factory combines with the file name.
		var result = factory.Create(file, GetFolderPath(SpecialFolder.ApplicationData));
		// Verifica se o diretorio existe
		if (!Directory.Exists(result.BaseDirectory)) Directory.CreateDirectory(result.BaseDirectory);
		if (apagar)
		{
			var f = result.FullPath;
			if (File.Exists(f)) File.Delete(f);
			// For a path ending in SolribexRepositorio.db, the three replacements give
			// SolribexRepositorio-log.db, SolribexRepositorio.db-shm and
			// SolribexRepositorio.db-wal. The last two are SQLite's shared-memory and write-ahead
			// log files.
			f = result.FullPath.Replace(".db", "-log.db", StringComparison.InvariantCulture);
			if (File.Exists(f)) File.Delete(f);
			f = result.FullPath.Replace(".db", ".db-shm", StringComparison.InvariantCulture);
			if (File.Exists(f)) File.Delete(f);
			f = result.FullPath.Replace(".db", ".db-wal", StringComparison.InvariantCulture);
			if (File.Exists(f)) File.Delete(f);
		}

		// The same full path is returned whether or not anything was deleted.
		return result.FullPath;
	}
}
