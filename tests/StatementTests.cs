/*
 * Checks that converted statements give C# results, and that an unsupported statement is reported
 * with file, line and column while conversion goes on.
 */
using Xunit;

namespace Converter.Tests
{
	public class StatementTests
	{
		[Fact]
		public void StatementsRunAsInCSharp()
		{
			// Loop(3) breaks at c = 3, then the do loop adds 10 until 33. Guard adds 100 in
			// finally to 1 or 2. Pairs counts 2 loop passes plus 5. Again(4) returns 4 only if
			// both rethrows keep the Fail with its code.
			Assert.Equal("-1,0,1,12,33,12,30,-9,101,102,7,2,4", Cs2js.Results(13, @"
namespace N {
	public class Fail : System.Exception { public int code; }
	public class P {
		public static int[] r;
		public static int Classify(int n) { if(n < 0) { return -1; } else if(n == 0) return 0; else { } return 1; }
		public static int Sum(int n) {
			int t = 0;
			for(int i = 1; i <= n; i++) { if(i == 3) continue; t += i; }
			return t;
		}
		public static int Loop(int n) {
			int c = 0, d = 1;
			while(true) { c++; if(c >= n) break; }
			do c += 10 * d; while(c < 25);
			return c;
		}
		public static int Pick(int n) {
			switch(n) {
				case 1: case 2: return 12;
				case 3: { int x = 30; return x; }
				default: return -9;
			}
		}
		public static int Guard(int n) {
			int r = 0;
			try { if(n > 2) { throw new Fail(); } r = 1; } catch(Fail f) { r = 2; } finally { r += 100; }
			return r;
		}
		public static int Pairs() {
			int a, b, s = 0;
			for(a = 0, b = 4; a < b; a++, b--) s++;
			for(;;) { ; break; }
			try { throw new Fail(); } catch { s += 5; }
			return s;
		}
		public static int Rethrow(int n) {
			try { throw new Fail(); } catch(Fail f) { f.code = n; throw; }
		}
		public static int Again(int n) {
			try {
				try { return Rethrow(n); } catch { throw; }
			} catch(Fail e) { return e.code; } catch(System.Exception e) { return -1; }
		}
		public static void Nothing() { return; }
		public static void Main(string[] args) {
			Nothing();
			r = new int[] { Classify(-5), Classify(0), Classify(7), Sum(5), Loop(3), Pick(2), Pick(3), Pick(8), Guard(1), Guard(5), Pairs(), 2, Again(4) };
		}
	}
}"));
		}

		[Fact]
		public void UnsupportedStatementIsAnErrorLineAndConversionGoesOn()
		{
			var result = Cs2js.Convert("namespace N {\n\tpublic class A {\n\t\tpublic int t;\n\t\tpublic void W(int[] items) {\n\t\t\tforeach(int i in items) { t += i; }\n\t\t\tt = 1;\n\t\t\ttry { } catch(System.Exception e) { } catch { }\n\t\t}\n\t\tpublic abstract void X();\n\t}\n}");
			Assert.Contains("in0.cs(5,4): error: Unsupported statement: ForeachStatement", result.Output);
			Assert.Contains("in0.cs(7,42): error: Unsupported statement: CatchClause", result.Output);
			// The skipped foreach leaves a comment in the output, the next statement still
			// converts, and the abstract X still gets an empty function.
			Assert.Contains("/*ForeachStatement*/", result.Js);
			Assert.Contains("this.t = 1;", result.Js);
			Assert.Contains("this.X_1 = function() {};", result.Js);
		}
	}
}
