/*
 * Copies the app's bundled "css" and "fonts" asset folders into both the "Manual" and "Novedades"
 * subfolders of a "Descargas" directory under the documents folder. CopiarEstilos creates each
 * target directory first and then calls copyFilesFromAssets, which lists one asset folder and
 * copies each file that is not already there. Files that already exist are left as they are, so
 * repeated calls only fill in what is missing.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace JalriRio.Droid
{
    public static class CopyDocuments
    {
        public static void CopiarEstilos()
        {
            var folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Descargas");

            // CSS
            if (!System.IO.Directory.Exists(Path.Combine(folder, "Manual", "css")))
                System.IO.Directory.CreateDirectory(Path.Combine(folder, "Manual", "css"));
            // The directory must exist before this call, because File.Create does not create
            // missing parent directories.
            copyFilesFromAssets("css", "Manual");

            // CSS
            if (!System.IO.Directory.Exists(Path.Combine(folder, "Novedades", "css")))
                System.IO.Directory.CreateDirectory(Path.Combine(folder, "Novedades", "css"));
            copyFilesFromAssets("css", "Novedades");

            // Fonts
            if (!System.IO.Directory.Exists(Path.Combine(folder, "Manual", "fonts")))
                System.IO.Directory.CreateDirectory(Path.Combine(folder, "Manual", "fonts"));
            copyFilesFromAssets("fonts", "Manual");

            // Fonts
            if (!System.IO.Directory.Exists(Path.Combine(folder, "Novedades", "fonts")))
                System.IO.Directory.CreateDirectory(Path.Combine(folder, "Novedades", "fonts"));
            copyFilesFromAssets("fonts", "Novedades");
        }

        static void copyFilesFromAssets(string assetFolder, string destinationFolder)
        {
            var folder = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Descargas");

            foreach (var file in Android.App.Application.Context.Assets.List(assetFolder))
            {
                // The asset folder name is reused as the last subfolder, so file "a.css" from
                // "css" for "Manual" lands at Descargas/Manual/css/a.css.
                var fileName = Path.Combine(folder, destinationFolder, assetFolder, file);

                // Existing files are skipped, so a changed asset does not replace a copy made
                // earlier.
                if (!File.Exists(fileName))
                {
                    using (var asset = Android.App.Application.Context.Assets.Open(assetFolder + "/" + file))
                    {
                        using (var output = File.Create(fileName))
                            asset.CopyTo(output);
                        asset.Close();
                    }
                }
            }
        }
    }
}
