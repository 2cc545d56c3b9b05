/*
 * Registry that creates namespaces and classes on first lookup by name and reuses them afterwards.
 * It also holds method name overrides. One prime generator is shared by every namespace, so each
 * class gets a distinct prime ClassId. Method and indexer ids come from one static counter shared
 * by all classes.
 */
using ICSharpCode.NRefactory.TypeSystem;
using ICSharpCode.NRefactory.TypeSystem.Implementation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Converter
{
	public class CodeStructure
	{
		public class Class
		{
			public Namespace Namespace;
			public string Name;
			public Class BaseType;
			/// <summary>
			/// Generated instance code and static code are buffered in memory separately, so they
			/// can be written out later.
			/// </summary>
			public readonly StreamWriter Code = new StreamWriter(new MemoryStream());
			public readonly StreamWriter StaticCode = new StreamWriter(new MemoryStream());

			public int ClassId;
			/// <summary>
			/// A class's ClassId times its bases' ids: a base with id 2 and a derived class with id
			/// 5 give 10, and 10 % 2 == 0 shows the inheritance, while 10 % 3 != 0 rules out a
			/// class with id 3.
			/// </summary>
			public int DerivedClassId { get { return ClassId * (BaseType == null ? 1 : BaseType.DerivedClassId); } }
			/// <summary>
			/// Static, so method and indexer ids are unique across all classes, not per class.
			/// </summary>
			static int nextId = 0;

			public bool FirstAccess = true;
			public readonly Dictionary<IMethod, int> MethodIds = new Dictionary<IMethod, int>();
			public readonly Dictionary<DefaultResolvedProperty, int> IndexerIds = new Dictionary<DefaultResolvedProperty, int>();
			public readonly List<IMethod> Constructors = new List<IMethod>();
			public readonly Dictionary<string, IVariable[]> Delegates = new Dictionary<string, IVariable[]>();

			public bool TryGetMethodId(IMethod method, out int id)
			{
				if (MethodIds.TryGetValue(method, out id))
				{
					return true;
				}

				// A method of a constructed generic is looked up under its generic definition,
				// read from a private field by reflection; no id is assigned here.
				if (method is SpecializedMethod)
				{
					var field = typeof(SpecializedMethod).GetField("methodDefinition", BindingFlags.Instance | BindingFlags.NonPublic);
					var innerMethod = field.GetValue(method) as IMethod;
					return MethodIds.TryGetValue(innerMethod, out id);
				}

				return false;
			}

			public int this[IMethod method]
			{
				get
				{
					int id;
					// Unlike TryGetMethodId, an unknown method is given the next shared id and
					// stored.
					if (!MethodIds.TryGetValue(method, out id))
					{
						id = nextId++;
						MethodIds.Add(method, id);
					}
					return id;
				}
			}

			public int this[DefaultResolvedProperty indexer]
			{
				get
				{
					int id;
					if (!IndexerIds.TryGetValue(indexer, out id))
					{
						id = nextId++;
						IndexerIds.Add(indexer, id);
					}
					return id;
				}
			}
		}

		public class Namespace
		{
			internal PrimesGenerator prime;
			public string Name;
			public readonly Dictionary<string, Class> Classes = new Dictionary<string, Class>();

			public Class this[string name]
			{
				get
				{
					Class c;
					if (!Classes.TryGetValue(name, out c))
					{
						c = new Class();
						c.Namespace = this;
						c.ClassId = prime.Next;
						c.Name = name;
						Classes.Add(name, c);
					}
					return c;
				}
			}
		}

		private readonly PrimesGenerator prime = new PrimesGenerator();
		public readonly Dictionary<IMethod, string> NameOverrides = new Dictionary<IMethod, string>();
		public readonly Dictionary<string, Namespace> Namespaces = new Dictionary<string, Namespace>();

		public string this[IMethod method, string name = null]
		{
			get
			{
				string res;
				// Without an override, the caller's fallback name comes back, which is null by
				// default.
				if (NameOverrides.TryGetValue(method, out res))
				{
					return res;
				}
				return name;
			}
			set
			{
				NameOverrides[method] = value;
			}
		}

		public Namespace this[string name]
		{
			get
			{
				Namespace c;
				if (!Namespaces.TryGetValue(name, out c))
				{
					c = new Namespace();
					// Every namespace reuses this generator, so class ids never repeat between
					// namespaces.
					c.prime = this.prime;
					c.Name = name;
					Namespaces.Add(name, c);
				}
				return c;
			}
		}
	}


	public class PrimesGenerator
	{
		public LinkedList<int> previousPrimes = new LinkedList<int>();

		public int Next
		{
			get
			{
				// 2 and 3 are seeded first, so that later candidates start odd and step by 2.
				if (previousPrimes.Count < 2)
				{
					if (previousPrimes.Count == 0)
					{
						return previousPrimes.AddLast(2).Value;
					}
					else
					{
						return previousPrimes.AddLast(3).Value;
					}
				}

				var number = previousPrimes.Last.Value + 2;

				while (true)
				{
					var isPrime = true;
					// Trial division stops once a stored prime's square exceeds the candidate:
					// after 2, 3, 5, 7 the candidate 9 passes 2, then 3*3 is not above 9 and 9 % 3
					// == 0, so 11 is tried next.
					foreach (var item in previousPrimes)
					{
						if (item * item > number)
						{
							break;
						}

						if (number % item == 0)
						{
							isPrime = false;
						}
					}

					if (isPrime)
					{
						return previousPrimes.AddLast(number).Value;
					}

					number += 2;
				}
			}
		}
	}
}
