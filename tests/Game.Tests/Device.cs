using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;

namespace Game.Tests
{
    /// <summary>
    /// One run of the game on the device, as a new process would have it: the game, the engine
    /// stand-in and these tests are loaded afresh, so no static of an earlier run is left. The
    /// device's data folder and the server stand-in outlive it.
    /// </summary>
    public sealed class Device : AssemblyLoadContext
    {
        static readonly string[] Fresh = { "Game", "Stubs", "Example", "Game.Tests" };

        Device() : base(isCollectible: true) { }

        protected override Assembly Load(AssemblyName name)
        {
            if (Array.IndexOf(Fresh, name.Name) < 0) return null;
            return LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, name.Name + ".dll"));
        }

        /// <summary>Runs a static method of the tests in a new run; its arguments and result must be plain values.</summary>
        public static T Run<T>(Delegate body, params object[] args)
        {
            var device = new Device();
            try
            {
                MethodInfo method = body.Method;
                Type type = device.LoadFromAssemblyName(method.DeclaringType.Assembly.GetName()).GetType(method.DeclaringType.FullName);
                return (T)type.GetMethod(method.Name, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, args);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally
            {
                device.Unload();
            }
        }
    }
}
