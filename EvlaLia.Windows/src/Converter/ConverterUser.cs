/*
 * Represents one user by ID. It maps that ID to a home folder under Users and to file names in the
 * FTP upload and download folders, and moves encrypted, gzip-compressed folder archives between
 * them. Unpack methods replace a source folder with the decrypted uploaded archive, unless the
 * uploaded MD5 already matches the folder's packed content. Pack methods write the converted
 * folder as an encrypted archive plus an MD5 file when its content has changed. The per-user key
 * comes from decrypting the uploaded .key file with the converter's private key. Unpacking stops
 * when that key cannot be recovered.
 */
using EvlaLia.Misc;
using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using EvlaLia;

namespace EvlaLia.Windows.Converter
{
    public class ConverterUser
    {
        public readonly Converter Converter;
        public readonly string ID;

        public ConverterUser(Converter converter, string id)
        {
            Converter = converter;
            ID = id;
        }

        /// <summary>
        /// The ID is the base file name in the FTP folders, with a suffix per artefact; ID "5"
        /// gives "5.key" and "5.Indicators.MQL.gz".
        /// </summary>
        private string FtpUpload_FilePath => Converter.FtpUploadFolder.CombinePath(ID);
        public string FtpUpload_Key_FilePath => FtpUpload_FilePath + ".key";

        private string FtpDownload_FilePath => Converter.FtpDownloadFolder.CombinePath(ID);

        public string HomeFolder => Converter.UsersFolder.CombinePath(ID).CreateDirectory();

        private string NameFilePath => HomeFolder.CombinePath("Name");

        public string Name
        {
            // The display name lives in a Name file in the home folder, with the ID passed to
            // ReadAllText as its default.
            get => NameFilePath.ReadAllText(ID);

            set
            {
                // An empty or null value deletes the file instead of writing empty text, so the
                // getter falls back to its default.
                if (value.HasValue())
                    NameFilePath.WriteAllText(value);
                else
                    NameFilePath.DeleteFile();
            }
        }

        // Indicators

        public string IndicatorsFolder => HomeFolder.CombinePath("Indicators");

        public string Indicators_Mql_Source_Folder => IndicatorsFolder.CombinePath("MQL").CreateDirectory();
        public string Indicators_Mql_Converted_Folder => IndicatorsFolder.CombinePath("MQL.Converted").CreateDirectory();
        public string Indicators_Mql_Debug_Folder => IndicatorsFolder.CombinePath("MQL.Debug").CreateDirectory();

        public string FtpDownload_Indicators_Mql_Converted_FilePath => FtpDownload_FilePath + ".Indicators.MQL.Converted.gz";
        public string FtpDownload_Indicators_Mql_Converted_MD5_FilePath => FtpDownload_FilePath + ".Indicators.MQL.Converted.md5";

        public string FtpUpload_Indicators_Mql_Source_FilePath => FtpUpload_FilePath + ".Indicators.MQL.gz";
        public string FtpUpload_Indicators_Mql_MD5_FilePath => FtpUpload_FilePath + ".Indicators.MQL.md5";

        public ConverterFolder MqlIndicatorsSourceFolder => new ConverterFolder(this, Indicators_Mql_Source_Folder);

        // Experts

        public string ExpertsFolder => HomeFolder.CombinePath("Experts");

        public string Experts_Mql_Source_Folder => ExpertsFolder.CombinePath("MQL").CreateDirectory();
        public string Experts_Mql_Converted_Folder => ExpertsFolder.CombinePath("MQL.Converted").CreateDirectory();
        public string Experts_Mql_Debug_Folder => ExpertsFolder.CombinePath("MQL.Debug").CreateDirectory();

        public string FtpDownload_Experts_Mql_Converted_FilePath => FtpDownload_FilePath + ".Experts.MQL.Converted.gz";
        public string FtpDownload_Experts_Mql_Converted_MD5_FilePath => FtpDownload_FilePath + ".Experts.MQL.Converted.md5";

        public string FtpUpload_Experts_Mql_Source_FilePath => FtpUpload_FilePath + ".Experts.MQL.gz";
        public string FtpUpload_Experts_Mql_MD5_FilePath => FtpUpload_FilePath + ".Experts.MQL.md5";

        public ConverterFolder MqlExpertsSourceFolder => new ConverterFolder(this, Experts_Mql_Source_Folder);

        public string EncryptionKey
        {
            get
            {
                try
                {
                    // Any exception while reading or decrypting the key file yields null, and
                    // callers treat null as having no key.
                    return Crypto.DecryptWithPrivateKey(Converter.PrivateKey, FtpUpload_Key_FilePath.ReadAllBytes());
                }
                catch
                {
                    return null;
                }
            }
        }

        public void UnpackIndicators_Mql_Source_Folder()
        {
            // Hashes the packed current folder, not the archive file; a match with the uploaded
            // MD5 means the folder already holds that upload.
            if (Indicators_Mql_Source_Folder.PackDirectory().Md5() == FtpUpload_Indicators_Mql_MD5_FilePath.ReadAllText())
                return;

            try
            {
                // The key is decrypted again on each property access, here and once more below.
                if (EncryptionKey == null)
                    return;

                // Decrypts and then decompresses, the reverse of the compress-then-encrypt order
                // used when packing.
                var zip = FtpUpload_Indicators_Mql_Source_FilePath.ReadAllBytes().Decrypt(EncryptionKey).DecompressGZip();

                // Old contents are removed so files dropped from the upload do not linger; if zip
                // is null the folder ends up empty, because reading the path property recreates
                // it.
                Indicators_Mql_Source_Folder.DeleteFilesInDirectory();
                Indicators_Mql_Source_Folder.DeleteDirectory();

                if (zip != null)
                    Indicators_Mql_Source_Folder.UnpackDirectory(zip);
            }
            catch
            {
                // Noop
            }
        }

        public void PackIndicators_Mql_Converted_Folder()
        {
            var zip = Indicators_Mql_Converted_Folder.PackDirectory();
            // When packing yields no bytes, nothing is written.
            if (zip.Length == 0)
                return;
            // Unchanged output matches the last written MD5, so it is neither rewritten nor sent
            // again.
            if (zip.Md5() == FtpDownload_Indicators_Mql_Converted_MD5_FilePath.ReadAllText())
                return;

            // The archive is written before its MD5, so the MD5 file only records content already
            // on disk.
            FtpDownload_Indicators_Mql_Converted_FilePath.WriteAllBytes(zip.CompressGZip().Encrypt(EncryptionKey));
            FtpDownload_Indicators_Mql_Converted_MD5_FilePath.WriteAllText(zip.Md5());
        }

        /// <summary>
        /// Mirrors the indicator unpack over the expert folders and files.
        /// </summary>
        public void UnpackExperts_Mql_Source_Folder()
        {
            if (Experts_Mql_Source_Folder.PackDirectory().Md5() == FtpUpload_Experts_Mql_MD5_FilePath.ReadAllText())
                return;

            try
            {
                if (EncryptionKey == null)
                    return;

                var zip = FtpUpload_Experts_Mql_Source_FilePath.ReadAllBytes().Decrypt(EncryptionKey).DecompressGZip();

                Experts_Mql_Source_Folder.DeleteFilesInDirectory();
                Experts_Mql_Source_Folder.DeleteDirectory();

                if (zip != null)
                    Experts_Mql_Source_Folder.UnpackDirectory(zip);
            }
            catch
            {
                // Noop
            }
        }

        /// <summary>
        /// Mirrors the indicator pack over the expert folders and files.
        /// </summary>
        public void PackExperts_Mql_Converted_Folder()
        {
            var zip = Experts_Mql_Converted_Folder.PackDirectory();
            if (zip.Length == 0)
                return;
            if (zip.Md5() == FtpDownload_Experts_Mql_Converted_MD5_FilePath.ReadAllText())
                return;

            FtpDownload_Experts_Mql_Converted_FilePath.WriteAllBytes(zip.CompressGZip().Encrypt(EncryptionKey));
            FtpDownload_Experts_Mql_Converted_MD5_FilePath.WriteAllText(zip.Md5());
        }
    }
}
