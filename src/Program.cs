namespace Solribex.Infraestrutura.APPBenchmark
{
    using BenchmarkDotNet.Running;

    /// <summary>
    /// The start: hands the command line to BenchmarkDotNet's switcher over this assembly.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args) => BenchmarkSwitcher.FromAssembly(typeof(Program).Assembly).Run(args);
    }
}
