/*
 * Maps two-letter codes to numeric code pages and to RFC 1766 language tags through two fixed
 * switch tables. The tables cover different code sets, and one input can map to values that look
 * unrelated, such as "GR" to 1252 and to "de".
 */
using System;

namespace IXVEVO.Common.Utilities
{
	public class LocalizationMapping
	{
		public static int CpqCodeToCodePage(string twoLetterCompaqCode)
		{
			// Matching is exact and case-sensitive, so lowercase or padded input such as "us" or "
			// US" falls to the default. A null code also reaches the default, because a switch on
			// a null string matches no case.
			switch (twoLetterCompaqCode)
			{
				case "AR":
					return 1256;
				case "BG":
					return 1251;
				case "BR":
					return 1252;
				case "CH":
					return 936;
				case "CS": // Czech
					return 1250;
				case "DK":
					return 1252;
				case "FI":
					return 1252;
				case "FR":
					return 1252;
				case "GK": // Greek
					return 1253;
				case "GR": // Germany
					return 1252;
				case "HR":
					return 1250;
				case "HU":
					return 1250;
				case "ID":
					return 1252;
				case "IL":
					return 1255;
				case "IT":
					return 1252;
				case "JP":
					return 932;
				case "KR":
					return 949;
				case "LA":
					return 1252;
				case "LT":
					return 1257;
				case "LV":
					return 1257;
				case "NL":
					return 1252;
				case "NO":
					return 1252;
				case "PL":
					return 1250;
				case "PT":
					return 1252;
				case "RO":
					return 1250;
				case "RU":
					return 1251;
				case "SE":
					return 1252;
				case "SK":
					return 1250;
				case "SL":
					return 1250;
				case "SP":
					return 1252;
				case "SR":
					return 1250;
				case "TH":
					return 874;
				case "TR":
					return 1254;
				case "TW":
					return 950;
				case "TZ":
					return 950;
				case "UK":
					return 1252;
				case "UR":
					return 1251;
				case "US":
					return 1252;
				default:
					// 0 marks an unknown code, so callers must check for it before using the
					// result as a code page.
					return 0;
			}
		}

		public static string CpqToRfc1766(string twoLetterCompaqCode)
		{
			// Input is trimmed and lowercased, so unlike CpqCodeToCodePage this accepts " Us " as
			// "us". A null code throws NullReferenceException here.
			string lower = twoLetterCompaqCode.Trim().ToLower();
			string rfc1766;
			switch (lower)
			{
				case "ar":
					rfc1766 = "ar";
					break;
				// "b2" maps to the bare "xx" placeholder, without the appended code that the
				// default branch adds.
				case "b2":
					rfc1766 = "xx";
					break;
				case "bg":
					rfc1766 = "bg";
					break;
				case "br":
					rfc1766 = "pt";
					break;
				// Only the Chinese entries carry a region, giving "zh-cn", "zh-tw" and "zh-hk";
				// every other entry returns a language-only tag.
				case "ch":
					rfc1766 = "zh-cn";
					break;
				case "cs":
					rfc1766 = "cs";
					break;
				case "cz":
					rfc1766 = "cs";
					break;
				case "dk":
					rfc1766 = "da";
					break;
				case "ea":
					rfc1766 = "ar";
					break;
				case "eb":
					rfc1766 = "et";
					break;
				case "eg":
					rfc1766 = "el";
					break;
				case "eh":
					rfc1766 = "he";
					break;
				case "ei":
					rfc1766 = "et";
					break;
				case "er":
					rfc1766 = "ru";
					break;
				// Several codes share a target, for example "es" gives "bg" and "ez" gives "cs",
				// so the mapping is not one-to-one and cannot be inverted.
				case "es":
					rfc1766 = "bg";
					break;
				case "et":
					rfc1766 = "tr";
					break;
				case "ez":
					rfc1766 = "cs";
					break;
				case "fi":
					rfc1766 = "fi";
					break;
				case "fr":
					rfc1766 = "fr";
					break;
				case "gk":
					rfc1766 = "el";
					break;
				case "gr":
					rfc1766 = "de";
					break;
				case "hu":
					rfc1766 = "hu";
					break;
				case "hr":
					rfc1766 = "hr";
					break;
				case "id":
					rfc1766 = "in";
					break;
				case "il":
					rfc1766 = "he";
					break;
				case "is":
					rfc1766 = "is";
					break;
				case "it":
					rfc1766 = "it";
					break;
				case "jp":
					rfc1766 = "ja";
					break;
				case "kr":
					rfc1766 = "ko";
					break;
				case "la":
					rfc1766 = "es";
					break;
				case "li":
					rfc1766 = "lt";
					break;
				case "lt":
					rfc1766 = "lt";
					break;
				case "lv":
					rfc1766 = "lv";
					break;
				case "nl":
					rfc1766 = "nl";
					break;
				case "no":
					rfc1766 = "no";
					break;
				case "pl":
					rfc1766 = "pl";
					break;
				case "pt":
					rfc1766 = "pt";
					break;
				case "ro":
					rfc1766 = "ro";
					break;
				case "ru":
					rfc1766 = "ru";
					break;
				case "se":
					rfc1766 = "sv";
					break;
				case "sl":
					rfc1766 = "sl";
					break;
				case "sp":
					rfc1766 = "es";
					break;
				case "sk":
					rfc1766 = "sk";
					break;
				case "sr":
					rfc1766 = "sb";
					break;
				case "th":
					rfc1766 = "th";
					break;
				case "tr":
					rfc1766 = "tr";
					break;
				case "tw":
					rfc1766 = "zh-tw";
					break;
				case "tz":
					rfc1766 = "zh-hk";
					break;
				case "ur":
					rfc1766 = "uk";
					break;
				case "us":
					rfc1766 = "en";
					break;
				case "uk":
					rfc1766 = "en";
					break;
				default:
					// Unknown codes keep their trimmed, lowercased form after "xx:", so " Zz "
					// gives "xx:zz" and callers can tell these apart from real tags.
					rfc1766 = "xx:" + lower;
					break;
			}
			return rfc1766;
		}
	}
}
