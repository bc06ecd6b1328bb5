// Stand-in for RazorEngine.Templating.RazorEngineService (RazorEngine 3.5+): compiles and runs a Razor
// template against a model with RazorEngine 3.3.0's TemplateService.
using System;
using System.CodeDom.Compiler;
using System.Linq;
using System.Reflection;
using Microsoft.CSharp;
using RazorEngine.Compilation;
using RazorEngine.Compilation.CSharp;
using RazorEngine.Configuration;

namespace RazorEngine.Templating
{
    public class RazorEngineService : IDisposable
    {
        private readonly TemplateService _templateService =
            new TemplateService(new TemplateServiceConfiguration { CompilerServiceFactory = new CompilerServiceFactory() });

        public static RazorEngineService Create()
        {
            return new RazorEngineService();
        }

        /// <summary>
        /// Compiles templateSource under the cache key name for modelType and returns its output for model.
        /// </summary>
        public string RunCompile(string templateSource, string name, Type modelType, object model)
        {
            _templateService.Compile(templateSource, modelType, name);
            return _templateService.Run(name, model, null);
        }

        public void Dispose()
        {
            _templateService.Dispose();
        }

        private class CompilerServiceFactory : ICompilerServiceFactory
        {
            public ICompilerService CreateCompilerService(Language language)
            {
                return new CompilerService();
            }
        }

        /// <summary>
        /// 3.3.0's C# compiler service fails a template on any compiler message, warnings included. Under Mono the
        /// System.Memory/System.Buffers copies loaded beside mscorlib (which has Span too) always draw warning
        /// CS1685, so here only errors fail the template.
        /// </summary>
        private class CompilerService : CSharpDirectCompilerService
        {
            public override Tuple<Type, Assembly> CompileType(TypeContext context)
            {
                var unit = GetCodeCompileUnit(context.ClassName, context.TemplateContent, context.Namespaces,
                    context.TemplateType, context.ModelType);
                var parameters = new CompilerParameters { GenerateInMemory = true, CompilerOptions = "/target:library /optimize" };
                parameters.ReferencedAssemblies.AddRange(CompilerServicesUtility.GetLoadedAssemblies()
                    .Where(a => !a.IsDynamic && !string.IsNullOrEmpty(a.Location))
                    .GroupBy(a => a.GetName().Name).Select(g => g.First().Location)
                    .Concat(IncludeAssemblies())
                    .Distinct(StringComparer.OrdinalIgnoreCase).ToArray());

                using (var provider = new CSharpCodeProvider())
                {
                    var results = provider.CompileAssemblyFromDom(parameters, unit);
                    if (results.Errors.HasErrors)
                        throw new InvalidOperationException("Unable to compile template: " + string.Join("; ",
                            results.Errors.Cast<CompilerError>().Where(e => !e.IsWarning).Select(e => e.ToString())));
                    var assembly = results.CompiledAssembly;
                    return Tuple.Create(assembly.GetType("CompiledRazorTemplates.Dynamic." + context.ClassName), assembly);
                }
            }
        }
    }
}
