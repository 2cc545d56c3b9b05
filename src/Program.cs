/*
 * Turns C# source files into one JavaScript file: every argument but the last is parsed into one
 * shared compilation, and the last names the output. The first static method named Main found
 * becomes the entry point. A CodeAnalyzer generates code for each tree and writes it out, followed
 * by the embedded runtime.js and a final line that calls Main through its type's static holder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ICSharpCode.NRefactory;
using ICSharpCode.NRefactory.CSharp;
using ICSharpCode.NRefactory.CSharp.Resolver;
using ICSharpCode.NRefactory.CSharp.TypeSystem;
using ICSharpCode.NRefactory.TypeSystem;
using System.Reflection;
using ICSharpCode.NRefactory.Semantics;

namespace Converter
{
	class Program
	{
		public static int Main(string[] args)
		{
			// With fewer than two arguments there is no input and output pair; "-h" in any letter
			// case or "-?" exits with 0 after the usage text, and anything else exits with 1.
			if (args.Length < 2)
			{
				var version = Assembly.GetEntryAssembly().GetName().Version;
				Console.WriteLine("{0} v{1}.{2}\n{3}\n", 
					(Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false)[0] as AssemblyDescriptionAttribute).Description,
					version.Major,
					version.Minor,
					(Assembly.GetEntryAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false)[0] as AssemblyCopyrightAttribute).Copyright
				);
				Console.WriteLine("Usage:");
				Console.WriteLine("cs2js input.cs <input2.cs> <...> output.js");
				Console.WriteLine();
				if (args.Length > 0)
				{
					if (args[0].ToLower() == "-h" || args[0] == "-?")
					{
						return 0;
					}
				}
				
				return 1;
			}


			var parser = new CSharpParser();
			var projectContent = new CSharpProjectContent();

			var parsed = new List<SyntaxTree>(args.Length - 1);

			for (int i = 0; i < args.Length-1; i++)
			{
				var result = parser.Parse(File.ReadAllText(args[i]), args[i]);
				// Each file's type system is merged into a new project content, so the compilation
				// sees the types from all files.
				projectContent = projectContent.UpdateProjectContent(null, result.ToTypeSystem()) as CSharpProjectContent;
				parsed.Add(result);
			}

			var compilation = projectContent.CreateCompilation();
			MethodDeclaration mainMethod = null;
			SyntaxTree mainCompilationUnit = null;
			CSharpUnresolvedFile mainCsFile = null;
			// Trees are searched in argument order, and the first match wins.
			foreach (var compilationUnit in parsed)
			{
				var method = SearchForMain(compilationUnit);
				if (method != null)
				{
					mainMethod = method;
					mainCompilationUnit = compilationUnit;
					mainCsFile = projectContent.GetFile(mainCompilationUnit.FileName) as CSharpUnresolvedFile;
					break;
				}
			}

			// FileMode.Create truncates an existing output file.
			using (var file = File.Open(args[args.Length - 1], FileMode.Create))
			{
				using (var outputFile = new StreamWriter(file))
				{
					var analyzer = new CodeAnalyzer(compilation);
					foreach (var compilationUnit in parsed)
					{
						analyzer.MakeCode(compilationUnit, projectContent.GetFile(compilationUnit.FileName) as CSharpUnresolvedFile);
					}
					analyzer.Write(outputFile);
					// The runtime comes after the class code, whose "var System" would replace it.
					using (var runtime = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("runtime.js")))
					{
						outputFile.Write(runtime.ReadToEnd());
					}
					
					if (mainMethod == null)
					{
						PrintError("warning: No entry point found!");
					}
					else
					{
						// Resolving the declaration yields the member whose namespace, declaring
						// type and generated name must match what the analyzer emitted.
						var method = new CSharpAstResolver(compilation, mainCompilationUnit, mainCsFile).Resolve(mainMethod) as MemberResolveResult;

						outputFile.WriteLine();

						// Builds the call as the safe namespace name, then ".__static__", then the
						// safe type name, then "." and the member name.
						outputFile.Write(CodeAnalyzer.GetSafeName(method.Member.Namespace));
						outputFile.Write(".__static__");
						outputFile.Write(CodeAnalyzer.GetSafeName(CodeAnalyzer.GetRealName(method.Member.DeclaringType)));
						outputFile.Write(".");
						outputFile.Write(analyzer.GetMemberName(method));
						outputFile.Write("(new System.Array(0, [0]));");
					}

					outputFile.Flush();
					file.Flush();
					return 0;
				}
			}

		}

		/// <summary>
		/// Writes "file(row,column): message" to standard output, for example "a.cs(3,7): warning".
		/// A negative row drops both numbers and gives "(): message".
		/// </summary>
		public static void PrintError(string error, string file = null, int row = -1, int column = -1)
		{
			if (file != null)
			{
				Console.Write(file);
			}
			Console.Write('(');
			if (row >= 0)
			{
				Console.Write(row);
				if (column >= 0)
				{
					Console.Write(',');
					Console.Write(column);
				}
			}
			Console.Write("): ");
			Console.WriteLine(error);
		}

		/// <summary>
		/// Depth-first search in child order for a static method named Main with any parameters.
		/// Method declarations that don't match are not searched inside.
		/// </summary>
		public static MethodDeclaration SearchForMain(AstNode node)
		{
			foreach (var child in node.Children)
			{
				if (child is MethodDeclaration)
				{
					var method = child as MethodDeclaration;
					if (method.Name == "Main" && (method.Modifiers & Modifiers.Static) > 0)
					{
						return method;
					}
				}
				else
				{
					var method = SearchForMain(child);
					if (method != null)
					{
						return method;
					}
				}
			}

			return null;
		}
	}
}
