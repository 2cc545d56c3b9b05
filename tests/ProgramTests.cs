/*
 * Checks the converter as a command: its exit codes and banner, a warning for input without Main,
 * and merging two inputs into one output.
 */
using Xunit;

namespace Converter.Tests
{
	public class ProgramTests
	{
		[Fact]
		public void BannerAndExitCodes()
		{
			var none = Cs2js.Run();
			Assert.Equal(1, none.ExitCode);
			Assert.StartsWith("C# to JavaScript converter v1.0\nCopyright", none.Output);
			Assert.Contains("cs2js input.cs <input2.cs> <...> output.js", none.Output);
			// A lone input with no output path fails with 1, while the help switches succeed with
			// 0.
			Assert.Equal(1, Cs2js.Run("in.cs").ExitCode);
			Assert.Equal(0, Cs2js.Run("-h").ExitCode);
			Assert.Equal(0, Cs2js.Run("-?").ExitCode);
		}

		[Fact]
		public void NoEntryPointIsAWarning()
		{
			var result = Cs2js.Convert("namespace N { public class A { public int x; } }");
			Assert.Contains("warning: No entry point found!", result.Output);
			Assert.Contains("A : function(", result.Js);
		}

		[Fact]
		public void TwoInputFilesMakeOneOutputAndMainIsCalled()
		{
			// The sources are written to in0.cs and in1.cs; r is Q.Two() * 4 = 8 only if both land
			// in one output and Main runs.
			Assert.Equal("8", Cs2js.Eval("N.__static__P.r",
				"namespace N { public class P { public static int r; public static void Main(string[] args) { r = Q.Two() * 4; } } }",
				"namespace N { public class Q { public static int Two() { return 2; } } }"));
		}
	}
}
