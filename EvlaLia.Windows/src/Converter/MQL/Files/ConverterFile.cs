/*
 * Represents one file inside a converter folder and derives its relative and absolute paths from
 * the folder chain. For .mq4 and .mq5 files it builds indicator and expert views and forwards
 * status queries, compiling and publishing to them. Other extensions get false, null or empty
 * defaults. A status text and a matching color are computed once and cached until Update clears
 * them.
 */
using EvlaLia.Data.Wrappers.MQL;
using EvlaLia.Windows.Common;
using System.Drawing;

namespace EvlaLia.Windows.Converter.MQL.Files
{
    public class ConverterFile
    {
        public readonly ConverterFolder Folder;
        public readonly string Name;
        public Converter Converter => User.Converter;
        public ConverterUser User => Folder.User;
        /// <summary>
        /// At the folder root, where the folder's relative path has no value, the name alone is
        /// returned; otherwise the parts are joined with a forward slash, e.g. folder "Trend" and
        /// name "a.mq4" give "Trend/a.mq4".
        /// </summary>
        public string RelativePath => !Folder.RelativePath.HasValue() ? Name : Folder.RelativePath + "/" + Name;
        public string AbsolutePath => Folder.AbsolutePath.CombinePath(Name);

        public ConverterFile(ConverterFolder folder, string name)
        {
            Folder = folder;
            Name = name;
        }

        /// <summary>
        /// The extension test ignores case, and a missing extension is treated as empty and falls
        /// to null. Each access constructs a new view, so one expression that reads it several
        /// times creates several objects.
        /// </summary>
        public ConverterFile_MqlIndicator AsMqlIndicator
        {
            get
            {
                switch (AbsolutePath.FileExtention().DefaultValue("").ToLower())
                {
                    case ".mq4":
                    case ".mq5":
                        return new ConverterFile_MqlIndicator(this);
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Accepts exactly the same extensions as AsMqlIndicator, so a file has either both views
        /// or neither.
        /// </summary>
        public ConverterFile_MqlExpert AsMqlExpert
        {
            get
            {
                switch (AbsolutePath.FileExtention().DefaultValue("").ToLower())
                {
                    case ".mq4":
                    case ".mq5":
                        return new ConverterFile_MqlExpert(this);
                    default:
                        return null;
                }
            }
        }

        public virtual string Icon => "Save";

        /// <summary>
        /// Because the same files have both views, this publishes through the indicator view and
        /// then through the expert view.
        /// </summary>
        public virtual void Publish()
        {
            if (AsMqlIndicator != null) AsMqlIndicator.Publish();
            if (AsMqlExpert != null) AsMqlExpert.Publish();
        }
        /// <summary>
        /// Getters check the indicator view first, so whenever views exist the value comes from the
        /// indicator; the expert branch only supplies the false or null fallback.
        /// </summary>
        public virtual bool IsPublished => AsMqlIndicator != null ? AsMqlIndicator.IsPublished : AsMqlExpert != null && AsMqlExpert.IsPublished;
        public virtual bool FailedToCompile => AsMqlIndicator != null ? AsMqlIndicator.FailedToCompile : AsMqlExpert != null && AsMqlExpert.FailedToCompile;
        /// <summary>
        /// The setter writes through every view that exists, while the getter reads only one.
        /// </summary>
        public virtual string ErrorMessage
        {
            get => AsMqlIndicator != null ? AsMqlIndicator.ErrorMessage : AsMqlExpert?.ErrorMessage;
            set
            {
                if (AsMqlIndicator != null) AsMqlIndicator.ErrorMessage = value;
                if (AsMqlExpert != null) AsMqlExpert.ErrorMessage = value;
            }
        }
        public virtual string WaitMessage
        {
            get => AsMqlIndicator != null ? AsMqlIndicator.WaitMessage : AsMqlExpert?.WaitMessage;
            set
            {
                if (AsMqlIndicator != null) AsMqlIndicator.WaitMessage = value;
                if (AsMqlExpert != null) AsMqlExpert.WaitMessage = value;
            }
        }
        public virtual bool IsHidden
        {
            get => AsMqlIndicator != null ? AsMqlIndicator.IsHidden : AsMqlExpert != null && AsMqlExpert.IsHidden;
            set
            {
                if (AsMqlIndicator != null) AsMqlIndicator.IsHidden = value;
                if (AsMqlExpert != null) AsMqlExpert.IsHidden = value;
            }
        }
        /// <summary>
        /// Only one compile runs, through the indicator view when it exists; with no view this
        /// returns false without doing anything.
        /// </summary>
        public virtual bool Compile(int timeout = 10000, bool showWindow = true)
        {
            if (AsMqlIndicator != null) return AsMqlIndicator.Compile(timeout, showWindow);
            if (AsMqlExpert != null) return AsMqlExpert.Compile(timeout, showWindow);
            return false;
        }
        public virtual bool IsCompiled => AsMqlIndicator != null ? AsMqlIndicator.IsCompiled : AsMqlExpert != null && AsMqlExpert.IsCompiled;
        public virtual string CompilationError => AsMqlIndicator != null ? AsMqlIndicator.CompilationError : AsMqlExpert?.CompilationError;

        /// <summary>
        /// Cached status text; null means it has not been computed yet, and Update resets it.
        /// </summary>
        private string _state = null;
        public string State => _state ??= _State;
        /// <summary>
        /// The first match wins, in this order: hidden, error message, wait message, published,
        /// compiled, compile error. A 250-character compile error is shown as its first 100
        /// characters, and with nothing set the text is empty.
        /// </summary>
        private string _State
        {
            get
            {
                if (IsHidden) return "Hidden";
                if (ErrorMessage.HasValue()) return ErrorMessage;
                if (WaitMessage.HasValue()) return WaitMessage;
                if (IsPublished) return "Published";
                if (IsCompiled) return "Compiled";
                if (CompilationError.HasValue()) return CompilationError.Length > 100 ? CompilationError.Substring(0, 100) : CompilationError;
                return "";
            }
        }
        /// <summary>
        /// Call this after the underlying files change; otherwise State and StateColor keep
        /// returning their earlier values.
        /// </summary>
        public void Update()
        {
            _state = null;
            _stateColor = null;
        }

        private Color? _stateColor = null;
        public Color StateColor => _stateColor ??= _StateColor;
        /// <summary>
        /// Follows the same priority order as _State so the color matches the text, e.g. red for
        /// both an error message and a compile error, and white when nothing applies.
        /// </summary>
        private Color _StateColor
        {
            get
            {
                if (IsHidden) return Color.LightGray;
                if (ErrorMessage.HasValue()) return Color.Red;
                if (WaitMessage.HasValue()) return Color.Yellow;
                if (IsPublished) return Color.Green;
                if (IsCompiled) return Color.Blue;
                if (CompilationError.HasValue()) return Color.Red;
                return Color.White;
            }
        }
        /// <summary>
        /// Returns an empty array, not null, for files with no view.
        /// </summary>
        public virtual string[] Unimplemented => AsMqlIndicator != null ? AsMqlIndicator.Unimplemented : AsMqlExpert != null ? AsMqlExpert.Unimplemented : new string[] { };
    }
}
