/*
 * Captures console output while Program.Main runs with list-flat arguments, restoring the original
 * writer in finally even if Main throws, and expects SelectLite among the printed benchmark names.
 */
using Solribex.Infraestrutura.APPBenchmark;

namespace APPBenchmark.Tests;

public class ProgramTests
{
    [Fact]
    public void ListFlatPrintsTheBenchmarksInTheBuild()
    {
        var output = new StringWriter();
        var original = Console.Out;
        Console.SetOut(output);
        try
        {
            Program.Main(["--list", "flat"]);
        }
        finally
        {
            Console.SetOut(original);
        }

        Assert.Contains("SelectLite", output.ToString());
    }
}
