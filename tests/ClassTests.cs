/*
 * Checks how classes convert: fields with several declarators, overload and override choice,
 * default arguments, JavascriptName renames, constructor chains and nested classes. Most tests
 * read N.P.r through Cs2js.Results, and the others build their own JavaScript expression for
 * Cs2js.Eval.
 */
using Xunit;

namespace Converter.Tests
{
	public class ClassTests
	{
		[Fact]
		public void FieldsWithSeveralDeclarators()
		{
			// In "int sides, corners = 3" only corners is initialized, so sides and flat keep the
			// defaults 0 and false; made is kept + 1 = 3.
			Assert.Equal("0,3,0,3,7", Cs2js.Results(5, @"
namespace N {
	public class Shape {
		public int sides, corners = 3;
		public bool flat;
		public static int made, kept = 2;
		public const int most = 7;
	}
	public class P {
		public static int[] r;
		public static void Main(string[] args) {
			Shape s = new Shape();
			Shape.made = Shape.kept + 1;
			r = new int[] { s.sides, s.corners, s.flat ? 1 : 0, Shape.made, Shape.most };
		}
	}
}"));
		}

		[Fact]
		public void MethodsOverloadsOverridesDefaultsAndAliases()
		{
			// sh.Name() gives 1 because Square's Name hides rather than overrides. Add(5) takes
			// the default b = 7 for 12. sh.Scale(3) stays 3 since only the two-argument Scale is
			// overridden, and sh.Scale(3, 4) is (3 + 4) * 10 = 70. The tail reads the renamed
			// static next from N.__static__Api and the renamed instance half from new N.Api(0).
			Assert.Equal("9,9,4,1,5,12,11,2,3,70 2,4", Cs2js.Eval(Cs2js.Elements(10) + " + ' ' + N.__static__Api.next(1) + ',' + new N.Api(0).half(8)", @"
namespace N {
	public class Shape {
		public virtual int Area() { return 0; }
		public int Name() { return 1; }
		public virtual int Scale(int a) { return a; }
		public virtual int Scale(int a, int b) { return a + b; }
	}
	public class Square : Shape {
		public int side;
		public Square(int s) { side = s; }
		public override int Area() { return side * side; }
		public new int Name() { return 4; }
		public override int Scale(int a, int b) { return base.Scale(a, b) * 10; }
	}
	public class Api {
		[JavascriptName(""next"")]
		public static int Next(int a) { return a + 1; }
		[JavascriptName(""half"")]
		public int Half(int a) { return a / 2; }
		public static int Add(int a, int b = 7) { return a + b; }
		public static int Add(int a, int b, int c) { return a + b + c; }
	}
	public class P {
		public static int[] r;
		public static void Main(string[] args) {
			Square sq = new Square(3);
			Shape sh = sq;
			r = new int[] { sq.Area(), sh.Area(), sq.Name(), sh.Name(), Api.Add(2, 3), Api.Add(5), Api.Add(1, 4, 6), Api.Next(1), sh.Scale(3), sh.Scale(3, 4) };
		}
	}
}"));
		}

		[Fact]
		public void ConstructorsAndBaseConstructors()
		{
			// Child(5) chains through this(5, 1) to base(6), so v is 6 and w is 5. Two Late
			// objects make shared 2, so l.Both() - 10 is 20 + 4 - 10 = 14. Alarm gets start 3 from
			// Clock's parameterless constructor, and Counted.made is 1 + 10 = 11.
			Assert.Equal("1,2,1,9,4,2,14,6,5,3,8,11", Cs2js.Results(12, @"
namespace N {
	public class Base {
		public int v;
		public Base() { v = 1; }
		public Base(int x) { v = x; }
	}
	public class Child : Base {
		public int w;
		public Child() { w = 2; }
		public Child(int a, int b) : base(a + b) { w = a; }
		public Child(int a) : this(a, 1) { }
	}
	public class Clock {
		public int start;
		static Clock() { }
		public Clock() { start = 3; }
		public Clock(int s) { start = s; }
	}
	public class Alarm : Clock { }
	public class Plain : Base {
		public int z = 9;
	}
	public class Late {
		public int mine;
		public static int shared;
		public Late() { mine = 4; shared = shared + 1; }
		public static int Bump() { return shared * 10; }
		public int Both() { return Bump() + mine; }
	}
	public class Counter {
		public static int made;
		public static void Made() { made = made + 1; }
	}
	public class Counted : Counter {
		public Counted() { Made(); made = made + 10; }
	}
	public class P {
		public static int[] r;
		public static void Main(string[] args) {
			Child c = new Child();
			Plain p = new Plain();
			Late l = new Late();
			Late k = new Late();
			Child d = new Child(5);
			Counted counted = new Counted();
			r = new int[] { c.v, c.w, p.v, p.z, l.mine, Late.shared, l.Both() - 10, d.v, d.w, new Alarm().start, new Clock(8).start, Counted.made };
		}
	}
}"));
		}

		[Fact]
		public void NestedClassesInNewIsAndMain()
		{
			// Main sits in the nested class Outer.P, whose statics are read as
			// N.__static__Outer_plus_P; r is the string Main builds, with 1 from the is test.
			Assert.Equal("1,5,1", Cs2js.Eval("N.__static__Outer_plus_P.r", @"
namespace N {
	public class Outer {
		public class Inner {
			public int n;
			public Inner() { n = 1; }
			public Inner(int k) { n = k; }
		}
		public class P {
			public static string r;
			public static void Main(string[] args) {
				Inner one = new Outer.Inner();
				Outer.Inner five = new Inner(5);
				object o = five;
				r = one.n + "","" + five.n + "","" + (o is Outer.Inner ? 1 : 0);
			}
		}
	}
}"));
		}
	}
}
