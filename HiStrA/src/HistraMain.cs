using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace HiStrA
{
  public static class HistraMain
  {
    static Dictionary<String, Assembly> assemblyCache = new Dictionary<String, Assembly>();
    [STAThread]
    public static void Main()
    {
      System.Windows.Application app = new System.Windows.Application();

      // Registered before the window is created so its dependencies can already be resolved.
      AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

      if (Licensed())
        app.Run(new WindowsHistra.MainWindow());
    }

    /// <summary>
    /// Without a licence the activation form opens: its start button runs the program as Demo, its
    /// close button ends it. The licence stand-ins refuse every key, so no licence is ever valid.
    /// </summary>
    static bool Licensed()
    {
      if (UtilityLibrary.Ordering.CheckLicense(out _, out _, out _, out _))
        return true;
      var form = new UtilityLibrary.frmActiveLicense();
      form.Prepare(System.Drawing.Icon.ExtractAssociatedIcon(Assembly.GetEntryAssembly().Location), null, UtilityLibrary.Ordering.B);
      form.ShowDialog();
      return !form.dontRun;
    }

    private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
    {
      if (!assemblyCache.ContainsKey(args.Name))
      {
        String fileName = args.Name.Split(',')[0] + ".dll";
        // Probes ApplicationBase\x64 or \x86 by process bitness, so one install can ship both
        // native-bound builds of a library.
        String path = Path.Combine(AppDomain.CurrentDomain.SetupInformation.ApplicationBase, Environment.Is64BitProcess ? "x64" : "x86", fileName);
        // Misses are cached as null too, so repeated requests for an absent assembly skip the disk
        // check and keep failing.
        assemblyCache[args.Name] = File.Exists(path) ? Assembly.LoadFile(path) : null;
      }

      return assemblyCache[args.Name];
    }
  }
}
