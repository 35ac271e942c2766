namespace NorviTor.Utils
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text.RegularExpressions;

	/// <summary>
	/// The dictionaries are parsed from strings, with ^ separating pairs, = separating key and
	/// value, and | separating alternative values.
	/// </summary>
	public class TranslitConverter
	{
		/// <summary>
		/// When converting back, longer Latin values are matched before shorter ones.
		/// </summary>
		private const string TRANSLIT_DICT =
		  "а=a^б=b^в=v^г=g^д=d^е=e^ё=jo^ж=zh|j^з=z^и=i^й=i'^к=k^" +
			"л=l^м=m^н=n^о=o^п=p^р=r^с=s^т=t^у=u^ф=f^х=x|h^ц=c^" +
			"ч=ch^ш=sh^щ=xh^ь='^ы=y^ъ=`^э=je^ю=ju^я=ja";

		/// <summary>
		/// Maps Latin keyboard keys to the Cyrillic letters on the same keys.
		/// </summary>
		private const string ENCODE_DICT =
			"q=й^w=ц^e=у^r=к^t=е^y=н^u=г^i=ш^o=щ^p=з^[=х^]=ъ^" +
			"a=ф^s=ы^d=в^f=а^g=п^h=р^j=о^k=л^l=д^;=ж^'=э^z=я^" +
			"x=ч^c=с^v=м^b=и^n=т^m=ь^,=б^.=ю";

		/// <summary>
		/// Each list keeps the order of its dictionary string.
		/// </summary>
		private readonly List<DictItem> _translitList;
		private readonly List<DictItem> _encodeList;

		public TranslitConverter()
		{
			// Fragments that do not split into exactly two parts are dropped.
			this._translitList =
				(from row in TRANSLIT_DICT.Split('^') select row.Split('=')).Where(a => (a.Length == 2)).Select(a => new DictItem(a[0], a[1])).ToList();
			this._encodeList =
				(from row in ENCODE_DICT.Split('^') select row.Split('=')).Where(a => (a.Length == 2)).Select(a => new DictItem(a[0], a[1])).ToList();
		}

		public string CyrToTranslit(string value)
		{
			return CyrToLatin(value, this._translitList);
		}

		public string TranslitToCyr(string value)
		{
			return LatinToCyr(value, this._translitList);
		}

		public string DecodeCyr(string value)
		{
			return LatinToCyr(value, this._encodeList);
		}

		public string DecodeLatin(string value)
		{
			return CyrToLatin(value, this._encodeList);
		}


		private string CyrToLatin(string inStr, List<DictItem> list)
		{
			var result = inStr;
			foreach (var item in list)
			{
				// For entries with several values, only the text before | is used.
				var replacement = item.MultiValue ? item.Value.Remove(item.Value.IndexOf('|'), item.Value.Length - item.Value.IndexOf('|')) : item.Value;
				result = result.Replace(item.Key, replacement);
			}
			return result;
		}

		private string LatinToCyr(string inStr, List<DictItem> list)
		{
			var result = inStr;
			// Longer values are replaced before shorter ones, so multi-letter values are replaced
			// before their single letters: sh turns into ш before s and h, zh into ж before z, jo
			// into ё before j. Each option of a value with several (zh|j) counts on its own.
			foreach (var item in list.SelectMany(d => d.Value.Split('|').Select(v => new DictItem(d.Key, v))).OrderByDescending(d => d.Value.Length))
			{
				if (!string.IsNullOrEmpty(item.Value))
					result = result.Replace(item.Value, item.Key);
			}
			return result;
		}

		public static TranslitConverter Create()
		{
			return new TranslitConverter();
		}
	}
}
