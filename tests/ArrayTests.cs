/*
 * Checks the eight values a converted Main stores in N.P.r, read from one- and two-dimensional
 * arrays.
 */
using Xunit;

namespace Converter.Tests
{
	public class ArrayTests
	{
		[Fact]
		public void ArraysAndMainArgument()
		{
			// a[2] += 5 starts from the default 0, and the final 1 needs Main to receive a
			// non-null args.
			Assert.Equal("4,8,5,7,1,3,8,1", Cs2js.Results(8, @"
namespace N {
	public class P {
		public static int[] r;
		public static void Main(string[] args) {
			int[] a = new int[3];
			a[0] = 4;
			a[1] = a[0] * 2;
			a[2] += 5;
			int[,] g = new int[2, 3];
			g[1, 2] = 7;
			g[0, 1] = 1;
			g[1, 0] = 3;
			int[] init = new[] { 9, 8 };
			r = new int[] { a[0], a[1], a[2], g[1, 2], g[0, 1], g[1, 0], init[1], args != null ? 1 : 0 };
		}
	}
}"));
		}
	}
}
