/*
 * Keeps a local folder of MQL indicator sources in step with an FTP conversion service, using
 * .Indicators.MQL remote file names. A changed folder, judged by comparing its packed MD5 with a
 * saved hash, is packed, gzip-compressed, encrypted and uploaded together with the encrypted key
 * and the hash. A converted package is downloaded and unpacked when its remote MD5 differs from
 * the local converted folder. Watcher events only record the time of the latest change. A
 * one-second timer uploads after five quiet seconds and polls for converted output at most once a
 * minute while sources exist.
 */
#region System
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
#endregion
#region Project
using EvlaLia.Misc;
using EvlaLia.Threads;
#endregion
namespace EvlaLia.Windows.Converter.MQL;
public class MqlIndicatorsManager : IDisposable
{
    public readonly string SourceFolder;
    public readonly string ConvertedFolder;

    private readonly FileSystemWatcher SourceFolderWatcher;
    private readonly BackgroundTimer Timer;

    /// <summary>
    /// Applied to every WebClient when it is created, so an assignment affects only transfers that
    /// start later.
    /// </summary>
    public WebProxy Proxy;

    /// <summary>
    /// Holds DateTime.MinValue while no change is pending.
    /// </summary>
    private DateTime LastSourceChangeDateTime = DateTime.MinValue;
    /// <summary>
    /// DateTime.MinValue forces a converted-files check on the first timer tick.
    /// </summary>
    private DateTime LastConvertedFilesCheck = DateTime.MinValue;

    public MqlIndicatorsManager(string sourceFolder, string convertedFolder)
    {
        SourceFolder = sourceFolder.CreateDirectory();
        ConvertedFolder = convertedFolder.CreateDirectory();

        // Runs before the watcher exists, covering changes made while no instance was watching;
        // failures are swallowed by the empty handler.
        if (IsSourceFolderUpdated)
        {
            Background.Run(UploadSourceFiles, exception => { });
        }

        // Every watcher event only records the time. Whether anything is uploaded is decided later
        // by the hash comparison in OnTimer.
        SourceFolderWatcher = new FileSystemWatcher() { Path = SourceFolder, NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess, Filter = "*.*", EnableRaisingEvents = true };
        SourceFolderWatcher.Created += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };
        SourceFolderWatcher.Changed += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };
        SourceFolderWatcher.Deleted += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };
        SourceFolderWatcher.Renamed += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };

        Timer = new BackgroundTimer() { TimeSpan = TimeSpan.FromSeconds(1), Action = OnTimer, IsActive = true };
    }

    /// <summary>
    /// Each source Bar.mq4 yields a status object whose converted base path is ConvertedFolder/Bar;
    /// the directory is listed when enumeration begins.
    /// </summary>
    public IEnumerable<MqlIndicatorManager> Indicators
    {
        get
        {
            foreach (var sourceFilePath in Directory.GetFiles(SourceFolder, "*.mq4"))
            {
                yield return new MqlIndicatorManager(sourceFilePath, ConvertedFolder.CombinePath(sourceFilePath.GetFileNameWithoutExtension()));
            }
        }
    }

    /// <summary>
    /// Stored as folder path plus ".md5", outside the watched folder, so saving it neither fires
    /// the watcher nor alters the packed content.
    /// </summary>
    private string LastSourceFolderMD5
    {
        get => (SourceFolder + ".md5").ReadAllText(null);
        set => (SourceFolder + ".md5").WriteAllText(value);
    }

    /// <summary>
    /// An empty folder with no saved hash is not an update; an empty folder after an earlier upload
    /// is.
    /// </summary>
    private bool IsSourceFolderUpdated
    {
        get
        {
            if (!LastSourceFolderMD5.HasValue() && SourceFolder.IsDirectoryEmpty())
            {
                return false;
            }

            return SourceFolder.PackDirectory().Md5() != LastSourceFolderMD5;
        }
    }

    /// <summary>
    /// Hash saved locally only after the key, the package and the remote hash have all been
    /// uploaded, so a throw partway leaves the folder marked as changed.
    /// </summary>
    private void UploadSourceFiles()
    {
        var packed = SourceFolder.PackDirectory();

        // Uploads the EncryptionKey encrypted with the PublicKey, which the package uploaded next
        // is encrypted with.
        UploadFile(Program.Settings.InstallationID + ".key", Crypto.EncryptWithPublicKey(Program.Settings.PublicKey, Program.Settings.EncryptionKey));
        UploadFile(Program.Settings.InstallationID + ".Indicators.MQL.gz", packed.CompressGZip().Encrypt(Program.Settings.EncryptionKey));
        UploadFile(Program.Settings.InstallationID + ".Indicators.MQL.md5", packed.Md5().ToBytes());

        LastSourceFolderMD5 = packed.Md5();
    }

    private void UploadFile(string fileName, byte[] content)
    {
        var tempFile = Program.Settings.TempFolder.CombinePath(Guid.NewGuid().ToString());
        tempFile.WriteAllBytes(content);

        using (var client = new WebClient() { Proxy = Proxy, Credentials = new NetworkCredential(Program.Settings.UploadFtpLogin, Program.Settings.UploadFtpPassword) })
        {
            client.UploadFile("ftp://" + Program.Settings.UploadFtpServer + "/" + fileName, "STOR", tempFile);
        }

        tempFile.DeleteFile(false);
    }

    /// <summary>
    /// Returns early when the remote hash has no value, when it already equals the converted
    /// folder's packed MD5, or when the package download fails.
    /// </summary>
    private void DownloadConvertedFiles()
    {
        var remoteMd5 = DownloadFile(Program.Settings.InstallationID + ".Indicators.MQL.Converted.md5").ToUTF8String();
        if (!remoteMd5.HasValue())
        {
            return;
        }

        if (ConvertedFolder.PackDirectory().Md5() == remoteMd5)
        {
            return;
        }

        var content = DownloadFile(Program.Settings.InstallationID + ".Indicators.MQL.Converted.gz");

        if (content == null)
        {
            return;
        }

        // Undoes the upload's order: decrypt with the shared key first, then gunzip.
        var unpacked = content.Decrypt(Program.Settings.EncryptionKey).DecompressGZip();

        ConvertedFolder.DeleteDirectory(false);
        ConvertedFolder.DeleteFilesInDirectory();
        ConvertedFolder.UnpackDirectory(unpacked);
    }

    /// <summary>
    /// Catches every exception and returns null, so callers treat a missing file and a network
    /// failure alike.
    /// </summary>
    private byte[] DownloadFile(string fileName)
    {
        try
        {
            var tempFile = Program.Settings.TempFolder.CombinePath(Guid.NewGuid().ToString());

            using (var client = new WebClient() { Proxy = Proxy, Credentials = new NetworkCredential(Program.Settings.DownloadFtpLogin, Program.Settings.DownloadFtpPassword) })
            {
                client.DownloadFile("ftp://" + Program.Settings.DownloadFtpServer + "/" + fileName, tempFile);
            }

            var content = tempFile.ReadAllBytes(null);

            tempFile.DeleteFile(false);

            return content;
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Waits until more than 5 s have passed since the latest change. The stamp is cleared only if
    /// no event arrived during the upload, so edits made mid-upload get their own pass.
    /// </summary>
    private void OnTimer()
    {
        if (LastSourceChangeDateTime != DateTime.MinValue)
        {
            var changeDateTime = LastSourceChangeDateTime;
            if ((DateTime.Now - changeDateTime).TotalSeconds > 5)
            {
                if (IsSourceFolderUpdated)
                {
                    UploadSourceFiles();
                }

                if (LastSourceChangeDateTime == changeDateTime)
                {
                    LastSourceChangeDateTime = DateTime.MinValue;
                }
            }
        }

        // Polling is skipped while the source folder is empty; otherwise it runs on the first tick
        // and then after more than 60 s, whether or not anything was downloaded.
        if (SourceFolder.IsDirectoryEmpty() == false)
        {
            if ((LastConvertedFilesCheck == DateTime.MinValue) || ((DateTime.Now - LastConvertedFilesCheck).TotalSeconds > 60))
            {
                DownloadConvertedFiles();

                LastConvertedFilesCheck = DateTime.Now;
            }
        }
    }

    public void Dispose()
    {
        SourceFolderWatcher.Dispose();
        Timer.Dispose();
    }
}
