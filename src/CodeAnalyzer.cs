/*
 * Translates C# syntax trees, resolved through NRefactory, into JavaScript text in two phases.
 * MakeCode walks each file's namespaces, types and members and writes JavaScript into per-class
 * buffers of the code structure: static and const members go into StaticCode as object-literal
 * entries, and instance members and constructors go into Code as statements. Write then joins
 * these buffers, one namespace at a time, into a variable holding a __static__ object and a
 * constructor function for each class. During the walk the makers share state through fields: the
 * current writer, namespace, class, nested-name path and static flag. Each maker swaps the writer
 * and puts the previous one back. All MakeCode calls come before Write, and both lock on the
 * compilation.
 */
using System;
using System.IO;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using ICSharpCode.NRefactory;
using ICSharpCode.NRefactory.Semantics;
using ICSharpCode.NRefactory.TypeSystem;
using ICSharpCode.NRefactory.TypeSystem.Implementation;
using ICSharpCode.NRefactory.CSharp;
using ICSharpCode.NRefactory.CSharp.Resolver;
using ICSharpCode.NRefactory.CSharp.TypeSystem;

namespace Converter {
	public partial class CodeAnalyzer {
		#region Fields
		/// <summary>
		/// The resolver is built from this compilation. Write and MakeCode also lock on it, so
		/// analyzers that share one compilation run their walks and writes one at a time.
		/// </summary>
		private ICompilation compilation;
		/// <summary>
		/// MakeCode sets this for the file being walked and clears it to null afterwards. The error
		/// reports in GetReference, GetMethod and GetMemberName check for null because they can
		/// also run from Write, outside a walk.
		/// </summary>
		private CSharpAstResolver resolver;
		/// <summary>
		/// Every maker and outputter writes to this writer. Makers point it at the current class's
		/// StaticCode or Code buffer, or at a scratch buffer, and put back the previous writer
		/// before returning, so nested calls write to the right place.
		/// </summary>
		private StreamWriter output;
		/// <summary>
		/// Gathers namespaces, classes, overload ids, constructor lists, delegates and
		/// JavascriptName aliases across all MakeCode calls; Write reads it at the end.
		/// </summary>
		private CodeStructure codeStructure;
		/// <summary>
		/// makeNamespace sets this and clears it again. GetReference compares a target's namespace
		/// with it to choose between this and a static object.
		/// </summary>
		private CodeStructure.Namespace currentNamespace;
		/// <summary>
		/// The class whose buffers receive output and whose FirstAccess flag, constructor list and
		/// overload table the makers use. makeType restores it after a nested type.
		/// </summary>
		private CodeStructure.Class currentClass;
		/// <summary>
		/// Chooses the shape of the output. When true, each namespace and its static parts are
		/// object literals with 'name : value' entries. When false, the namespace is a function
		/// called with new, and its members are assigned to this.
		/// </summary>
		private bool produceStaticCode = true;
		/// <summary>
		/// True while a static or const member is being written. GetReference reads it, so that
		/// inside static code a member is reached through the class's static object instead of
		/// this.
		/// </summary>
		private bool currentStaticOrConst = true;
		/// <summary>
		/// The '+'-joined path of the type being written within its namespace, such as
		/// 'Outer+Inner'. This has the same form that GetRealName returns for a resolved nested
		/// type, so both find the same class entry.
		/// </summary>
		private string nameStack = "";
		#endregion
		
		#region Constructors
		/// <summary>
		/// Only stores the compilation; the code structure fills up as MakeCode runs.
		/// </summary>
		public CodeAnalyzer(ICompilation compilation) {
			this.compilation = compilation;
			codeStructure = new CodeStructure();
		}
		#endregion
		
		#region Methods
		/// <summary>
		/// For each namespace, writes a variable. For each class in it, writes a
		/// '__static__&lt;class&gt;' member holding the class's static buffer, then a constructor
		/// function holding its instance buffer followed by a call to the right __constructor__
		/// function. Because the class buffers are closed here, Write runs once, after every
		/// MakeCode call.
		/// </summary>
		public void Write(StreamWriter output) {
			lock(compilation) {
				this.output = output;
				
				// The loop variables hide the currentNamespace and currentClass fields.
				// GetMemberName below still reads the currentClass field, which is null once
				// MakeCode has finished, so it finds constructor names by scanning every class's
				// table.
				foreach(KeyValuePair<string, CodeStructure.Namespace> currentNamespace in codeStructure.Namespaces) {
					if(produceStaticCode) {
						output.WriteLine("var " + GetSafeName(currentNamespace.Value.Name) + " = {");
					} else {
						output.WriteLine("var " + GetSafeName(currentNamespace.Value.Name) + " = new function() {");
					}
					
					// Stays true until the namespace has its first member; each member after that
					// is preceded by a comma.
					bool firstAccessStatic = true;
					
					foreach(KeyValuePair<string, CodeStructure.Class> currentClass in currentNamespace.Value.Classes) {
						// The writer is flushed before its MemoryStream is read, so text still in
						// the writer's buffer is included. After Close, ToArray still works, but
						// the class buffer takes no more writes.
						MemoryStream stream_static = currentClass.Value.StaticCode.BaseStream as MemoryStream; currentClass.Value.StaticCode.Flush(); stream_static.Flush(); stream_static.Close();
						byte[] data_static = stream_static.ToArray();
						// A class with no static members gets no __static__ member at all.
						if(data_static.Length > 0) {
							if(!firstAccessStatic) {
								output.WriteLine(",");
							} else {
								firstAccessStatic = false;
							}
							indent(1);
							if(produceStaticCode) {
								output.WriteLine("__static__" + GetSafeName(currentClass.Value.Name) + " : {");
							} else {
								output.WriteLine("this.__static__" + GetSafeName(currentClass.Value.Name) + " = new {");
							}
							// The writer's own buffer is flushed before raw bytes go to its base
							// stream; otherwise text written earlier through the writer would land
							// after them. The bytes are copied as they are, not re-encoded.
							output.Flush();
							output.BaseStream.Write(data_static, 0, data_static.Length);
							// The last static entry ends without a line break, so one is added
							// before the closing brace.
							if(produceStaticCode) {
								output.WriteLine();
							}
							indent(1);
							if(produceStaticCode) {
								output.Write("}");
							} else {
								output.WriteLine("};");
							}
						}
						
						MemoryStream stream_code = currentClass.Value.Code.BaseStream as MemoryStream; currentClass.Value.Code.Flush(); stream_code.Flush(); stream_code.Close();
						byte[] data_code = stream_code.ToArray();
						// The constructor function is emitted when there is instance code, when
						// there is no static code at all, and for a base class. That way a class
						// that is empty, holds only instance members or is derived from still gets
						// a JavaScript constructor.
						if(!(data_static.Length > 0) || data_code.Length > 0 || codeStructure.Namespaces.Values.Any(n => n.Classes.Values.Any(c => c.BaseType == currentClass.Value))) {
							if(!firstAccessStatic) {
								output.WriteLine(",");
							} else {
								firstAccessStatic = false;
							}
							indent(1);
							// A JSDoc annotation that names the class as the type of this inside
							// the function.
							output.WriteLine("/** @this {" + GetSafeName(currentClass.Value.Name) + "} */");
							indent(1);
							if(produceStaticCode) {
								output.Write(GetSafeName(currentClass.Value.Name));
								output.Write(" : function(");
							} else {
								output.Write("this.");
								output.Write(GetSafeName(currentClass.Value.Name));
								output.Write(" = new function(");
							}
							output.WriteLine(") {");
							indent(2);
							// The is operator tests 'x.__classid % id == 0', so this id has to be
							// a multiple of the id of every class that an instance should match.
							output.Write("this.__classid = ");
							output.Write(currentClass.Value.DerivedClassId);
							output.WriteLine(";");
							output.Flush();
							output.BaseStream.Write(data_code, 0, data_code.Length);
							// With one constructor, its function is called directly. arguments[0]
							// is the overload id that object creation passes first, so the
							// constructor's own parameters start at arguments[1]. For a
							// constructor (a, b) the call is
							// this.__constructor__<name>(arguments[1], arguments[2]).
							if(currentClass.Value.Constructors.Count == 1) {
								indent(2);
								output.Write("this.__constructor__");
								// With a null resolve result, GetMemberName works from the IMethod
								// alone. With overrides false, a constructor keeps its own id.
								output.Write(GetMemberName(null, currentClass.Value.Constructors[0], null, true));
								output.Write("(");
								bool firstArgument = true;
								for(int p = 0; p < currentClass.Value.Constructors[0].Parameters.Count; p++) {
									if(firstArgument) {
										firstArgument = false;
									} else {
										output.Write(", ");
									}
									output.Write("arguments[");
									output.Write(p + 1);
									output.Write("]");
								}
								output.Write(");");
								if(produceStaticCode) {
									output.WriteLine();
								}
							} else if(currentClass.Value.Constructors.Count > 1) {
								indent(2);
								output.WriteLine("switch(arguments[0]) {");
								foreach(IMethod method in currentClass.Value.Constructors) {
									// The id comes from the class's overload table, the same table
									// that object creation and base initializers read.
									int id = currentClass.Value[method];
									indent(2);
									// A call with no id, the implicit call of a derived class,
									// runs the parameterless instance constructor.
									if(method.Parameters.Count == 0 && !method.IsStatic) {
										output.WriteLine("default:");
										indent(2);
									}
									output.Write("case ");
									output.Write(id);
									output.WriteLine(":");
									indent(3);
									output.Write("this.__constructor__");
									output.Write(GetMemberName(null, method, null, true));
									output.Write("(");
									bool firstArgument = true;
									for(int p = 0; p < method.Parameters.Count; p++) {
										if(firstArgument) {
											firstArgument = false;
										} else {
											output.Write(", ");
										}
										output.Write("arguments[");
										output.Write(p + 1);
										output.Write("]");
									}
									output.WriteLine(");");
									indent(3);
									output.WriteLine("break;");
								}
								indent(2);
								output.Write("}");
								if(produceStaticCode) {
									output.WriteLine();
								}
							} else if(currentClass.Value.BaseType != null) {
								indent(2);
								output.Write("this.__proto__ = new ");
								output.Write(GetSafeName(currentClass.Value.BaseType.Namespace.Name));
								output.Write(".");
								output.Write(GetSafeName(currentClass.Value.BaseType.Name));
								output.Write("(");
								output.WriteLine(");");
							}
							indent(1);
							if(produceStaticCode) {
								output.Write("}");
							} else {
								output.WriteLine("};");
							}
						}
					}
					
					// Closes the namespace variable; the leading line break ends the last member,
					// which the literal form leaves without one.
					output.WriteLine("\n};");
				}
			}
		}
		/// <summary>
		/// Walks one parsed file with a resolver built for this tree and unresolved file, used by
		/// every maker until the walk ends. Only the tree's direct namespace declarations are
		/// visited, so a type written outside any namespace gives no output.
		/// </summary>
		public void MakeCode(SyntaxTree code, CSharpUnresolvedFile file) {
			lock(compilation) {
				resolver = new CSharpAstResolver(compilation, code, file);
				foreach(AstNode child in code.Children) {
					if(child is NamespaceDeclaration) {
						makeNamespace(child as NamespaceDeclaration);
					}
				}
				resolver = null;
			}
		}
		#region Makers Namespace
		private void makeNamespace(NamespaceDeclaration code, int level = 0) {
			// Every type in this declaration is filed under the declaration's full name, 'A.B' for
			// 'namespace A.B'. Only type declarations in its body are walked.
			currentNamespace = codeStructure[code.Name];
			foreach(AstNode child in code.Children) {
				if(child is TypeDeclaration) {
					makeType(child as TypeDeclaration, level + 1);
				}
			}
			currentNamespace = null;
		}
		#endregion
		#region Makers Types
		/// <summary>
		/// Writes a type's members into its class entry, keyed by nameStack, so a nested type gets
		/// its own entry such as 'Outer+Inner'. The base class is recorded first because
		/// constructor code and override names depend on it.
		/// </summary>
		private void makeType(TypeDeclaration code, int level = 0) {
			// Interfaces produce no code.
			if(code.ClassType == ClassType.Interface) {
				return;
			}
			string oldStack = nameStack;
			// For Inner nested in Outer, the path goes from 'Outer' to 'Outer+Inner'.
			nameStack += (nameStack.Length == 0 ? "" : "+") + code.Name;
			currentClass = currentNamespace[nameStack];
			bool baseFound = false;
			// The first base type written as a simple name is taken as the base class. A qualified
			// name such as A.B is not a SimpleType and is passed over.
			foreach(AstType baseType in code.BaseTypes) {
				if(baseType is SimpleType) {
					IType baseResolved = (resolver.Resolve(baseType) as TypeResolveResult).Type;
					currentClass.BaseType = codeStructure[baseResolved.Namespace][GetRealName(baseResolved)];
					baseFound = true;
					break;
				}
			}
			// Every other class falls back to System.Object as its base. System.Object itself is
			// left without one, so walks up the base chain, such as the override search in
			// GetMemberName, end there.
			if(!baseFound && currentClass != codeStructure["System"]["Object"]) {
				currentClass.BaseType = codeStructure["System"]["Object"];
			}
			foreach(AstNode child in code.Children) {
				if(child is MethodDeclaration) {
					// A [JavascriptName("...")] attribute stores a second name for the method,
					// keyed by its resolved IMethod, and makeMethod then writes a wrapper under
					// that name. This scan runs before makeMethod for the same node, so the alias
					// is known in time. Only a literal first argument counts.
					foreach(AttributeSection attributeSection in (child as MethodDeclaration).Attributes) {
						foreach(var attribute in attributeSection.Attributes) {
							if(attribute.Type is SimpleType && (attribute.Type as SimpleType).Identifier == "JavascriptName") {
								Expression javascriptName = attribute.Arguments.First();
								if(javascriptName is PrimitiveExpression) {
									codeStructure[GetMethod(resolver.Resolve(child), child)] = (javascriptName as PrimitiveExpression).Value.ToString();
									break;
								}
							}
						}
					}
				}
				if(child is FieldDeclaration) {
					makeField(child as FieldDeclaration, level + 1);
				} else if(child is MethodDeclaration) {
					makeMethod(child as MethodDeclaration, level + 1);
				} else if(child is PropertyDeclaration) {
					makeProperty(child as PropertyDeclaration, level + 1);
				} else if(child is EventDeclaration) {
					makeEvent(child as EventDeclaration, level + 1);
				} else if(child is CustomEventDeclaration) {
					makeEvent(child as CustomEventDeclaration, level + 1);
				} else if(child is ConstructorDeclaration) {
					makeConstructor(child as ConstructorDeclaration, level + 1);
				} else if(child is IndexerDeclaration) {
					makeIndexer(child as IndexerDeclaration, level + 1);
				} else if(child is DelegateDeclaration) {
					makeDelegate(child as DelegateDeclaration, level + 1);
				} else if(child is TypeDeclaration) {
					// A nested type goes into its own class entry at the same indent level,
					// because its members are not part of the outer class's text.
					makeType(child as TypeDeclaration, level);
				}
			}
			// Restores the outer path and class, so members that follow a nested type still go to
			// the outer class. At the top level, currentClass becomes null.
			nameStack = oldStack;
			currentClass = (nameStack.Length == 0) ? null : currentNamespace[nameStack];
		}
		#endregion
		#region Makers Class Members
		/// <summary>
		/// Static and const fields become "name : value" entries in the static object literal,
		/// which are separated by commas through FirstAccess. Instance fields become "this.name =
		/// value;" statements, one for each declarator.
		/// </summary>
		private void makeField(FieldDeclaration code, int level = 0) {
			currentStaticOrConst = (code.Modifiers & (Modifiers.Static | Modifiers.Const)) != 0;
			StreamWriter oldOutput = output;
			output = currentStaticOrConst ? currentClass.StaticCode : currentClass.Code;
			// Instance fields start with this true and keep it, so they never get a leading comma.
			bool isFirstAccess = true;
			if(currentStaticOrConst) {
				// FirstAccess says the class's static literal has no entry yet. The first static
				// member reads and clears it, and every later one starts with a comma.
				isFirstAccess = currentClass.FirstAccess;
				currentClass.FirstAccess = false;
			}
			foreach(VariableInitializer varInit in code.Variables) {
				if(!isFirstAccess) {
					output.WriteLine(",");
				}
			
				string fieldName = varInit.Name;
				indent(level);
				if(currentStaticOrConst) {
					output.Write(fieldName + " : ");
				} else {
					output.Write("this." + fieldName + " = ");
				}
			
				// Without an initializer, the default comes from the first primitive type keyword
				// among the declaration's children: 'int a;' gives 'a : 0' or 'this.a = 0;'. A
				// class or struct name gives 'null'.
				if(varInit.Initializer == Expression.Null) {
					bool foundType = false;
					foreach(AstNode child in code.Children) {
						if(child is PrimitiveType) {
							output.Write(getDefaultValue((child as PrimitiveType).KnownTypeCode));
							foundType = true;
							break;
						}
					}
				
					if(!foundType) {
						output.Write(getDefaultValue());
					}
				} else {
					makeExpression(varInit.Initializer);
				}
				// Static entries get no terminator; the comma in front of the next entry separates
				// them.
				if(!currentStaticOrConst) {
					output.WriteLine(";");
				}
				// Each declarator of a static field is an entry of its own in the object literal.
				isFirstAccess = !currentStaticOrConst;
			}
			
			output = oldOutput;
		}
		/// <summary>
		/// Writes a method as a function named '&lt;name&gt;_&lt;overload id&gt;'. A static method
		/// becomes an entry of the static literal and an instance method an assignment to this. A
		/// JavascriptName alias adds a forwarding function.
		/// </summary>
		private void makeMethod(MethodDeclaration code, int level = 0) {
			currentStaticOrConst = (code.Modifiers & (Modifiers.Static | Modifiers.Const)) != 0;
			// For a method declared new, GetMemberName is told not to look for a base method to
			// borrow an id from.
			bool hidesInherited = (code.Modifiers & Modifiers.New) != 0;
			StreamWriter oldOutput = output;
			// Static methods go into the static literal; instance methods go into the body of the
			// class function.
			output = currentStaticOrConst ? currentClass.StaticCode : currentClass.Code;
			bool isFirstAccess = true;
			if(currentStaticOrConst) {
				isFirstAccess = currentClass.FirstAccess;
				currentClass.FirstAccess = false;
			}
			if(!isFirstAccess) {
				output.WriteLine(",");
			}
			indent(level);
			
			// The overload id keeps overloads apart in JavaScript, such as Foo_1 and Foo_2 for two
			// methods named Foo.
			string declarationName = GetMemberName(resolver.Resolve(code), null, code, !hidesInherited);
			
			if(currentStaticOrConst) {
				output.Write(declarationName + " : function(");
			} else {
				output.Write("this." + declarationName + " = function(");
			}
			
			outputParameters(code.Children);
			
			output.Write(") ");
			
			// If any parameter has a default, the function body becomes a block that first assigns
			// each missing argument and then holds the method's own block one level deeper. 'void
			// F(int a = 2) {...}' becomes 'function(a) { if(typeof a === 'undefined') a = 2; {...}
			// }'.
			bool valuesInitialized = outputParameterValueInitializers(code.Children, level);
			if(valuesInitialized) {
				indent(level + 1);
			}
			makeStatement(code.Body, level + (valuesInitialized ? 1 : 0));
			if(valuesInitialized) {
				output.WriteLine();
				indent(level);
				output.Write("}");
			}
			
			// An instance method is an assignment statement and takes the semicolon; a static one
			// is a literal entry and takes none.
			if(!currentStaticOrConst) {
				output.WriteLine(";");
			}
			
			// The alias table is keyed by the resolved method, the same key the attribute scan in
			// makeType used.
			IMethod method = GetMethod(resolver.Resolve(code), code);
			string alternativeName = codeStructure[method];
			if(alternativeName != null) {
				// The main static entry ended without a comma, so the alias entry needs one in
				// front of it.
				if(currentStaticOrConst) {
					output.WriteLine(",");
				}
				indent(level);
				if(currentStaticOrConst) {
					output.Write(alternativeName + " : function(");
				} else {
					output.Write("this." + alternativeName + " = function(");
				}
				outputParameters(code.Children);
				output.WriteLine(") {");
				indent(level + 1);
				// The alias passes its parameters unchanged to the real function through this,
				// which is the instance or the static object the alias was called on.
				output.Write("return this." + declarationName + "(");
				outputParameters(code.Children);
				output.WriteLine(");");
				indent(level);
				output.Write("}");
				if(!currentStaticOrConst) {
					output.WriteLine(";");
				}
			}
			
			output = oldOutput;
		}
		/// <summary>
		/// Writes a constructor as 'this.__constructor__&lt;name&gt;' and adds it to the class's
		/// constructor list, which Write uses to call it from the class function. It also builds
		/// the base object in __proto__. With a base(...) initializer it passes that constructor's
		/// overload id; with no initializer but a base class it passes nothing.
		/// </summary>
		private void makeConstructor(ConstructorDeclaration code, int level = 0) {
			currentStaticOrConst = false;
			StreamWriter oldOutput = output;
			// Constructors always go into the instance buffer, since their body runs on the new
			// object.
			output = currentClass.Code;
			indent(level);
			ResolveResult member = resolver.Resolve(code);
			IMethod constructor = (member as MemberResolveResult).Member as IMethod;
			string memberName = GetMemberName(member, constructor, code, false);
			// The list keeps declaration order. When it holds exactly one entry, Write calls that
			// constructor without a switch.
			currentClass.Constructors.Add(constructor);
			// The prefix keeps constructor functions apart from methods of the same name.
			output.Write("this.__constructor__" + memberName + " = function(");
			outputParameters(code.Children);
			output.Write(") ");
			
			// When parameter defaults were written, a block is already open; otherwise the
			// initializer code below opens one itself.
			bool valuesInited = outputParameterValueInitializers(code.Children, level);
			
			if(code.Initializer != ConstructorInitializer.Null) {
				if(!valuesInited) {
					output.WriteLine("{");
					indent(level + 1);
				}
				// this(...) calls the other constructor on the same object rather than building a
				// new base object.
				if(code.Initializer.ConstructorInitializerType == ConstructorInitializerType.This) {
					output.Write("this.__constructor__");
					output.Write(GetMemberName(resolver.Resolve(code.Initializer), null, code, false));
					output.Write("(");
					outputArguments(code.Initializer.Arguments, true);
					output.WriteLine(");");
				} else {
					// base(...) builds the base object with the chosen base constructor's id first
					// and the arguments after it: 'base(x)' becomes 'this.__proto__ = new
					// Ns.Base(<id>, x);'. The id comes from the base class's table.
					IMethod baseConstructor = GetMethod(resolver.Resolve(code.Initializer));
					int parentOverload = currentClass.BaseType[baseConstructor];
					
					indent(level);
					output.Write("this.__proto__ = new ");
					output.Write(GetSafeName(currentClass.BaseType.Namespace.Name));
					output.Write(".");
					output.Write(GetSafeName(currentClass.BaseType.Name));
					output.Write("(");
					output.Write(parentOverload);
					outputArguments(code.Initializer.Arguments, false);
					output.WriteLine(");");
				}
				// Marks the block as open, so the body is nested inside it and the block is closed
				// below.
				valuesInited = true;
			} else if(currentClass.BaseType != null) {
				if(!valuesInited) {
					output.WriteLine("{");
					indent(level + 1);
				}
				
				output.Write("this.__proto__ = new ");
				output.Write(GetSafeName(currentClass.BaseType.Namespace.Name));
				output.Write(".");
				output.Write(GetSafeName(currentClass.BaseType.Name));
				output.Write("(");
				output.WriteLine(");");
				valuesInited = true;
			}
			
			if(valuesInited) {
				indent(level + 1);
			}
			makeStatement(code.Body, level + (valuesInited ? 1 : 0));
			if(valuesInited) {
				output.WriteLine();
				indent(level);
				output.Write("}");
			}
			// A constructor is always an assignment to this, so it ends with a semicolon.
			output.WriteLine(";");
			
			output = oldOutput;
		}
		/// <summary>
		/// Emits nothing. It records the parameter list of the delegate under its reflection name in
		/// the class that declares it. Events take the parameters from the delegate type itself,
		/// wherever it is declared.
		/// </summary>
		private void makeDelegate(DelegateDeclaration code, int level = 0) {
			ResolveResult member = resolver.Resolve(code);
			string fullName = (member as TypeResolveResult).Type.ReflectionName;
			var parameters = new IVariable[code.Parameters.Count];
			int n = 0;
			foreach(ParameterDeclaration parameter in code.Parameters) {
				// Each parameter resolves to a local variable whose name is kept.
				parameters[n++] = (resolver.Resolve(parameter) as LocalResolveResult).Variable;
			}
			currentClass.Delegates[fullName] = parameters;
		}
		/// <summary>
		/// Writes a property as __get__&lt;name&gt; and __set__&lt;name&gt; functions. When there
		/// is no getter, or the getter has no body, a hidden field __getterHidden__&lt;name&gt;
		/// holds the value, starting at the type's default, and the accessors read and write it.
		/// </summary>
		private void makeProperty(PropertyDeclaration code, int level = 0) {
			currentStaticOrConst = (code.Modifiers & (Modifiers.Static | Modifiers.Const)) != 0;
			StreamWriter oldOutput = output;
			output = currentStaticOrConst ? currentClass.StaticCode : currentClass.Code;
			bool isFirstAccess = true;
			if(currentStaticOrConst) {
				isFirstAccess = currentClass.FirstAccess;
				currentClass.FirstAccess = false;
			}
			if(!isFirstAccess) {
				output.WriteLine(",");
			}
			
			// The getter is rendered into a scratch writer first, because only afterwards is it
			// known whether the hidden field is needed, and that field has to be written before
			// the getter.
			StreamWriter getterOutput = new StreamWriter(new MemoryStream());
			StreamWriter memberOutput = output;
			output = getterOutput;
			bool hideVariable = code.Getter == Accessor.Null || !makeStatement(code.Getter.Body, level);
			output = memberOutput;
			string name = code.Name;
			if(hideVariable) {
				indent(level);
				// 'public int X { get; set; }' gives 'this.__getterHidden__X = 0;' ahead of its
				// accessors.
				if(currentStaticOrConst) {
					output.Write("__getterHidden__" + name + " : ");
				} else {
					output.Write("this.__getterHidden__" + name + " = ");
				}
				
				bool foundType = false;
				foreach(AstNode child in code.Children) {
					if(child is PrimitiveType) {
						output.Write(getDefaultValue((child as PrimitiveType).KnownTypeCode));
						foundType = true;
						break;
					}
				}
				
				if(!foundType) {
					output.Write(getDefaultValue());
				}
				
				if(currentStaticOrConst) {
					output.WriteLine(",");
				} else {
					output.WriteLine(";");
				}
			}
			
			// A property without a getter gets no __get__ function.
			if(code.Getter != Accessor.Null) {
				indent(level);
				if(currentStaticOrConst) {
					output.Write("__get__" + name + " : function() ");
				} else {
					output.Write("this.__get__" + name + " = function() ");
				}
				if(hideVariable) {
					output.WriteLine("{");
					indent(level + 1);
					output.Write("return ");
					// The reference to the property's own declaration is this for an instance
					// property and the class's static object for a static one, so static
					// auto-properties read their hidden entry too.
					output.WriteLine(GetReference(resolver.Resolve(code), code));
					output.WriteLine(".__getterHidden__" + name + ";");
					indent(level);
					output.Write("}");
				} else {
					// The output writer is flushed before the scratch bytes go to its base stream,
					// and the scratch writer is flushed so that all of its text is in its
					// MemoryStream.
					output.Flush();
					getterOutput.Flush();
					byte[] data = (getterOutput.BaseStream as MemoryStream).ToArray();
					output.BaseStream.Write(data, 0, data.Length);
				}
				if(!currentStaticOrConst) {
					output.WriteLine(";");
				}
			}
			
			if(code.Setter != Accessor.Null) {
				// In the literal form the getter entry had no trailing comma, so the setter entry
				// needs one in front of it.
				if(currentStaticOrConst && code.Getter != Accessor.Null) {
					output.WriteLine(",");
				}
				indent(level);
				if(currentStaticOrConst) {
					// The setter takes 'value', the name a C# setter body uses, so the body can be
					// written as it is.
					output.Write("__set__" + name + " : function(value) ");
				} else {
					output.Write("this.__set__" + name + " = function(value) ");
				}
				if(hideVariable) {
					output.WriteLine("{");
					indent(level + 1);
					output.WriteLine(GetReference(resolver.Resolve(code), code));
					output.WriteLine(".__getterHidden__" + name + " = value;");
					indent(level);
					output.Write("}");
				} else {
					// A setter with its own body becomes a function of value with that body.
					makeStatement(code.Setter.Body, level);
				}
				if(!currentStaticOrConst) {
					output.WriteLine(";");
				}
			}
			output = oldOutput;
		}
		/// <summary>
		/// Writes each declarator of a field-like event as four members. These are a handler array,
		/// __addEvent__ that pushes a handler, __removeEvent__ that takes one out, and a function
		/// under the event's own name that calls every handler. Assignments with += and -= on an
		/// event call the add and remove members.
		/// </summary>
		private void makeEvent(EventDeclaration code, int level = 0) {
			currentStaticOrConst = (code.Modifiers & (Modifiers.Static | Modifiers.Const)) != 0;
			StreamWriter oldOutput = output;
			output = currentStaticOrConst ? currentClass.StaticCode : currentClass.Code;
			bool isFirstAccess = true;
			if(currentStaticOrConst) {
				isFirstAccess = currentClass.FirstAccess;
				currentClass.FirstAccess = false;
			}
			
			// 'event Action A, B;' gives A and B four members each.
			foreach(VariableInitializer variable in code.Variables) {
				if(!isFirstAccess) {
					output.WriteLine(",");
				}
				
				indent(level);
				if(currentStaticOrConst) {
					output.Write("__eventHandler__" + variable.Name + " : []");
				} else {
					output.Write("this.__eventHandler__" + variable.Name + " = []");
				}
				if(currentStaticOrConst) {
					output.WriteLine(",");
				} else {
					output.WriteLine(";");
				}
				
				indent(level);
				if(currentStaticOrConst) {
					output.Write("__addEvent__" + variable.Name + " : function(value) ");
				} else {
					output.Write("this.__addEvent__" + variable.Name + " = function(value) ");
				}
				output.WriteLine("{");
				indent(level + 1);
				// The reference is this for an instance event and the class's static object for a
				// static one, so every member finds the same handler array.
				output.Write(GetReference(resolver.Resolve(variable), variable));
				output.WriteLine(".__eventHandler__" + variable.Name + ".push(value);");
				indent(level);
				output.Write("}");
				if(currentStaticOrConst) {
					output.WriteLine(",");
				} else {
					output.WriteLine(";");
				}
				
				indent(level);
				if(currentStaticOrConst) {
					output.Write("__removeEvent__" + variable.Name + " : function(value) ");
				} else {
					output.Write("this.__removeEvent__" + variable.Name + " = function(value) ");
				}
				output.WriteLine("{");
				indent(level + 1);
				// Removal deletes one occurrence of the handler at its indexOf position, and
				// nothing when the handler is absent.
				output.Write("if(" + GetReference(resolver.Resolve(variable), variable));
				output.Write(".__eventHandler__" + variable.Name + ".indexOf(value) >= 0) ");
				output.Write(GetReference(resolver.Resolve(variable), variable));
				output.Write(".__eventHandler__" + variable.Name + ".splice(");
				output.Write(GetReference(resolver.Resolve(variable), variable));
				output.WriteLine(".__eventHandler__" + variable.Name + ".indexOf(value), 1);");
				indent(level);
				output.Write("}");
				if(currentStaticOrConst) {
					output.WriteLine(",");
				} else {
					output.WriteLine(";");
				}
				
				indent(level);
				if(currentStaticOrConst) {
					output.Write(variable.Name + " : function(");
				} else {
					output.Write("this." + variable.Name + " = function(");
				}
				// The raising function's parameters are those of the delegate type's Invoke
				// method, so raising the event passes the same arguments on to each handler.
				IVariable[] param = (resolver.Resolve(code.ReturnType) as TypeResolveResult).Type.GetDelegateInvokeMethod().Parameters.ToArray();
				outputArguments(param);
				output.WriteLine(") {");
				indent(level + 1);
				// for-in over the array visits its index keys, so handlers run in the order they
				// were added.
				output.Write("for(var i in ");
				output.Write(GetReference(resolver.Resolve(variable), variable));
				output.Write(".__eventHandler__" + variable.Name);
				output.WriteLine(")");
				indent(level + 2);
				output.Write(GetReference(resolver.Resolve(variable), variable));
				output.Write(".__eventHandler__" + variable.Name + "[i](");
				outputArguments(param);
				output.WriteLine(");");
				indent(level);
				output.Write("}");
				if(!currentStaticOrConst) {
					output.WriteLine(";");
				}
				// The next declarator of a static event is a new entry of the object literal.
				isFirstAccess = !currentStaticOrConst;
			}
			
			output = oldOutput;
		}
		/// <summary>
		/// Writes an event with add and remove accessors as __addEvent__&lt;name&gt; and
		/// __removeEvent__&lt;name&gt;. Both take 'value', as the accessors do in C#. No handler
		/// array and no raising function are written for it.
		/// </summary>
		private void makeEvent(CustomEventDeclaration code, int level = 0) {
			currentStaticOrConst = (code.Modifiers & (Modifiers.Static | Modifiers.Const)) != 0;
			StreamWriter oldOutput = output;
			output = currentStaticOrConst ? currentClass.StaticCode : currentClass.Code;
			bool isFirstAccess = true;
			if(currentStaticOrConst) {
				isFirstAccess = currentClass.FirstAccess;
				currentClass.FirstAccess = false;
			}
			
			string name = code.Name;
			if(!isFirstAccess) {
				output.WriteLine(",");
			}
			indent(level);
			if(currentStaticOrConst) {
				output.Write("__addEvent__" + name + " : function(value) ");
			} else {
				output.Write("this.__addEvent__" + name + " = function(value) ");
			}
			makeStatement(code.AddAccessor.Body, level);
			if(currentStaticOrConst) {
				// In the literal form a comma separates add from remove, and remove ends without
				// one.
				output.WriteLine(",");
			} else {
				output.WriteLine(";");
			}
			
			indent(level);
			if(currentStaticOrConst) {
				output.Write("__removeEvent__" + name + " : function(value) ");
			} else {
				output.Write("this.__removeEvent__" + name + " = function(value) ");
			}
			makeStatement(code.RemoveAccessor.Body, level);
			if(!currentStaticOrConst) {
				output.WriteLine(";");
			}
			
			output = oldOutput;
		}
		/// <summary>
		/// Indexers are written as __indexer_get__&lt;id&gt; and __indexer_set__&lt;id&gt;, where
		/// the id comes from the class's overload table. An indexer is never static.
		/// </summary>
		private void makeIndexer(IndexerDeclaration code, int level = 0) {
			currentStaticOrConst = false;
			StreamWriter oldOutput = output;
			// Indexers always go into the instance buffer.
			output = currentClass.Code;
			ResolveResult member = resolver.Resolve(code);
			DefaultResolvedProperty property = (member as MemberResolveResult).Member as DefaultResolvedProperty;
			// The indexer's id comes from the class table; getIndexerId reads the same table at
			// each use.
			int id = currentClass[property];
			if(code.Getter != Accessor.Null) {
				indent(level);
				if(currentStaticOrConst) {
					output.Write("__indexer_get__" + id + " : function(");
				} else {
					output.Write("this.__indexer_get__" + id + " = function(");
				}
				outputParameters(code.Children);
				output.Write(") ");
				makeStatement(code.Getter.Body, level);
				if(!currentStaticOrConst) {
					output.WriteLine(";");
				}
			}
			
			if(code.Setter != Accessor.Null) {
				if(currentStaticOrConst && code.Getter != Accessor.Null) {
					output.WriteLine(",");
				}
				indent(level);
				if(currentStaticOrConst) {
					output.Write("__indexer_set__" + id + " : function(");
				} else {
					// The setter takes value first and the index parameters after it, matching how
					// an assignment writes the call: 'this[i] = 5' becomes
					// '<ref>.__indexer_set__<id>(5, i)'.
					output.Write("this.__indexer_set__" + id + " = function(value, ");
				}
				outputParameters(code.Children);
				output.Write(") ");
				makeStatement(code.Setter.Body, level);
				if(!currentStaticOrConst) {
					output.WriteLine(";");
				}
			}
			output = oldOutput;
		}
		#endregion
		#region Makers Statements
		/// <summary>
		/// Writes one var statement for all declarators, so 'int a = 1, b;' becomes 'var a = 1,
		/// b;'. A declarator without initializer gets no default value.
		/// </summary>
		private void makeVariable(VariableDeclarationStatement code, int level = 0) {
			bool isFirstVariable = true;
			foreach(VariableInitializer variable in code.Variables) {
				if(isFirstVariable) {
					output.Write("var ");
					isFirstVariable = false;
				} else {
					output.Write(", ");
				}
				output.Write(variable.Name);
				if(variable.Initializer != Expression.Null) {
					output.Write(" = ");
					makeExpression(variable.Initializer);
				}
			}
			output.Write(";");
		}
		/// <summary>
		/// Writes one statement; the caller has indented its first line. A block ends with "}" and
		/// no line break. Returns false for a missing body (an auto-property accessor, an abstract
		/// method), which is written as "{}".
		/// </summary>
		private bool makeStatement(Statement code, int level = 0) {
			if(code.IsNull) {
				output.Write("{}");
				return false;
			} else if(code is BlockStatement) {
				// Each inner statement starts its own line at level + 1, and the closing brace is
				// indented back to level.
				output.WriteLine("{");
				foreach(Statement statement in (code as BlockStatement).Statements) {
					indent(level + 1);
					makeStatement(statement, level + 1);
					output.WriteLine();
				}
				indent(level);
				output.Write("}");
			} else if(code is EmptyStatement) {
				output.Write(";");
			} else if(code is ExpressionStatement) {
				makeExpression((code as ExpressionStatement).Expression);
				// The semicolon ends the expression; the enclosing block adds the line break.
				output.Write(";");
			} else if(code is VariableDeclarationStatement) {
				makeVariable(code as VariableDeclarationStatement, level);
			} else if(code is ReturnStatement) {
				output.Write("return");
				if(!(code as ReturnStatement).Expression.IsNull) {
					output.Write(" ");
					makeExpression((code as ReturnStatement).Expression);
				}
				output.Write(";");
			} else if(code is IfElseStatement) {
				output.Write("if(");
				makeExpression((code as IfElseStatement).Condition);
				output.Write(") ");
				makeStatement((code as IfElseStatement).TrueStatement, level);
				if(!(code as IfElseStatement).FalseStatement.IsNull) {
					// The separator keeps a block's closing brace and 'else' on one line, and puts
					// 'else' on a new line after a single statement.
					outputStatementSeparator((code as IfElseStatement).TrueStatement, level);
					output.Write("else ");
					makeStatement((code as IfElseStatement).FalseStatement, level);
				}
			} else if(code is WhileStatement) {
				output.Write("while(");
				makeExpression((code as WhileStatement).Condition);
				output.Write(") ");
				makeStatement((code as WhileStatement).EmbeddedStatement, level);
			} else if(code is DoWhileStatement) {
				output.Write("do ");
				makeStatement((code as DoWhileStatement).EmbeddedStatement, level);
				// The same separator keeps 'do { ... } while(c);' on one line after a block.
				outputStatementSeparator((code as DoWhileStatement).EmbeddedStatement, level);
				output.Write("while(");
				makeExpression((code as DoWhileStatement).Condition);
				output.Write(");");
			} else if(code is ForStatement) {
				ForStatement forStatement = code as ForStatement;
				output.Write("for(");
				// A declaration as initializer writes its own 'var ...;', and expression
				// initializers get their semicolon here, so both end the first part of the header.
				if(forStatement.Initializers.FirstOrNullObject() is VariableDeclarationStatement) {
					makeVariable(forStatement.Initializers.First() as VariableDeclarationStatement, level);
				} else {
					outputStatementExpressions(forStatement.Initializers);
					output.Write(";");
				}
				// With no condition the header reads 'for(init;; iter)', which JavaScript runs
				// until a break.
				if(!forStatement.Condition.IsNull) {
					output.Write(" ");
					makeExpression(forStatement.Condition);
				}
				output.Write("; ");
				outputStatementExpressions(forStatement.Iterators);
				output.Write(") ");
				makeStatement(forStatement.EmbeddedStatement, level);
			} else if(code is BreakStatement) {
				output.Write("break;");
			} else if(code is ContinueStatement) {
				output.Write("continue;");
			} else if(code is SwitchStatement) {
				output.Write("switch(");
				makeExpression((code as SwitchStatement).Expression);
				output.WriteLine(") {");
				// Labels sit at level + 1 and a section's statements at level + 2. Several labels
				// on one section are written one after another, so they share its statements.
				foreach(SwitchSection section in (code as SwitchStatement).SwitchSections) {
					foreach(CaseLabel label in section.CaseLabels) {
						indent(level + 1);
						if(label.Expression.IsNull) {
							output.WriteLine("default:");
						} else {
							output.Write("case ");
							makeExpression(label.Expression);
							output.WriteLine(":");
						}
					}
					foreach(Statement statement in section.Statements) {
						indent(level + 2);
						makeStatement(statement, level + 2);
						output.WriteLine();
					}
				}
				indent(level);
				output.Write("}");
			} else if(code is ThrowStatement) {
				output.Write("throw ");
				// A rethrow throws what its catch clause caught.
				if((code as ThrowStatement).Expression.IsNull) {
					output.Write(getCatchVariable(code.GetParent<CatchClause>()));
				}
				// For a rethrow the expression is null and writes nothing, so 'throw;' becomes
				// 'throw <catch variable>;'.
				makeExpression((code as ThrowStatement).Expression);
				output.Write(";");
			} else if(code is TryCatchStatement) {
				output.Write("try ");
				makeStatement((code as TryCatchStatement).TryBlock, level);
				// JavaScript has one catch and cs2js writes no type test, so only the first clause
				// is written.
				bool firstClause = true;
				foreach(CatchClause clause in (code as TryCatchStatement).CatchClauses) {
					if(!firstClause) {
						output.Write(" /*" + clause.GetType().Name + "*/");
						Program.PrintError("error: Unsupported statement: " + clause.GetType().Name, resolver.UnresolvedFile.FileName, clause.StartLocation.Line, clause.StartLocation.Column);
						continue;
					}
					firstClause = false;
					output.Write(" catch(" + getCatchVariable(clause) + ") ");
					makeStatement(clause.Body, level);
				}
				if(!(code as TryCatchStatement).FinallyBlock.IsNull) {
					output.Write(" finally ");
					makeStatement((code as TryCatchStatement).FinallyBlock, level);
				}
			} else {
				// Any other statement, such as foreach, using or lock, is left as a comment naming
				// its node type and reported with file and position; conversion goes on.
				output.Write("/*" + code.GetType().Name + "*/");
				Program.PrintError("error: Unsupported statement: " + code.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
			}
			// Every statement that is present counts as written, unsupported ones included.
			return true;
		}
		#endregion
		#region Makers Expression
		/// <summary>
		/// Writes one expression as JavaScript. Properties, indexers and array elements become
		/// calls. A read becomes a __get__, __indexer_get__ or __array_get call. As the target of
		/// an assignment or of ++ or --, only the setter name is written, and the enclosing
		/// expression adds the argument list. level only affects indentation, and the calls here
		/// leave it at 0.
		/// </summary>
		private void makeExpression(Expression code, int level = 0) {
			if(code is PrimitiveExpression) {
				indent(level);
				string literalValue;
				// The switch is on the CLR type name of the literal's value. Numbers use the
				// invariant culture, so the decimal separator is a dot whatever the machine's
				// culture.
				switch(((code as PrimitiveExpression).Value).GetType().Name) {
					case "Boolean":
						literalValue = ((bool)(code as PrimitiveExpression).Value) ? "true" : "false";
						break;
					case "Char":
						// A char becomes its code as a number, 'A' as 65, so char arithmetic and
						// comparisons work on numbers.
						literalValue = ((int)(char)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "Byte":
						literalValue = ((byte)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "SByte":
						literalValue = ((sbyte)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "Int16":
						literalValue = ((short)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "UInt16":
						literalValue = ((ushort)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "Int32":
						literalValue = ((int)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "UInt32":
						literalValue = ((uint)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "Int64":
						literalValue = ((long)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "UInt64":
						literalValue = ((ulong)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "Single":
						literalValue = ((float)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "Double":
						literalValue = ((double)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "Decimal":
						literalValue = ((decimal)(code as PrimitiveExpression).Value).ToString(CultureInfo.InvariantCulture);
						break;
					case "String":
						// Strings, and any other literal value, keep the text as written in the C#
						// source, quotes and escapes included.
						literalValue = (code as PrimitiveExpression).LiteralValue;
						break;
					default:
						literalValue = (code as PrimitiveExpression).LiteralValue;
						break;
				}
				output.Write(literalValue);
			} else if(code is IndexerExpression) {
				ResolveResult resolved = resolver.Resolve(code);
				if(resolved is ArrayAccessResolveResult) {
					// An array element that is assigned or incremented writes only
					// '<array>.__array_set', and the enclosing assignment adds '(value, index)'. A
					// read becomes '<array>.__array_get(index)'.
					if(isAssigned(code)) {
						output.Write(GetReference(resolved, code));
						output.Write(".__array_set");
						return;
					} else {
						output.Write(GetReference(resolved, code));
						output.Write(".__array_get(");
						outputArguments((code as IndexerExpression).Arguments, true);
						output.Write(")");
						return;
					}
				} else {
					// Indexers follow the same split, between the bare setter name and a full
					// getter call.
					if(isAssigned(code)) {
						output.Write(GetReference(resolved, code));
						output.Write(".__indexer_set__" + getIndexerId(resolved));
					} else {
						outputGetter(resolved, null, code);
					}
					return;
				}
			} else if(code is InvocationExpression) {
				CSharpInvocationResolveResult resolved = resolver.Resolve(code) as CSharpInvocationResolveResult;
				indent(level);
				// A delegate held in a local is called by its name. A delegate in a field or
				// property is called through its reference and name. Anything else is a method
				// call such as 'this.Foo_1(a, b)'.
				if(resolved.IsDelegateInvocation && resolved.TargetResult is LocalResolveResult) {
					output.Write(GetMemberName(resolved.TargetResult, null, code, true));
				} else if(resolved.IsDelegateInvocation) {
					output.Write(GetReferenceAndName(resolved.TargetResult, code));
				} else {
					output.Write(GetReferenceAndName(resolved, code));
				}
				output.Write("(");
				outputArguments((code as InvocationExpression).Arguments, true);
				output.Write(")");
				return;
			} else if(code is IdentifierExpression || code is MemberReferenceExpression) {
				ResolveResult resolved = resolver.Resolve(code);
				if(resolved is MethodGroupResolveResult) {
					// An instance method as a value is bound to its object (see runtime.js).
					if(!GetMethod(resolved, code).IsStatic) {
						output.Write("System.__bind(" + GetReference(resolved, code) + ", \"" + GetMemberName(resolved, null, code, true) + "\")");
					} else {
						// A static method used as a value is the function itself, since it needs
						// no object.
						output.Write(GetReferenceAndName(resolved, code));
					}
					return;
				} else if(resolved is MemberResolveResult) {
					// Fields are plain JavaScript members, so 'obj.count' stays 'obj.count'.
					if((resolved as MemberResolveResult).Member.EntityType == EntityType.Field) {
						output.Write(GetReferenceAndName(resolved, code));
						return;
					} else if((resolved as MemberResolveResult).Member.EntityType == EntityType.Property) {
						// A property on the left of an assignment or under ++ or -- writes just
						// '<ref>.__set__<name>', and the enclosing expression adds the value in
						// parentheses. A read becomes '<ref>.__get__<name>()'.
						if(isAssigned(code)) {
							output.Write(GetReference(resolved, code));
							output.Write(".__set__");
							output.Write(GetMemberName(resolved, null, code, true));
							return;
						} else {
							outputGetter(resolved, GetMemberName(resolved, null, code, true), code);
							return;
						}
					} else {
						output.Write("/*" + (resolved as MemberResolveResult).Member.EntityType.ToString() + "*/");
						Program.PrintError("error: Unsupported entity type: " + (resolved as MemberResolveResult).Member.EntityType.ToString(), resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
					}
				} else if(resolved is LocalResolveResult) {
					// A local or parameter is written by its name.
					output.Write(GetMemberName(resolved, null, code, true));
					return;
				} else {
					output.Write("/*" + resolved.GetType().Name + "*/");
					Program.PrintError("error: Unsupported resolve result: " + resolved.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
				}
			} else if(code is ArrayCreateExpression) {
				// 'new int[3]' becomes 'new System.Array(0, [3])' and 'new[] { 4, 5 }' becomes
				// 'new System.Array(0, [2], [4, 5])'. The second argument lists the dimension
				// lengths, taken from the element count when none are given, and the third lists
				// the elements.
				output.Write("new System.Array(0, [");
				if((code as ArrayCreateExpression).Arguments.Count > 0) {
					outputArguments((code as ArrayCreateExpression).Arguments, true);
				} else if((code as ArrayCreateExpression).Initializer.Elements.Count > 0) {
					output.Write((code as ArrayCreateExpression).Initializer.Elements.Count);
				}
				output.Write("]");
				if((code as ArrayCreateExpression).Initializer.Elements.Count > 0) {
					output.Write(", [");
					outputArguments((code as ArrayCreateExpression).Initializer.Elements, true);
					output.Write("]");
				}
				output.Write(")");
			} else if(code is IsExpression) {
				// 'x is T' becomes '(x.__classid % <DerivedClassId of T> == 0)', the same id that
				// Write stores in __classid.
				TypeResolveResult type = resolver.Resolve((code as IsExpression).Type) as TypeResolveResult;
				string ns = type.Type.Namespace;
				string ts = GetRealName(type.Type);
				int id = codeStructure[ns][ts].DerivedClassId;
				output.Write("(");
				makeExpression((code as IsExpression).Expression);
				output.Write(".__classid % ");
				output.Write(id);
				output.Write(" == 0)");
			} else if(code is UnaryOperatorExpression) {
				Expression left = (code as UnaryOperatorExpression).Expression;
				// ++ and -- on a property, an indexer or an array element update through the
				// setter, as += 1 and -= 1 do.
				ResolveResult resolvedOperand = resolver.Resolve(left);
				// 'p.X++' gives '<ref>.__set__X(<ref>.__get__X() + 1)', and 'a[i]--' gives
				// '<ref>.__indexer_set__<id>(<ref>.__indexer_get__<id>(i) - 1, i)'; prefix and
				// postfix forms give the same text.
				if(getIncrement(code) != null && hasAccessors(resolvedOperand)) {
					makeExpression(left);
					output.Write("(");
					outputGetter(resolvedOperand, (resolvedOperand as MemberResolveResult)?.Member.Name, left);
					output.Write(getIncrement(code));
					if(left is IndexerExpression) {
						outputArguments((left as IndexerExpression).Arguments, skipFirstComma: false);
					}
					output.Write(")");
					return;
				}
				// Every other operand keeps the JavaScript operator of the same spelling, prefix
				// or postfix as in the source.
				switch((code as UnaryOperatorExpression).Operator) {
					case UnaryOperatorType.Not: {
							output.Write("!");
							makeExpression(left);
							break;
						}
					case UnaryOperatorType.BitNot: {
							output.Write("~");
							makeExpression(left);
							break;
						}
					case UnaryOperatorType.Minus: {
							output.Write("-");
							makeExpression(left);
							break;
						}
					case UnaryOperatorType.Plus: {
							output.Write("+");
							makeExpression(left);
							break;
						}
					case UnaryOperatorType.Increment: {
							output.Write("++");
							makeExpression(left);
							break;
						}
					case UnaryOperatorType.Decrement: {
							output.Write("--");
							makeExpression(left);
							break;
						}
					case UnaryOperatorType.PostIncrement: {
							makeExpression(left);
							output.Write("++");
							break;
						}
					case UnaryOperatorType.PostDecrement: {
							makeExpression(left);
							output.Write("--");
							break;
						}
					case UnaryOperatorType.Dereference: {
							output.Write("/*UNSUPPORTED OPERATOR*/");
							Program.PrintError("error: Unsupported unary operator: " + (code as UnaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
							break;
						}
					case UnaryOperatorType.AddressOf: {
							output.Write("/*UNSUPPORTED OPERATOR*/");
							Program.PrintError("error: Unsupported unary operator: " + (code as UnaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
							break;
						}
					case UnaryOperatorType.Await: {
							output.Write("/*UNSUPPORTED OPERATOR*/");
							Program.PrintError("error: Unsupported unary operator: " + (code as UnaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
							break;
						}
					case UnaryOperatorType.Any:
					default: {
							output.Write("/*UNKNOWN OPEARATOR*/");
							Program.PrintError("error: Unknown unary operator: " + (code as BinaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
							break;
						}
					}
				return;
			} else if(code is BinaryOperatorExpression) {
				Expression left = (code as BinaryOperatorExpression).Left;
				Expression right = (code as BinaryOperatorExpression).Right;
				// The left operand is written before the operator is looked at, so even an
				// unsupported operator leaves both operands around its marker comment.
				makeExpression(left);
				// Add and Subtract carry spaces, which keeps 'a - -b' from running together as
				// 'a--b', which JavaScript reads as a decrement.
				switch((code as BinaryOperatorExpression).Operator) {
					case BinaryOperatorType.NullCoalescing: {
							output.Write("/*UNSUPPORTED OPERATOR*/");
							Program.PrintError("error: Unsupported binary operator: " + (code as BinaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
							break;
						}
					case BinaryOperatorType.BitwiseAnd: {
							output.Write("&");
							break;
						}
					case BinaryOperatorType.BitwiseOr: {
							output.Write("|");
							break;
						}
					case BinaryOperatorType.ConditionalAnd: {
							output.Write(" && ");
							break;
						}
					case BinaryOperatorType.ConditionalOr: {
							output.Write(" || ");
							break;
						}
					case BinaryOperatorType.ExclusiveOr: {
							output.Write("^");
							break;
						}
					case BinaryOperatorType.GreaterThan: {
							output.Write(">");
							break;
						}
					case BinaryOperatorType.GreaterThanOrEqual: {
							output.Write(">=");
							break;
						}
					case BinaryOperatorType.Equality: {
							output.Write("==");
							break;
						}
					case BinaryOperatorType.InEquality: {
							output.Write("!=");
							break;
						}
					case BinaryOperatorType.LessThan: {
							output.Write("<");
							break;
						}
					case BinaryOperatorType.LessThanOrEqual: {
							output.Write("<=");
							break;
						}
					case BinaryOperatorType.Add: {
							output.Write(" + ");
							break;
						}
					case BinaryOperatorType.Subtract: {
							output.Write(" - ");
							break;
						}
					case BinaryOperatorType.Multiply: {
							output.Write("*");
							break;
						}
					case BinaryOperatorType.Divide: {
							output.Write("/");
							break;
						}
					case BinaryOperatorType.Modulus: {
							output.Write("%");
							break;
						}
					case BinaryOperatorType.ShiftLeft: {
							output.Write("<<");
							break;
						}
					case BinaryOperatorType.ShiftRight: {
							output.Write(">>");
							break;
						}
					case BinaryOperatorType.Any:
					default: {
							output.Write("/*UNKNOWN OPEARATOR*/");
							Program.PrintError("error: Unknown binary operator: " + (code as BinaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
							break;
						}
					}
				makeExpression(right);
				return;
			} else if(code is ConditionalExpression) {
				makeExpression((code as ConditionalExpression).Condition);
				output.Write(" ? ");
				makeExpression((code as ConditionalExpression).TrueExpression);
				output.Write(" : ");
				makeExpression((code as ConditionalExpression).FalseExpression);
				return;
			} else if(code is ParenthesizedExpression) {
				// Parentheses from the source are kept, and the binary branch adds none of its
				// own, so grouping such as 'a * (b + c)' survives only through this branch.
				output.Write("(");
				makeExpression((code as ParenthesizedExpression).Expression);
				output.Write(")");
				return;
			} else if(code is NullReferenceExpression) {
				output.Write("null");
			} else if(code is AssignmentExpression) {
				indent(level);
				Expression left = (code as AssignmentExpression).Left;
				Expression right = (code as AssignmentExpression).Right;
				ResolveResult resolvedLeft = resolver.Resolve(left);
				if(resolvedLeft is MemberResolveResult && (resolvedLeft as MemberResolveResult).Member is IEvent) {
					//obj.ev += handlerExpr
					//obj.__addEvent__ev(handlerExpr)
					//obj.ev -= handlerExpr;
					//obj.__removeEvent__ev(handlerExpr)
					output.Write(GetReference(resolvedLeft, left));
					if((code as AssignmentExpression).Operator == AssignmentOperatorType.Add) {
						output.Write(".__addEvent__");
					} else if((code as AssignmentExpression).Operator == AssignmentOperatorType.Subtract) {
						output.Write(".__removeEvent__");
					}
					output.Write(GetMemberName(resolvedLeft, null, code, true));
					output.Write("(");
					makeExpression(right);
					output.Write(")");
				} else if(hasAccessors(resolvedLeft)) {
					makeExpression(left);
					output.Write("(");
					// outputGetter needs the member name for a property; for an array element it
					// is null and unused.
					string interiorName = (resolvedLeft is MemberResolveResult) ? (resolvedLeft as MemberResolveResult).Member.Name : null;
					switch((code as AssignmentExpression).Operator) {
						case AssignmentOperatorType.Assign: {
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.Add: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write(" + ");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.Subtract: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write(" - ");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.Multiply: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write("*");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.Divide: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write("/");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.Modulus: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write("%");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.ShiftLeft: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write(" << ");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.ShiftRight: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write(" >> ");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.BitwiseAnd: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write(" & ");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.BitwiseOr: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write(" | ");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.ExclusiveOr: {
								outputGetter(resolvedLeft, interiorName, left);
								output.Write(" ^ ");
								makeExpression(right);
								break;
							}
						case AssignmentOperatorType.Any:
						default: {
								output.Write("/*UNKNOWN OPEARATOR*/");
								Program.PrintError("error: Unknown assignment operator: " + (code as BinaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
								break;
							}
					}
					// For an indexer or array element, the index arguments follow the value after
					// a comma: '<ref>.__array_set(v, i)'.
					if(left is IndexerExpression) {
						outputArguments((left as IndexerExpression).Arguments, skipFirstComma: false);
					}
					output.Write(")");
				} else {
					// Fields and locals keep JavaScript's own assignment operators.
					makeExpression(left);
					switch((code as AssignmentExpression).Operator) {
						case AssignmentOperatorType.Assign: {
								output.Write(" = ");
								break;
							}
						case AssignmentOperatorType.Add: {
								output.Write(" += ");
								break;
							}
						case AssignmentOperatorType.Subtract: {
								output.Write(" -= ");
								break;
							}
						case AssignmentOperatorType.Multiply: {
								output.Write(" *= ");
								break;
							}
						case AssignmentOperatorType.Divide: {
								output.Write(" /= ");
								break;
							}
						case AssignmentOperatorType.Modulus: {
								output.Write(" %= ");
								break;
							}
						case AssignmentOperatorType.ShiftLeft: {
								output.Write(" <<= ");
								break;
							}
						case AssignmentOperatorType.ShiftRight: {
								output.Write(" >>= ");
								break;
							}
						case AssignmentOperatorType.BitwiseAnd: {
								output.Write(" &= ");
								break;
							}
						case AssignmentOperatorType.BitwiseOr: {
								output.Write(" |= ");
								break;
							}
						case AssignmentOperatorType.ExclusiveOr: {
								output.Write(" ^= ");
								break;
							}
						case AssignmentOperatorType.Any:
						default: {
								output.Write("/*UNKNOWN OPEARATOR*/");
								Program.PrintError("error: Unknown assignment operator: " + (code as BinaryOperatorExpression).Operator.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
								break;
							}
					}
					makeExpression(right);
				}
				return;
			} else if(code is ObjectCreateExpression) {
				// 'new Geo.Point(1, 2)' becomes 'new Geo.Point(<id>, 1, 2)', with the chosen
				// constructor's overload id first for the class function in Write to read from
				// arguments[0]. The constructor is looked up by its definition, so a constructor
				// of a generic type is found under its declared form.
				output.Write("new ");
				CSharpInvocationResolveResult resolved = resolver.Resolve(code) as CSharpInvocationResolveResult;
				output.Write(GetReference(resolved, code));
				string ns = resolved.Type.Namespace;
				string ts = GetRealName(resolved.Type);
				int overload = codeStructure[ns][ts][resolved.Member.MemberDefinition as IMethod];
				output.Write("(");
				output.Write(overload);
				outputArguments((code as ObjectCreateExpression).Arguments, false);
				output.Write(")");
				return;
			} else if(code == Expression.Null) {
				return;
			} else {
				// Anything not handled above, such as a cast or a lambda, is left as a comment
				// naming its node type and is reported.
				indent(level);
				output.Write("/*" + code.GetType().Name + "*/");
				Program.PrintError("error: Unsupported expression: " + code.GetType().Name, resolver.UnresolvedFile.FileName, code.StartLocation.Line, code.StartLocation.Column);
			}
		}
		#endregion
		#region Makers Outputters
		/// <summary>
		/// One tab per level.
		/// </summary>
		private void indent(int level) {
			for(int n = 0; n < level; n++) {
				output.Write("\t");
			}
		}
		/// <summary>
		/// Ends an embedded statement before the "else" or "while" that follows it: a block is
		/// followed by a space, any other statement by a new line at the same level.
		/// </summary>
		private void outputStatementSeparator(Statement code, int level) {
			if(code is BlockStatement) {
				output.Write(" ");
			} else {
				output.WriteLine();
				indent(level);
			}
		}
		/// <summary>
		/// Writes the expressions of a for statement's initializers or iterators, comma separated.
		/// </summary>
		private void outputStatementExpressions(AstNodeCollection<Statement> statements) {
			bool isFirstStatement = true;
			foreach(Statement statement in statements) {
				if(!isFirstStatement) {
					output.Write(", ");
				} else {
					isFirstStatement = false;
				}
				makeExpression((statement as ExpressionStatement).Expression);
			}
		}
		/// <summary>
		/// Writes a read through an accessor. name is only used for a property. An indexer or array
		/// element takes its index arguments from code, so code has to be that IndexerExpression.
		/// </summary>
		private void outputGetter(ResolveResult member, string name, Expression code = null) {
			if(member is MemberResolveResult && (member as MemberResolveResult).Member.EntityType == EntityType.Indexer) {
				output.Write(GetReference(member, code));
				output.Write(".__indexer_get__" + getIndexerId(member) + "(");
				outputArguments((code as IndexerExpression).Arguments, true);
				output.Write(")");
			} else if(member != null && member is MemberResolveResult) {
				output.Write(GetReference(member, code));
				output.Write(".__get__");
				output.Write(name);
				output.Write("()");
			} else {
				output.Write(GetReference(member, code));
				output.Write(".__array_get(");
				outputArguments((code as IndexerExpression).Arguments, true);
				output.Write(")");
			}
		}
		/// <summary>
		/// Writes only the parameter names, comma separated. Types and modifiers are dropped, and
		/// defaults are handled by outputParameterValueInitializers.
		/// </summary>
		private void outputParameters(IEnumerable<AstNode> children) {
			bool isFirstArgument = true;
			foreach(AstNode childNode in children) {
				if(childNode is ParameterDeclaration) {
					if(!isFirstArgument) {
						output.Write(", ");
					} else {
						isFirstArgument = false;
					}
					output.Write((childNode as ParameterDeclaration).Name);
				}
			}
		}
		/// <summary>
		/// With skipFirstComma true the list starts plainly. With false a comma comes before the
		/// first argument too, for lists that follow a value already written, such as an overload
		/// id or a setter's value.
		/// </summary>
		private void outputArguments(AstNodeCollection<Expression> arguments, bool skipFirstComma = true) {
			foreach(Expression argument in arguments) {
				if(!skipFirstComma) {
					output.Write(", ");
				} else {
					skipFirstComma = false;
				}
				makeExpression(argument);
			}
		}
		/// <summary>
		/// Writes variable names; an event's raising function uses it for the parameters it passes
		/// on to handlers.
		/// </summary>
		private void outputArguments(IVariable[] arguments, bool skipFirstComma = true) {
			foreach(IVariable argument in arguments) {
				if(!skipFirstComma) {
					output.Write(", ");
				} else {
					skipFirstComma = false;
				}
				output.Write(argument.Name);
			}
		}
		/// <summary>
		/// For each parameter with a default, writes 'if(typeof p === 'undefined') p =
		/// &lt;default&gt;;' at level + 1, opening a '{' before the first one. Returns whether it
		/// opened one, in which case the caller nests the body inside and closes the block. An
		/// argument passed as null keeps null, since only undefined is replaced.
		/// </summary>
		private bool outputParameterValueInitializers(IEnumerable<AstNode> children, int level = 0) {
			bool valuesInitialized = false;
			foreach(AstNode childNode in children) {
				if(childNode is ParameterDeclaration) {
					if((childNode as ParameterDeclaration).DefaultExpression != Expression.Null) {
						if(!valuesInitialized) {
							valuesInitialized = true;
							output.WriteLine("{");
						}
						indent(level + 1);
						output.Write("if(typeof " + (childNode as ParameterDeclaration).Name + " === 'undefined') ");
						output.Write((childNode as ParameterDeclaration).Name);
						output.Write(" = ");
						makeExpression((childNode as ParameterDeclaration).DefaultExpression);
						output.WriteLine(";");
					}
				}
			}
			return valuesInitialized;
		}
		#endregion
		#region Helpers
		/// <summary>
		/// True for what is read and written through functions: a property, an indexer or an
		/// array element.
		/// </summary>
		private static bool hasAccessors(ResolveResult resolved) {
			return resolved is ArrayAccessResolveResult || (resolved is MemberResolveResult && ((resolved as MemberResolveResult).Member.EntityType == EntityType.Indexer || (resolved as MemberResolveResult).Member.EntityType == EntityType.Property));
		}
		/// <summary>
		/// The change that ++ or -- makes, " + 1" or " - 1"; null for any other node.
		/// </summary>
		private static string getIncrement(AstNode code) {
			if(code is UnaryOperatorExpression) {
				switch((code as UnaryOperatorExpression).Operator) {
					case UnaryOperatorType.Increment:
					case UnaryOperatorType.PostIncrement:
						return " + 1";
					case UnaryOperatorType.Decrement:
					case UnaryOperatorType.PostDecrement:
						return " - 1";
				}
			}
			return null;
		}
		/// <summary>
		/// True where an expression is written as its setter: the left of an assignment, or the
		/// operand of ++ or --.
		/// </summary>
		private static bool isAssigned(Expression code) {
			return (code.Parent is AssignmentExpression && (code.Parent as AssignmentExpression).Left == code) || getIncrement(code.Parent) != null;
		}
		/// <summary>
		/// The expression that a member access, a call or an index is made on; null for a plain
		/// name.
		/// </summary>
		private static Expression getTargetExpression(AstNode code) {
			// An invocation is looked at through its target, so for 'a.b.Foo()' the result is
			// 'a.b'.
			if(code is InvocationExpression) {
				code = (code as InvocationExpression).Target;
			}
			if(code is MemberReferenceExpression) {
				return (code as MemberReferenceExpression).Target;
			} else if(code is IndexerExpression) {
				return (code as IndexerExpression).Target;
			}
			return null;
		}
		/// <summary>
		/// Returns what makeExpression writes for an expression, without writing it.
		/// </summary>
		private string getExpressionText(Expression code) {
			// The scratch writer's own encoding decodes its bytes, so the text comes back as it
			// was written. A warning that GetReference writes during this call ends up in the
			// returned text.
			StreamWriter oldOutput = output;
			output = new StreamWriter(new MemoryStream());
			makeExpression(code);
			output.Flush();
			string text = output.Encoding.GetString((output.BaseStream as MemoryStream).ToArray());
			output = oldOutput;
			return text;
		}
		/// <summary>
		/// The id that makeIndexer gives an indexer, from the table of the class that declares it.
		/// </summary>
		private int getIndexerId(ResolveResult indexer) {
			IMember member = (indexer as MemberResolveResult).Member;
			return codeStructure[member.Namespace][GetRealName(member.DeclaringType)][member.MemberDefinition as DefaultResolvedProperty];
		}
		/// <summary>
		/// The variable of a catch clause. A clause with none binds "__exception__", so that a
		/// rethrow inside it can name it.
		/// </summary>
		private static string getCatchVariable(CatchClause clause) {
			return clause.VariableName.Length > 0 ? clause.VariableName : "__exception__";
		}
		private string getDefaultValue(KnownTypeCode typeCode = KnownTypeCode.None) {
			// The switch is on the enum name. None, String and every type not listed give 'null'.
			switch(typeCode.ToString()) {
				case "Boolean": {
						return "false";
					}
				case "Char":
				case "Byte":
				case "SByte":
				case "Int16":
				case "UInt16":
				case "Int32":
				case "UInt32":
				case "Int64":
				case "UInt64":
				case "Single":
				case "Double":
				case "Decimal": {
						return "0";
					}
				case "String":
				default: {
						return "null";
					}
			}
		}
		/// <summary>
		/// Returns the JavaScript expression for the object that owns a member. A local target is
		/// its variable name. A static member is "&lt;ns&gt;.__static__&lt;class&gt;" of the class
		/// that declares it. An instance member of the class being written is "this", and one
		/// reached through "base" is "this.__proto__". A member of another class reached from
		/// static code is that class's static object.
		/// </summary>
		public string GetReference(ResolveResult resolved, AstNode code = null) {
			// When a method group has several candidates, GetMethod takes the first one, so a
			// marker comment and a warning flag the reference.
			if(resolved is MethodGroupResolveResult && (resolved as MethodGroupResolveResult).Methods.Count() > 1) {
				output.Write("/*POTENTIALLY INACCURATE REFERENCE*/");
				Program.PrintError("warning: Potentially inaccurate reference: " + (resolved as MethodGroupResolveResult).MethodName, resolver == null ? null : resolver.UnresolvedFile.FileName, code == null ? -1 : code.StartLocation.Line, code == null ? -1 : code.StartLocation.Column);
			}
			// The target is what a member is reached on: a method group's target, the call itself
			// for a constructor call, a member's target, or an array access's array. Anything else
			// has none.
			ResolveResult target = (resolved is MethodGroupResolveResult) ? (resolved as MethodGroupResolveResult).TargetResult : ((resolved is CSharpInvocationResolveResult && (resolved as CSharpInvocationResolveResult).Member is IMethod && ((resolved as CSharpInvocationResolveResult).Member as IMethod).IsConstructor) ? resolved : ((resolved is MemberResolveResult) ? (resolved as MemberResolveResult).TargetResult : ((resolved is ArrayAccessResolveResult) ? (resolved as ArrayAccessResolveResult).Array : null)));
			if(target == null) {
				if(resolved is MemberResolveResult) {
					// A member's own declaration: "this" for an instance member, else the static
					// object of the class that declares it.
					if(!(resolved as MemberResolveResult).Member.IsStatic) {
						return "this";
					}
					return GetSafeName((resolved as MemberResolveResult).Member.Namespace) + "." + GetSafeName("__static__" + GetRealName((resolved as MemberResolveResult).Member.DeclaringType));
				} else {
					Program.PrintError("error: Unable to reference: " + resolved.GetType().Name, resolver == null ? null : resolver.UnresolvedFile.FileName, code == null ? -1 : code.StartLocation.Line, code == null ? -1 : code.StartLocation.Column);
					return "/*CANNOT REFERENCE*/";
				}
			} else {
				// A value computed by the target expression (a call, a new object, a property, an
				// element) is written as makeExpression writes that expression.
				Expression targetExpression = getTargetExpression(code);
				// A static member is in the static object of the class that declares it, also where
				// it is reached through a derived class or from an instance method.
				IMember member = GetMethod(resolved, code) ?? (resolved as MemberResolveResult)?.Member;
				IType owner = (member?.IsStatic == true) ? member.DeclaringType : target.Type;
				// When the source names a target other than this or a type, that target expression
				// is rendered on its own, so 'a.b.Foo()' yields the text for 'a.b', with any
				// properties in it read through their getters.
				if(target != resolved && targetExpression != null && !(target is TypeResolveResult) && !(target is ThisResolveResult)) {
					return getExpressionText(targetExpression);
				} else if(target is LocalResolveResult) {
					return (target as LocalResolveResult).Variable.Name;
				} else if(target is CSharpInvocationResolveResult) {
					return GetSafeName(target.Type.Namespace) + "." + GetSafeName(GetRealName(target.Type));
				} else if(target is MemberResolveResult) {
					// A member target is written as its own reference followed by its name,
					// recursing until it reaches this, a static object or a local.
					return GetReference(target, code) + "." + GetSafeName((target as MemberResolveResult).Member.Name);
				} else if(target is ThisResolveResult && (target as ThisResolveResult).CausesNonVirtualInvocation) {
					// "base." reaches the base class object that the constructor put in __proto__.
					return "this.__proto__";
				} else if(target is TypeResolveResult || currentStaticOrConst || member?.IsStatic == true || currentNamespace.Name != target.Type.Namespace || currentClass.Name != GetRealName(target.Type)) {
					return GetSafeName(owner.Namespace) + "." + GetSafeName("__static__" + GetRealName(owner));
				} else {
					return "this";
				}
			}
		}
		/// <summary>
		/// Returns the first method of a method group, warning only if the group is empty. For a
		/// member result it returns the member if it is a method. Anything else, including a field
		/// or property, gives null.
		/// </summary>
		public IMethod GetMethod(ResolveResult method, AstNode code = null) {
			if(method is MethodGroupResolveResult) {
				foreach(IMethod m in (method as MethodGroupResolveResult).Methods) {
					// The loop returns on its first element and only completes for an empty group.
					return m;
				}
				Program.PrintError("warning: Reference may be inaccurate: " + method.GetType().Name, resolver == null ? null : resolver.UnresolvedFile.FileName, code == null ? -1 : code.StartLocation.Line, code == null ? -1 : code.StartLocation.Column);
			} else if(method is MemberResolveResult) {
				return (method as MemberResolveResult).Member as IMethod;
			}
			return null;
		}
		/// <summary>
		/// Builds the JavaScript name of a member. A local keeps its own name. A method becomes
		/// '&lt;name&gt;_&lt;overload id&gt;'. For an override with overrides true, the id is that
		/// of the matching method in the nearest base class. Otherwise it comes from the current
		/// class's table, then any other class's table, then the declaring class's table. When
		/// member is given, iMember is replaced by what it resolves to.
		/// </summary>
		public string GetMemberName(ResolveResult member, IMember iMember = null, AstNode code = null, bool overrides = true) {
			if(member != null) {
				iMember = GetMethod(member, code);
				if(member is LocalResolveResult) {
					return (member as LocalResolveResult).Variable.Name;
				}
			}
			if(iMember is IMethod) {
				if(overrides && (iMember as IMethod).IsOverride) {
					// The search climbs from the declaring class and stops at System.Object, which
					// has no base. The first base method with the same name, return type and
					// parameter types gives its id. 'override int Foo(int)' over a base 'Foo_4' is
					// also 'Foo_4', so calls through this.Foo_4 reach the override.
					CodeStructure.Class from = codeStructure[iMember.Namespace][GetRealName(iMember.DeclaringType)];
					while(from.BaseType != null) {
						from = from.BaseType;
						
						foreach(KeyValuePair<IMethod, int> kvp in from.MethodIds) {
							if(kvp.Key.Name != iMember.Name)
								continue;
							if(kvp.Key.ReturnType.ReflectionName != iMember.ReturnType.ReflectionName)
								continue;
							bool match = true;
							var enu = (iMember as IMethod).Parameters.GetEnumerator();
							foreach(var p in kvp.Key.Parameters) {
								// Each base parameter needs a parameter of the same reflection
								// type at the same position in the overriding method; running out
								// of parameters is a mismatch.
								if(!enu.MoveNext() || enu.Current.Type.ReflectionName != p.Type.ReflectionName) {
									match = false;
									break;
								}
							}
							// A method with more parameters than the base method is another overload.
							if(enu.MoveNext()) {
								match = false;
							}
							// The enumerator is disposed by hand because it is not used in a
							// foreach.
							enu.Dispose();
							if(!match)
								continue;
							
							return GetSafeName(iMember.Name + "_" + kvp.Value);
						}
					}
				}
				int overload;
				// The current class is tried first, so a method of the class being written gets
				// its id without a scan of every class.
				if(currentClass != null && currentClass.TryGetMethodId(iMember as IMethod, out overload)) {
					return GetSafeName(iMember.Name + "_" + overload);
				}
				// currentClass is null during Write, so this scan is how Write finds constructor
				// names.
				foreach(KeyValuePair<string, CodeStructure.Namespace> n in codeStructure.Namespaces) {
					foreach(KeyValuePair<string, CodeStructure.Class> c in n.Value.Classes) {
						if(currentClass != c.Value && c.Value.TryGetMethodId(iMember as IMethod, out overload)) {
							return GetSafeName(iMember.Name + "_" + overload);
						}
					}
				}
			}
			// targetResult only checks that the member can be referenced: a method group's target,
			// or a member's target or the member itself. It is null for anything else.
			ResolveResult targetResult = (member is MethodGroupResolveResult) ? (member as MethodGroupResolveResult).TargetResult : ((member is MemberResolveResult) ? (((member as MemberResolveResult).TargetResult != null) ? (member as MemberResolveResult).TargetResult : member) : null);
			if(member is MemberResolveResult && iMember == null) {
				iMember = (member as MemberResolveResult).Member;
			}
			if(targetResult == null || iMember == null) {
				// With neither a target nor a member, no name can be built, and a marker comment
				// takes its place.
				Program.PrintError("error: Unable to reference: " + member.GetType().Name, resolver == null ? null : resolver.UnresolvedFile.FileName, code == null ? -1 : code.StartLocation.Line, code == null ? -1 : code.StartLocation.Column);
				return "/*CANNOT REFERENCE*/";
			} else {
				if(iMember is IMethod) {
					string memberNamespace = iMember.Namespace;
					string memberClass = GetRealName(iMember.DeclaringType);
					// The last fallback reads the declaring class's table directly.
					return GetSafeName(iMember.Name + "_" + codeStructure[memberNamespace][memberClass][iMember as IMethod]);
				} else {
					return GetSafeName(iMember.Name);
				}
			}
		}
		/// <summary>
		/// Returns '&lt;reference&gt;.&lt;name&gt;', for example 'this.Foo_1' or
		/// 'Ns.__static__Util.Max_0'.
		/// </summary>
		public string GetReferenceAndName(ResolveResult method, AstNode code = null) {
			return GetReference(method, code) + "." + GetMemberName(method, null, code, true);
		}
		/// <summary>
		/// The type name without its namespace and generic arity: 'Ns.List`1' gives 'List' and
		/// 'Ns.Outer+Inner' gives 'Outer+Inner'. This is the key that class entries are stored
		/// under, matching nameStack.
		/// </summary>
		public static string GetRealName(IType type) {
			string s = type.ReflectionName.Substring(type.Namespace.Length + 1);
			if(s.IndexOf('`') >= 0) {
				s = s.Substring(0, s.IndexOf('`'));
			}
			return s;
		}
		/// <summary>
		/// The outermost type of a nested name: 'Ns.A+B+C' gives 'A'.
		/// </summary>
		public static string GetUnnestedName(IType type) {
			string s = type.ReflectionName.Substring(type.Namespace.Length + 1);
			if(s.LastIndexOf('+') >= 0) {
				s = s.Substring(0, s.IndexOf('+'));
			}
			return s;
		}
		/// <summary>
		/// Turns namespace and nested names into single identifiers: 'My.App' becomes 'My_dot_App'
		/// and 'Outer+Inner' becomes 'Outer_plus_Inner'. Namespace and class names written into the
		/// output pass through it, so one name always maps the same way.
		/// </summary>
		public static string GetSafeName(string unsafeName) {
			return unsafeName.Replace(".", "_dot_").Replace("+", "_plus_");
		}
		#endregion
		#endregion
	}
}
