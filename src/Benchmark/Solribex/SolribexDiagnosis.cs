using System.Runtime.CompilerServices;
using Solribex.Framework.Infraestrutura.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.DependencyInversion;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Infraestrutura.Solribex.MapeamentoVeiculo;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoPessoa;
using Solribex.Infraestrutura.APPBenchmark.Modelo.AgregadoVeiculoTeste;
using Solribex.Framework.Aplicacao;
using Solribex.Framework.Modelo;
using BenchmarkDotNet.Attributes;
using Microsoft.Data.Sqlite;
using System.Data.Common;
using Dapper;

namespace Solribex.Infraestrutura.APPBenchmark.Benchmark.Solribex;

/// <summary>
/// Diagnóstico de I/O PATTERNS no Solribex
/// 
/// Objetivo: Descobrir se Solribex perde em throughput porque:
/// 1. Abre/fecha arquivo repetidamente (open/seek/close/flush por elemento)
/// 2. Múltiplas syscalls por operação lógica
/// 3. Sem buffering eficiente
/// 4. Metadata desnecessária no value store
/// 5. Sem append puro / Sem locality da escrita
/// 
/// Metodologia:
/// - Isolar as chamadas FileStream crus
/// - Sem abstração de repositório
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Solribex", "Sweep", "Fase22")]
public class SolribexIOPatterns : BenchmarkBase
{
    private string testFilePath = null!;
    private byte[] testData = null!;

    [Params(4096, 65536, 1048576)] // 4KB, 64KB, 1MB
    public int DataSize { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        testFilePath = Path.Combine(Path.GetTempPath(), $"solribex_io_{Guid.NewGuid():N}.bin");
        testData = new byte[DataSize];
        new Random(42).NextBytes(testData);
    }

    [GlobalCleanup]
    public void Cleanup()
    {
        if (File.Exists(testFilePath))
            File.Delete(testFilePath);
    }

    [IterationSetup]
    public void IterationSetup()
    {
        if (File.Exists(testFilePath))
            File.Delete(testFilePath);
    }

    /// <summary>
    /// Padrão ISOLADO: FileStream direto com flush organizado.
    /// </summary>
    [Benchmark(Baseline = true)]
    public int FileStreamWrite()
    {
        using (var fs = new FileStream(testFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096))
        {
            fs.Write(testData, 0, testData.Length);
            fs.Flush(
#if NET8_0_OR_GREATER
                true
#endif
            );
            return testData.Length;
        }
    }

    /// <summary>
    /// FileStream sem flush (buffered)
    /// </summary>
    [Benchmark]
    public int FileStreamNoFsync()
    {
        using (var fs = new FileStream(testFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096))
        {
            fs.Write(testData, 0, testData.Length);
            // SEM flush(true) - dados ficam em buffer
            return testData.Length;
        }
    }

    /// <summary>
    /// FileStream com MemoryMappedFile (zero-copy)
    /// </summary>
    [Benchmark]
    public int MemoryMappedWrite()
    {
        using (var mmf = System.IO.MemoryMappedFiles.MemoryMappedFile.CreateFromFile(
            testFilePath,
            FileMode.Create,
            null,
            DataSize))
        using (var accessor = mmf.CreateViewAccessor(0, DataSize))
        {
            accessor.WriteArray(0, testData, 0, testData.Length);
            return testData.Length;
        }
    }

    /// <summary>
    /// FileStream com leitura sequencial
    /// </summary>
    [Benchmark]
    public int FileStreamRead()
    {
        File.WriteAllBytes(testFilePath, testData);

        using (var fs = new FileStream(testFilePath, FileMode.Open, FileAccess.Read))
        {
            var buffer = new byte[DataSize];
            return fs.Read(buffer, 0, buffer.Length);
        }
    }
}

/// <summary>
/// Transaction PATTERNS - Como as syscalls se agrupam
/// 
/// Compara padrões de transação:
/// 1. Per-row flush (ruim)
/// 2. Batch with single flush (bom)
/// </summary>
[Config(typeof(BenchmarkConfig))]
[BenchmarkCategory("Solribex", "Sweep", "Fase22")]
public class SolribexTransactionPatterns : BenchmarkBase
{
    private string testFilePath = null!;
    private List<PessoaBanco> pessoas = null!;

    [Params(200)]
    public int Lenght { get; set; }

    [GlobalSetup]
    public void Setup()
    {
        testFilePath = Path.Combine(Path.GetTempPath(), $"solribex_tx_{Guid.NewGuid():N}.bin");
        pessoas = new List<PessoaBanco>(Lenght);

        for (int i = 0; i < Lenght; i++)
        {
            pessoas.Add(new PessoaBanco
            {
                Id = i,
                Nome = $"Pessoa {i}",
                Email = $"email_{i}@x.com",
                Idade = i,
                Estado = "SP"
            });
        }
    }

    [IterationSetup]
    public void IterationSetup()
    {
        if (File.Exists(testFilePath))
            File.Delete(testFilePath);
    }

    [GlobalCleanup]
    public void Cleanup()
    {
        if (File.Exists(testFilePath))
            File.Delete(testFilePath);
    }

    /// <summary>
    /// Escrita por linha sem flush (sem batch)
    /// </summary>
    [Benchmark(Baseline = true)]
    public int WritePerRowNoFlush()
    {
        using (var fs = new FileStream(testFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096))
        {
            foreach (var p in pessoas)
            {
                // BinaryWriter sem Flush por linha (bom aspecto)
                using (var bw = new BinaryWriter(fs, System.Text.Encoding.UTF8, leaveOpen: true))
                {
                    bw.Write(p.Id);
                    bw.Write(p.Nome ?? "");
                    bw.Write(p.Email ?? "");
                    bw.Write(p.Idade);
                    bw.Write(p.Estado ?? "");
                }
            }
            return (int)fs.Length;
        }
    }

    /// <summary>
    /// Padrão MAU: Flush em cada BinaryWriter (simula erros comuns)
    /// </summary>
    [Benchmark]
    public int WritePerRowWithFlush()
    {
        using (var fs = new FileStream(testFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096))
        {
            foreach (var p in pessoas)
            {
                using (var bw = new BinaryWriter(fs, System.Text.Encoding.UTF8, leaveOpen: true))
                {
                    bw.Write(p.Id);
                    bw.Write(p.Nome ?? "");
                    bw.Write(p.Email ?? "");
                    bw.Write(p.Idade);
                    bw.Write(p.Estado ?? "");
#pragma warning disable CA2002 // Intencional: este benchmark mede o custo de um Flush por registro dentro do loop
                    fs.Flush(
#if NET8_0_OR_GREATER
                        true
#endif
                    );
#pragma warning restore CA2002
                }
            }
            return (int)fs.Length;
        }
    }

    /// <summary>
    /// Padrão BOM: Batch write com UM flush
    /// </summary>
    [Benchmark]
    public int WriteBatch()
    {
        using (var fs = new FileStream(testFilePath, FileMode.Create, FileAccess.Write, FileShare.None, 4096))
        {
            using (var bw = new BinaryWriter(fs, System.Text.Encoding.UTF8, leaveOpen: true))
            {
                foreach (var p in pessoas)
                {
                    bw.Write(p.Id);
                    bw.Write(p.Nome ?? "");
                    bw.Write(p.Email ?? "");
                    bw.Write(p.Idade);
                    bw.Write(p.Estado ?? "");
                }
                fs.Flush(
#if NET8_0_OR_GREATER
                    true
#endif
                );
                return (int)fs.Length;
            }
        }
    }
}
