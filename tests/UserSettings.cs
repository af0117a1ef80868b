using System;
using System.IO;
using System.Reflection;

namespace System.Runtime.CompilerServices
{
    // The compiler's mark of a module initializer (net48 does not hold it).
    [AttributeUsage(AttributeTargets.Method)]
    sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Tests
{
    /// <summary>
    /// The add-in's settings go to a folder of the test run's own (XDG_CONFIG_HOME, Mono's ApplicationData: "config" beside
    /// the tests, emptied as each run starts), so that tests leave the user's settings as they found them. So do Mono's
    /// file dialogs' (their last folder and files, kept in ~/.mono/mwf_config; a last folder since deleted makes a save
    /// dialog refuse every name).
    /// </summary>
    static class UserSettings
    {
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Isolate()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config");
            if (Directory.Exists(folder))
                Directory.Delete(folder, true);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Directory.CreateDirectory(folder).FullName);
            Assembly forms = typeof(System.Windows.Forms.Form).Assembly;
            Type config = forms.GetType("System.Windows.Forms.MWFConfig"), instance = forms.GetType("System.Windows.Forms.MWFConfig+MWFConfigInstance");
            config?.GetField("Instance", BindingFlags.NonPublic | BindingFlags.Static)
                .SetValue(null, Activator.CreateInstance(instance, BindingFlags.Public | BindingFlags.Instance, null, new object[] { Path.Combine(folder, "mwf_config") }, null));
        }
    }
}
