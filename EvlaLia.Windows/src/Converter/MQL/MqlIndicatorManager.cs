/*
 * Reports the conversion state of one indicator source from marker files next to its converted
 * base path. For base Conv/Foo these are Foo.cs, Foo.error, Foo.wait and Foo.hide. Icon and
 * Comment test them in a fixed order, so the first file found decides the result.
 */
#region System
using System;
#endregion
#region Project
using EvlaLia.Misc;
using EvlaLia.Threads;
#endregion
namespace EvlaLia.Windows.Converter.MQL;
public class MqlIndicatorManager
{
    private readonly string SourceFilePath;
    private readonly string ConvertedBaseFilePath;

    public MqlIndicatorManager(string sourceFilePath, string convertedBaseFilePath)
    {
        SourceFilePath = sourceFilePath;
        ConvertedBaseFilePath = convertedBaseFilePath;
    }

    public string ConvertedFilePath => ConvertedBaseFilePath + ".cs";

    private string ErrorFilePath => ConvertedBaseFilePath + ".error";
    private string WaitFilePath => ConvertedBaseFilePath + ".wait";
    private string HideFilePath => ConvertedBaseFilePath + ".hide";

    public string Name => SourceFilePath.FileNameWithoutExtention();

    /// <summary>
    /// Precedence: a converted .cs beats .error, which beats .wait; with none of them present the
    /// source is taken as still converting.
    /// </summary>
    public string Icon
    {
        get
        {
            if (ConvertedFilePath.FileExists())
            {
                return "Success";
            }
            else if (ErrorFilePath.FileExists())
            {
                return "Delete";
            }
            else if (WaitFilePath.FileExists())
            {
                return "Calendar";
            }
            else
            {
                return "Loading";
            }
        }
    }

    /// <summary>
    /// A .hide file suppresses the message only when no .cs exists. The .error and .wait messages
    /// are the text stored in those files.
    /// </summary>
    public string Comment
    {
        get
        {
            if (ConvertedFilePath.FileExists())
            {
                return null;
            }
            else if (HideFilePath.FileExists())
            {
                return null;
            }
            else if (ErrorFilePath.FileExists())
            {
                return ErrorFilePath.ReadAllText(null);
            }
            else if (WaitFilePath.FileExists())
            {
                return WaitFilePath.ReadAllText(null);
            }
            else
            {
                return "converting... (up to 48 hours)";
            }
        }
    }

    public bool IsHidden => HideFilePath.FileExists();
    public bool IsConverted => ConvertedFilePath.FileExists();
}
