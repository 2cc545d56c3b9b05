/*
 * Checks member access, calls, events, delegates and increments on values that are themselves
 * results of calls, indexing or member reads. All three tests share one Box source inside their
 * namespace N.
 */
using Xunit;

namespace Converter.Tests
{
	public class ChainTests
	{
		/// <summary>
		/// Each test places Box right after "namespace N {", so Box, Op and Pulse resolve inside N.
		/// </summary>
		const string Box = @"
	public delegate int Op(int v);
	public delegate void Pulse(int v);
	public class Box {
		public int size;
		public Box inner;
		public int[] marks = new int[] { 1, 2 };
		public Box Inner { get { return inner; } set { inner = value; } }
		public int Size { get { return size; } set { size = value; } }
		public event Pulse Pinged;
		public Box(int s) { size = s; }
		public int Twice() { return size * 2; }
		public int this[int i] { get { return marks[i]; } set { marks[i] = value; } }
		public void Ping(int v) { Pinged(v); }
	}";

		[Fact]
		public void MembersOnComputedValues()
		{
			// pings is 7 because Count is the only handler and Ping(7) adds 7 to 0; jag[1][0] is 5
			// * 3 = 15, and boxes[0].marks[1] reads back the 3 written through the chain.
			Assert.Equal("6,14,16,2,3,6,5,8,5,15,6,7,3", Cs2js.Results(13, "namespace N {" + Box + @"
	public class P {
		public static int[] r;
		public static int pings;
		public static Box Make(int s) { return new Box(s); }
		public static void Count(int v) { pings = pings + v; }
		public static void Main(string[] args) {
			Box b = new Box(1);
			b.Inner = new Box(2);
			b.inner.inner = new Box(3);
			Box[] boxes = new Box[] { new Box(4), new Box(5) };
			int[][] jag = new int[2][];
			jag[1] = new int[] { 5, 6 };
			jag[1][0] *= 3;
			boxes[1].Pinged += Count;
			boxes[1].Ping(7);
			boxes[0].marks[1] = 3;
			r = new int[] { Make(6).size, Make(7).Twice(), new Box(8).Twice(), b.Inner.Size, b.inner.inner.size, b.Inner.Inner.Twice(), boxes[1].size, boxes[0].Twice(), boxes[1].Size, jag[1][0], jag[1][1], pings, boxes[0].marks[1] };
		}
	}
}"));
		}

		[Fact]
		public void DelegatesInALocalAndAParameter()
		{
			// A method group stored in a local gives Inc(4) = 5, and passed as an Op parameter
			// gives Apply(Inc, 9) = 10.
			Assert.Equal("5,10", Cs2js.Results(2, "namespace N {" + Box + @"
	public class P {
		public static int[] r;
		public static int Inc(int v) { return v + 1; }
		public static int Apply(Op f, int v) { return f(v); }
		public static void Main(string[] args) {
			Op local = Inc;
			r = new int[] { local(4), Apply(Inc, 9) };
		}
	}
}"));
		}

		[Fact]
		public void IncrementAndDecrementThroughSetters()
		{
			// Size goes 1, 2, 3, 2 through the property and b[0] goes 1, 2, 3, 2 through the
			// indexer, so each ++ and -- must read, then write, through the accessors.
			Assert.Equal("2,3,2,1", Cs2js.Results(4, "namespace N {" + Box + @"
	public class P {
		public static int[] r;
		public static void Main(string[] args) {
			Box b = new Box(1);
			b.Size++;
			b.Size++;
			--b.Size;
			b.marks[1]++;
			b[0]++;
			++b[0];
			b[0]--;
			int[] a = new int[] { 2 };
			a[0]--;
			r = new int[] { b.Size, b.marks[1], b[0], a[0] };
		}
	}
}"));
		}
	}
}
