// Stand-in for the I2 Localization plug-in's LocalizationManager: terms read from a plain terms file in the streaming assets.
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>Gives the values of the {[NAME]} parameters in translations.</summary>
	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}

	public static class LocalizationManager
	{
		/// <summary>Managers asked, in order, for the value of each {[NAME]} parameter.</summary>
		public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

		private static Dictionary<string, string> mTerms;

		/// <summary>The terms file: one "term=text" line per term.</summary>
		private static string TermsFilePath
		{
			get { return Path.Combine(Application.streamingAssetsPath, "Data", "Localization", "terms.txt"); }
		}

		/// <summary>The text of a term, or null when the term is missing.</summary>
		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string translation = Lookup(Term);
			if (translation != null && applyParameters)
			{
				ApplyLocalizationParams(ref translation);
			}
			return translation;
		}

		/// <summary>
		/// The text of a term with PARAM1 filled in from the argument; other parameters come from the
		/// managers when applyParameters is set.
		/// </summary>
		public static string GetTranslation(string Term, string PARAM1, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string translation = Lookup(Term);
			if (translation != null)
			{
				translation = ReplaceParam(translation, "PARAM1", PARAM1);
				if (applyParameters)
				{
					ApplyLocalizationParams(ref translation);
				}
			}
			return translation;
		}

		/// <summary>The text of a term with PARAM1, PARAM2 and PARAM3 filled in from the arguments.</summary>
		public static string GetTranslation(string Term, string PARAM1, string PARAM2, string PARAM3 = null)
		{
			string translation = Lookup(Term);
			if (translation != null)
			{
				translation = ReplaceParam(translation, "PARAM1", PARAM1);
				translation = ReplaceParam(translation, "PARAM2", PARAM2);
				translation = ReplaceParam(translation, "PARAM3", PARAM3);
			}
			return translation;
		}

		/// <summary>
		/// Replaces each {[NAME]} with the value the first parameter manager gives for NAME. A
		/// parameter no manager knows (null value) stays as it is.
		/// </summary>
		private static void ApplyLocalizationParams(ref string translation)
		{
			if (translation == null)
			{
				return;
			}

			StringBuilder result = new StringBuilder();
			int pos = 0;
			while (pos < translation.Length)
			{
				int start = translation.IndexOf("{[", pos);
				int end = start < 0 ? -1 : translation.IndexOf("]}", start + 2);
				if (end < 0)
				{
					result.Append(translation, pos, translation.Length - pos);
					break;
				}

				result.Append(translation, pos, start - pos);
				string name = translation.Substring(start + 2, end - start - 2);
				string value = null;
				for (int i = 0; i < ParamManagers.Count && value == null; i++)
				{
					value = ParamManagers[i].GetParameterValue(name);
				}
				result.Append(value ?? translation.Substring(start, end + 2 - start));
				pos = end + 2;
			}
			translation = result.ToString();
		}

		/// <summary>
		/// Re-reads the terms (there are no Localize components here to refresh). Without Force the
		/// terms are only read when they have not been read yet.
		/// </summary>
		public static void LocalizeAll(bool Force = false)
		{
			if (Force || mTerms == null)
			{
				LoadTerms();
			}
		}

		private static string Lookup(string term)
		{
			if (string.IsNullOrEmpty(term))
			{
				return null;
			}
			if (mTerms == null)
			{
				LoadTerms();
			}
			string text;
			return mTerms.TryGetValue(term, out text) ? text : null;
		}

		private static string ReplaceParam(string translation, string name, string value)
		{
			return value == null ? translation : translation.Replace("{[" + name + "]}", value);
		}

		private static void LoadTerms()
		{
			Dictionary<string, string> terms = new Dictionary<string, string>();
			string path = TermsFilePath;
			if (File.Exists(path))
			{
				foreach (string line in File.ReadAllLines(path))
				{
					int split = line.IndexOf('=');
					if (split > 0)
					{
						terms[line.Substring(0, split).Trim()] = line.Substring(split + 1);
					}
				}
			}
			else
			{
				Debug.LogWarning("Localization terms file not found: " + path);
			}
			mTerms = terms;
		}
	}
}
