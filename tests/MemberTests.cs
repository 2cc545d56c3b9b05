/*
 * Checks properties, events and indexers in converted code, reading each outcome back through
 * N.P.r after Main ran in node.
 */
using Xunit;

namespace Converter.Tests
{
	public class MemberTests
	{
		[Fact]
		public void Properties()
		{
			// The local size must stay apart from the private field size. It takes 4 + 3 = 7, then
			// Doubled raises Size to 8 and returns 16. Box.Made becomes 2 + 5 = 7 before Label
			// copies it.
			Assert.Equal("7,16,7,5", Cs2js.Results(4, @"
namespace N {
	public class Box {
		public int Label { get; set; }
		public static int Made { get; set; }
		public class Inner { public static int Deep { get; set; } }
		private int size;
		public int Size { get { return size; } set { size = value; } }
		public int Doubled() { Size += 1; return Size * 2; }
	}
	public class P {
		public static int[] r;
		public static void Main(string[] args) {
			Box b = new Box();
			b.Size = 4;
			b.Size += 3;
			int size = 0;
			size = b.Size;
			Box.Made = 2;
			Box.Made += 5;
			b.Label = Box.Made;
			Box.Inner.Deep = 5;
			r = new int[] { size, b.Doubled(), b.Label, Box.Inner.Deep };
		}
	}
}"));
		}

		[Fact]
		public void EventsWithADelegateOutsideTheClass()
		{
			// Removing Times before adding it changes nothing, and removing it again leaves seen
			// at 3 from Add alone. Gate's custom accessors only count, ending at 2 - 1 = 1.
			// Removing b.Take succeeds although it is a freshly made delegate, so Move(3) and
			// Move(4) give a.sum 7 and Tally.all 7, and b.sum is 3 + 10 = 13.
			Assert.Equal("3,6,1,7,13,7", Cs2js.Results(6, @"
namespace N {
	public delegate void Changed(int value);
	public class Meter {
		public event Changed Moved;
		public static event Changed Reset, Restart;
		public void Move(int v) { Moved(v); }
		public static void Clear(int v) { Reset(v); Restart(v); }
	}
	public class Gate {
		private int count;
		public event Changed Knocked { add { count = count + 1; } remove { count = count - 1; } }
		public int Count() { return count; }
	}
	public class Tally {
		public int sum;
		public static int all;
		public Tally(Meter m) { m.Moved += Take; m.Moved += Count; }
		public static void Count(int v) { all = all + v; }
		public void Take(int v) { sum = sum + v; }
	}
	public class P {
		public static int[] r;
		public static int seen;
		public static int resets;
		public static void Add(int v) { seen = seen + v; }
		public static void Times(int v) { seen = seen + v * 1000; }
		public static void OnReset(int v) { resets = resets + v; }
		public static void Main(string[] args) {
			Meter m = new Meter();
			m.Moved += Add;
			m.Moved -= Times;
			m.Moved += Times;
			m.Moved -= Times;
			m.Move(3);
			Meter.Restart += OnReset;
			Meter.Clear(6);
			Gate g = new Gate();
			g.Knocked += Add;
			g.Knocked += Times;
			g.Knocked -= Add;
			Meter n = new Meter();
			Tally a = new Tally(n), b = new Tally(new Meter());
			n.Moved += b.Take;
			n.Move(3);
			n.Moved -= b.Take;
			n.Move(4);
			Changed take = b.Take;
			take(10);
			r = new int[] { seen, resets, g.Count(), a.sum, b.sum, Tally.all };
		}
	}
}"));
		}

		[Fact]
		public void IndexersAfterAStaticMember()
		{
			// The setter stores ten times the value: t[1] = 2 stores 20, t[2] = 20 + 1 stores 210,
			// and t[1] += 4 reads 20 and stores 240. That makes t[2] / 7 equal 30 and Twice(2)
			// equal 420.
			Assert.Equal("240,30,420", Cs2js.Results(3, @"
namespace N {
	public class Table {
		private int[] cells = new int[4];
		public static int made;
		public int this[int i] { get { return cells[i]; } set { cells[i] = value * 10; } }
		public int Twice(int i) { return this[i] * 2; }
	}
	public class P {
		public static int[] r;
		public static void Main(string[] args) {
			Table t = new Table();
			t[1] = 2;
			t[2] = t[1] + 1;
			t[1] += 4;
			r = new int[] { t[1], t[2] / 7, t.Twice(2) };
		}
	}
}"));
		}
	}
}
