/*
 * Models a directory tree as lazily built nodes. A root node is made from a user and an absolute
 * path, and a child node from its parent and a name. A child's user, absolute path and
 * slash-separated relative path are all found by walking up the parent chain. Folders, Files and
 * AllFiles list the disk on each enumeration, and AllFiles yields subfolder files depth-first
 * before the folder's own files.
 */
using System.Collections.Generic;
using System.IO;
using EvlaLia.Windows.Converter.MQL.Files;

namespace EvlaLia.Windows.Converter
{
    public class ConverterFolder
    {
        public readonly ConverterFolder Parent;
        private readonly ConverterUser _user;
        public readonly string Name;
        private readonly string _absolutePath;

        public ConverterFolder(ConverterUser user, string absolutePath)
        {
            _user = user;
            _absolutePath = absolutePath;
            Name = _absolutePath.FileName();
        }

        public ConverterFolder(ConverterFolder parent, string name)
        {
            Parent = parent;
            Name = name;
        }

        /// <summary>
        /// Only a root stores the user, so a child's User walks up to the root.
        /// </summary>
        public ConverterUser User => _user ?? Parent.User;
        public Converter Converter => User.Converter;

        public string RelativePath
        {
            get
            {
                // A root's relative path is empty, so its direct children get only their name;
                // folder "b" under "a" under the root gives "a/b".
                if (Parent == null)
                    return "";

                return Parent.RelativePath.HasValue() ? Parent.RelativePath + "/" + Name : Name;
            }
        }

        /// <summary>
        /// Children store no absolute path; it is rebuilt from the root's path on every access.
        /// </summary>
        public string AbsolutePath => _absolutePath.HasValue() ? _absolutePath : Parent.AbsolutePath.CombinePath(Name);

        public IEnumerable<ConverterFolder> Folders
        {
            get
            {
                foreach (var folder in Directory.GetDirectories(AbsolutePath))
                    yield return new ConverterFolder(this, folder.FileName());
            }
        }

        public IEnumerable<ConverterFile> Files
        {
            get
            {
                foreach (var file in Directory.GetFiles(AbsolutePath))
                    yield return new ConverterFile(this, file.FileName());
            }
        }

        public IEnumerable<ConverterFile> AllFiles
        {
            get
            {
                foreach (var folder in Folders)
                foreach (var file in folder.AllFiles)
                    yield return file;

                foreach (var file in Files)
                    yield return file;
            }
        }
    }
}
