/*
 * Runs two SolribexDiagnosis file jobs through Setup and one method. It compares the file on disk
 * with what the job meant to write, then checks that Cleanup deletes the file. Private fields such
 * as the file path are read through LiteJobTests.Field.
 */
using Solribex.Infraestrutura.APPBenchmark.Benchmark.Solribex;
using static APPBenchmark.Tests.Lite.LiteJobTests;

namespace APPBenchmark.Tests.Jobs;

/// <summary>
/// The SolribexDiagnosis file jobs: setup, one method, then the bytes on disk.
/// </summary>
public class SolribexDiagnosisTests
{
    [Fact]
    public void SolribexIOPatternsMapsTheDataIntoItsFile()
    {
        var job = new SolribexIOPatterns { DataSize = 4096 };
        job.Setup();
        // MemoryMappedWrite returns the number of bytes written, which equals DataSize.
        Assert.Equal(4096, job.MemoryMappedWrite());
        var path = Field<string>(job, "testFilePath");
        Assert.Equal(Field<byte[]>(job, "testData"), File.ReadAllBytes(path));
        job.Cleanup();
        Assert.False(File.Exists(path));
    }

    [Fact]
    public void SolribexTransactionPatternsWritesEveryRow()
    {
        var job = new SolribexTransactionPatterns { Lenght = 3 };
        job.Setup();
        job.IterationSetup();
        var tamanho = job.WritePerRowWithFlush();
        var path = Field<string>(job, "testFilePath");
        using (var r = new BinaryReader(File.OpenRead(path)))
        {
            Assert.Equal(tamanho, r.BaseStream.Length);
            // Three rows with ids 0, 1 and 2 have the same byte length while the ids stay
            // single-digit. Two thirds of the total length is therefore the start of the row with
            // id 2. For example, 150 bytes gives 50 per row and position 100.
            r.BaseStream.Position = tamanho / 3 * 2;
            // ReadString reads the length-prefixed strings BinaryWriter writes, in the field order
            // the job uses.
            Assert.Equal((2, "Pessoa 2", "email_2@x.com", 2, "SP"), (r.ReadInt32(), r.ReadString(), r.ReadString(), r.ReadInt32(), r.ReadString()));
        }
        job.Cleanup();
        Assert.False(File.Exists(path));
    }
}
