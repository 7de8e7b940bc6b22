/*
 * Runs each test body inside its own collectible load context, so the game's statics are created
 * anew. Test parallelization is disabled for the whole assembly, so bodies run one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Runs a test body in a fresh load context, so the game's static state starts anew as in a new
// program start.
public static class Isolated
{
    class Context : AssemblyLoadContext
    {
        public Context() : base(true) { }

        /// <summary>
        /// Loads each assembly found beside the tests into this context, giving it its own statics.
        /// Xunit assemblies and names with no file there return null and resolve from the default
        /// context, so Assert stays shared with the runner.
        /// </summary>
        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) && !name.Name.StartsWith("xunit") ? LoadFromAssemblyPath(path) : null;
        }
    }

    public static void Run(Type type, string method)
    {
        Server.Start();
        var context = new Context();
        var stdout = Console.Out;
        try
        {
            // The type is looked up again in the copy loaded here; calling the original type would
            // use the default context's statics.
            var copy = context.LoadFromAssemblyPath(type.Assembly.Location).GetType(type.FullName);
            copy.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the test's own exception with its stack trace, so the failed assertion is
            // reported instead of the reflection wrapper.
            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            // Console output is restored before unloading, in case the body redirected it.
            Console.SetOut(stdout);
            context.Unload();
        }
    }
}
