/*
 * Derives an expert's display state from marker files that share one base path: a converted .cs
 * file, .error, .wait and .hide. Icon and Comment check these files in a fixed priority order, so
 * a converted file outranks all the others.
 */
using EvlaLia;
using System;

namespace EvlaLia.Windows.Converter.MQL
{
	public class MqlExpertManager
	{
		private readonly string SourceFilePath;
		private readonly string ConvertedBaseFilePath;

		public MqlExpertManager(string sourceFilePath, string convertedBaseFilePath)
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
		/// If both .cs and .error exist the result is "Success"; with no marker files at all it is
		/// "Loading".
		/// </summary>
		public string Icon
		{
			get
			{
				if (ConvertedFilePath.FileExists())
					return "Success";
				if (ErrorFilePath.FileExists())
					return "Delete";
				if (WaitFilePath.FileExists())
					return "Calendar";
				return "Loading";
			}
		}

		/// <summary>
		/// Hidden outranks error and wait here, while Icon ignores the .hide file; otherwise the
		/// text of the error or wait file is returned, else a fixed message.
		/// </summary>
		public string Comment
		{
			get
			{
				if (ConvertedFilePath.FileExists())
					return null;
				if (HideFilePath.FileExists())
					return null;
				if (ErrorFilePath.FileExists())
					return ErrorFilePath.ReadAllText();
				if (WaitFilePath.FileExists())
					return WaitFilePath.ReadAllText();
				return "converting... (up to 48 hours)";
			}
		}

		public bool IsHidden => HideFilePath.FileExists();

		public bool IsConverted => ConvertedFilePath.FileExists();

		public void OnClick()
		{
		}
	}
}
