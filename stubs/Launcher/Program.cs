// Stand-in for the Android launcher: does the host's part and no more. It points HOME at an
// app-data folder (the app's own folder, Environment.SpecialFolder.Personal, is HOME/Documents here), starts the MainLauncher activity as Android would, waits until
// the start page leaves its loading state or the app closes, prints what the start showed and exits.
using System;
using System.IO;
using System.Reflection;
using StandIn;

static class Program
{
    static int Main(string[] args)
    {
        string datos = Path.GetFullPath(args.Length > 0 ? args[0] : "datos-app");
        Directory.CreateDirectory(datos);
        Environment.SetEnvironmentVariable("HOME", datos);
        Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Personal, Environment.SpecialFolderOption.Create));
        Console.WriteLine("[host] carpeta de la app: " + Environment.GetFolderPath(Environment.SpecialFolder.Personal));

        Assembly.Load("JalriRioDroid");
        var actividad = Host.Iniciar();
        bool listo = Host.Esperar(() => actividad.IsFinishing || !Host.Cargando(), 120);

        if (actividad.IsFinishing)
            Console.WriteLine("[host] la app se cerró.");
        else
            Console.WriteLine("[host] " + (listo ? "la app dejó de cargar y muestra " : "la app sigue cargando: ") + Host.Describir());
        return listo ? 0 : 1;
    }
}
