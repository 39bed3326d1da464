using System.IO;
using System;
using System.IO.Compression;

namespace LocalBackend;

public class Backup
{
    /// <summary>
    /// Copies data.db and its -shm and -wal companions into data/temp, zips the copies to
    /// data/data.zip and returns the zip bytes. Files that are absent are skipped, so the archive
    /// can contain fewer files or none.
    /// </summary>
    public byte[] CreateBackup()
    {
        string[] filesToAdd =
        {
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "data.db"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "data.db-shm"),
                Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "data.db-wal"),
        };

        string zipFileName = "data.zip";

        string zipFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", zipFileName);
        string tempDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "temp");

        byte[] data = new byte[0];

        string[] newFilePaths = new string[filesToAdd.Length];

        try
        {
            // An old archive is removed first, so a failed run never leaves a stale zip that looks
            // like the current one.
            if (File.Exists(zipFilePath))
            {
                File.Delete(zipFilePath);
            }
            Directory.CreateDirectory(tempDirectory);

            // Kopiert die Dateien in das Temp-Verzeichnis mit ihren ursprünglichen Namen
            newFilePaths = new string[filesToAdd.Length];
            // The zip is built from copies rather than from the live database files.
            for (int i = 0; i < filesToAdd.Length; i++)
            {
                var filePath = filesToAdd[i];

                // A missing file leaves a null slot in newFilePaths; both later loops skip null or
                // empty entries.
                if (File.Exists(filePath))
                {
                    // Extrahiert den Dateinamen aus dem Pfad
                    string originalFileName = Path.GetFileName(filePath);

                    // Erstellt den neuen Pfad für die kopierte Datei
                    string newFilePath = Path.Combine(tempDirectory, originalFileName);

                    // Kopiert die Datei ins Temp-Verzeichnis
                    File.Copy(filePath, newFilePath, true);

                    // Speichert den Pfad der neuen Datei im Array für die Zip-Datei
                    newFilePaths[i] = newFilePath;
                }
            }

            // Erstellt die Zip-Datei
            using (FileStream zipStream = new FileStream(zipFilePath, FileMode.Create))
            {
                using (ZipArchive archive = new ZipArchive(zipStream, ZipArchiveMode.Create))
                {
                    // Fügt die neuen (kopierten) Dateien zur Zip-Datei hinzu
                    foreach (string filePath in newFilePaths)
                    {
                        if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                        {
                            // Fügt die Datei in die Zip-Archiv-Datei hinzu
                            string entryName = Path.GetFileName(filePath);
                            archive.CreateEntryFromFile(filePath, entryName);
                        }
                    }
                }
            }

            // Löscht die temporären Dateien
            foreach (var filePath in newFilePaths)
            {
                // Only the copied files are deleted; the temp directory itself and data.zip stay
                // on disk.
                if (!string.IsNullOrEmpty(filePath) && File.Exists(filePath))
                {
                    File.Delete(filePath); // Löscht die temporäre Datei
                }
            }

            // Read only after both using blocks have closed the archive, so the bytes form a
            // complete zip.
            data = File.ReadAllBytes(zipFilePath);
        }
        catch (Exception)
        {
            throw;
        }

        return data;
    }

    /// <summary>
    /// Moves every top-level file in data/import into data, replacing same-named files such as the
    /// live database. It does not unzip, so the files must already be extracted. A missing import
    /// folder is created, and an empty one is left in place.
    /// </summary>
    public void ImportBackup()
    {
        string sourceDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "import");
        string destinationDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        if (!Directory.Exists(sourceDirectory))
        {
            Directory.CreateDirectory(sourceDirectory);
        }

        string[] filesToTransfer = Directory.GetFiles(sourceDirectory);

        if (filesToTransfer == null || filesToTransfer.Length == 0)
        {
            return;
        }

        // Verschiebe die Dateien mit ihren ursprünglichen Dateinamen ins Zielverzeichnis
        foreach (var filePath in filesToTransfer)
        {
            string fileName = Path.GetFileName(filePath); // Dateiname (inkl. Erweiterung)
            string destinationFilePath = Path.Combine(destinationDirectory, fileName); // Ziel-Dateipfad

            File.Move(filePath, destinationFilePath, overwrite: true); // Datei verschieben (ersetzen, falls vorhanden)
        }

        // Subdirectories of import are never moved, and this recursive delete discards them.
        Directory.Delete(sourceDirectory, true);
    }
}
