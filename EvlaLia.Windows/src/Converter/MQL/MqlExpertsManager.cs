/*
 * Keeps a local folder of MQL expert sources in step with an FTP conversion service. When the
 * folder's packed MD5 differs from the hash saved beside it, the folder is packed, compressed,
 * encrypted and uploaded. When the remote converted MD5 differs from the local converted folder,
 * the converted package is downloaded into that folder. A FileSystemWatcher only records when the
 * latest change happened, and a one-second BackgroundTimer does the work. The constructor also
 * starts an upload on a background task when the hash already differs.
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
public class MqlExpertsManager : IDisposable
{
    public readonly string SourceFolder;
    public readonly string ConvertedFolder;

    /// <summary>
    /// Read each time a WebClient is built, so a new value applies from the next transfer on.
    /// </summary>
    public WebProxy Proxy;

    private readonly FileSystemWatcher SourceFolderWatcher;

    private readonly BackgroundTimer Timer;

    /// <summary>
    /// DateTime.MinValue means no change is pending; watcher events set it and OnTimer clears it.
    /// </summary>
    private DateTime LastSourceChangeDateTime = DateTime.MinValue;
    private DateTime LastConvertedFilesCheck = DateTime.MinValue;

    public MqlExpertsManager(string sourceFolder, string convertedFolder)
    {
        SourceFolder = sourceFolder.CreateDirectory();
        ConvertedFolder = convertedFolder.CreateDirectory();

        // The empty handler drops any failure. Because the saved hash is written only after all
        // uploads return, the folder still counts as changed afterwards.
        if (IsSourceFolderUpdated)
        {
            Background.Run(UploadSourceFiles, exception => { });
        }

        // Only the top level is watched. LastAccess means plain reads also record a change, but
        // the hash check in OnTimer stops those from causing an upload.
        SourceFolderWatcher = new FileSystemWatcher() { Path = SourceFolder, NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess, Filter = "*.*", EnableRaisingEvents = true };
        SourceFolderWatcher.Created += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };
        SourceFolderWatcher.Changed += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };
        SourceFolderWatcher.Deleted += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };
        SourceFolderWatcher.Renamed += (sender, args) => { LastSourceChangeDateTime = DateTime.Now; };

        Timer = new BackgroundTimer() { TimeSpan = TimeSpan.FromSeconds(1), Action = OnTimer, IsActive = true };
    }

    /// <summary>
    /// Lists the folder again on each enumeration; a source Foo.mq4 maps to the converted base path
    /// ConvertedFolder/Foo.
    /// </summary>
    public IEnumerable<MqlExpertManager> Experts
    {
        get
        {
            foreach (var sourceFilePath in Directory.GetFiles(SourceFolder, "*.mq4"))
            {
                yield return new MqlExpertManager(sourceFilePath, ConvertedFolder.CombinePath(sourceFilePath.GetFileNameWithoutExtension()));
            }
        }
    }

    /// <summary>
    /// Kept in a sibling file (folder Experts uses Experts.md5), so writing it changes neither the
    /// packed content nor the watched folder.
    /// </summary>
    private string LastSourceFolderMD5
    {
        get => (SourceFolder + ".md5").ReadAllText(null);
        set => (SourceFolder + ".md5").WriteAllText(value);
    }

    /// <summary>
    /// Returns false only when no hash was ever saved and the folder is empty. Emptying a folder
    /// that was uploaded before therefore counts as an update.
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
    /// Packs once, so the encrypted package and the uploaded hash describe the same snapshot. The
    /// local hash is saved last, after all three uploads have returned.
    /// </summary>
    private void UploadSourceFiles()
    {
        var packed = SourceFolder.PackDirectory();

        UploadFile(Program.Settings.InstallationID + ".key", Crypto.EncryptWithPublicKey(Program.Settings.PublicKey, Program.Settings.EncryptionKey));
        UploadFile(Program.Settings.InstallationID + ".Experts.MQL.gz", packed.CompressGZip().Encrypt(Program.Settings.EncryptionKey));
        UploadFile(Program.Settings.InstallationID + ".Experts.MQL.md5", packed.Md5().ToBytes());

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

    private void DownloadConvertedFiles()
    {
        var remoteMd5 = DownloadFile(Program.Settings.InstallationID + ".Experts.MQL.Converted.md5").ToUTF8String();
        if (!remoteMd5.HasValue())
        {
            return;
        }

        // A match means the converted folder already equals the remote package, so nothing more is
        // downloaded.
        if (ConvertedFolder.PackDirectory().Md5() == remoteMd5)
        {
            return;
        }

        var content = DownloadFile(Program.Settings.InstallationID + ".Experts.MQL.Converted.gz");

        if (content == null)
        {
            return;
        }

        // Decrypts, then decompresses: the reverse of the compress-then-encrypt order used for
        // uploads.
        var unpacked = content.Decrypt(Program.Settings.EncryptionKey).DecompressGZip();

        ConvertedFolder.DeleteDirectory(false);
        ConvertedFolder.DeleteFilesInDirectory();
        ConvertedFolder.UnpackDirectory(unpacked);
    }

    /// <summary>
    /// Any failure, such as a missing remote file, yields null instead of an exception. Downloads
    /// use the download server and login, separate from the upload ones.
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
    /// Debounces changes: with edits at t=0 s and t=3 s, the first tick after t=8 s uploads. The
    /// stamp is copied first, so an event that arrives during the upload is not cleared and causes
    /// another pass.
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

        // The first tick checks at once, and later ones after more than 60 s. The time is recorded
        // even when DownloadConvertedFiles returns early.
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
