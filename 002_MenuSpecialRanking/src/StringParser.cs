/*
 * Reads parameter strings made of bracketed key:value pairs such as [diverType:attack][rate:100]
 * and converts the values into numbers, flags and game enums. Parse with a tag pulls out one
 * value, the one-argument Parse fills a dictionary by repeatedly cutting off the leading pair with
 * the private Parse, and ParseOfListValue reads a list of entries whose fields are separated by
 * '|'. The String2 methods match against the constants above with their exact spelling and case.
 */
using System.Collections.Generic;

public class StringParser
{
	public const string DIVER_TYPE = "diverType";
	public const string DIVER_COLOR = "diverColor";
	public const string GEM_COLOR = "gemColor";
	public const string STATUS_TYPE = "statusType";
	public const string RATE = "rate";
	public const string NUM = "num";
	public const string FLAG = "flag";
	public const string ATTACK = "attack";
	public const string BALANCE = "balance";
	public const string HEAL = "heal";
	public const string GUARD = "guard";
	public const string WHITE = "white";
	public const string RED = "red";
	public const string GREEN = "green";
	public const string BLUE = "blue";
	public const string PURPLE = "pulple";
	public const string LIFE = "life";
	public const string SELF = "self";
	public const string ALL = "all";

	public const string TRUE = "true";
	public const string FALSE = "false";

	//str = [diverType:attack][rate:100]
	public static string Parse(string param_str, string tag)
	{
		//代入対象の文字列
		string target;

		// For tag "rate" this searches for "[rate:"; the leading bracket keeps a tag from matching
		// the end of a longer key, and only the first occurrence is used.
		string[] sts = new string[] { "[", tag, ":" };
		target = string.Concat(sts);

		//検索文字列「[material:」が代入対象文字列に含まれているか
		if (param_str.Contains(target))
		{
			//対象文字列分までのインデックスを取得
			int startIndex = param_str.IndexOf(target) + target.Length;
			
			//startIndex - 1 までをカットする
			string result = param_str.Remove(0, startIndex);
			
			//次に来る閉じかっこまでのインデックスを取得
			int endIndex = result.IndexOf("]");
			
			//「]」以降の文字列を削除
			result = result.Remove(endIndex);
			
			// Example: from "[diverType:attack][rate:100]" with tag "rate", the text after
			// "[rate:" is "100]" and cutting at the first ']' leaves "100".
			return result;
		}

		// A missing tag gives null, not an empty string.
		return null;
	}

	public static Dictionary<string, string> Parse(string str)
	{
		Dictionary<string, string> dic = new Dictionary<string,string>();
		
		while (true) {
			if (string.IsNullOrEmpty(str))
				break;

			string key;
			string value;
			str = StringParser.Parse(out key, out value, str);
			// A repeated key keeps its last value.
			dic[key] = value;
		}
		
		return dic;
	}

	public static List<Dictionary<string, string>> ParseOfListValue(string str)
	{
		List<Dictionary<string, string>> ret = new List<Dictionary<string,string>>();
		
		// "0" is treated like an empty value and gives an empty list.
		if (string.IsNullOrEmpty(str) || str == "0")
			return ret;
			
		str = str.Remove(0, 1);
		if (str.Length <= 0)
			return ret;
		
		str = str.Remove(str.Length - 1, 1);
		// Example: "[a:1|b:2][c:3]" loses its outer brackets, becomes "a:1|b:2][c:3" and splits
		// into two entries, giving {a:1, b:2} and {c:3}.
		string[] strs = str.Split((new string[] {"]["}), System.StringSplitOptions.RemoveEmptyEntries);
		
		for (int i = 0; i < strs.Length; ++i) {
			Dictionary<string, string> dic = new Dictionary<string,string>();
			string[] ss = strs[i].Split(new char[] {'|'});
			
			for (int j = 0; j < ss.Length; ++j) {
				string[] sb = ss[j].Split(new char[] {':'});
				// A field without ':' is dropped, and with more than one ':' only the text between
				// the first and second is kept as the value.
				if( sb.Length > 1 ) {
					dic[sb[0]] = sb[1];
				}
			}
			ret.Add(dic);
		}
		
		return ret;
	}

	public static float String2Float(string str)
	{
		float result = 0.0f;
		// Parsed with the invariant culture and thousands separators allowed, so "1,234.5" gives
		// 1234.5 whatever the device locale; text that does not parse gives 0.
		float.TryParse(str, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out result);
		
		return result;
	}

	public static int String2Int(string str)
	{
		int result = 0;
		// Uses the current culture's default integer rules; null or text that does not parse gives
		// 0.
		int.TryParse(str, out result);

		return result;
	}

	public static ELEMENT String2Element(string str, ELEMENT elem)
	{
		switch (str)
		{
		case WHITE:		return ELEMENT.WHITE;
		case BLUE:		return ELEMENT.BLUE;
		case RED:		return ELEMENT.RED;
		case GREEN:		return ELEMENT.GREEN;
		case PURPLE:	return ELEMENT.PURPLE;
		case LIFE:		return ELEMENT.LIFE;
		// "self" and any unknown text both return the element passed in.
		case SELF:		return elem;
		case ALL:		return ELEMENT.ANY;
		default:		return elem;	//ここには来ない筈
		}
	}

	public static DiverObject.DIVER_TYPE String2DiverType(string str, DiverObject.DIVER_TYPE type)
	{
		switch (str)
		{
		case ATTACK:	return DiverObject.DIVER_TYPE.ATTACK;
		case BALANCE:	return DiverObject.DIVER_TYPE.BALANCE;
		case HEAL:		return DiverObject.DIVER_TYPE.HEAL;
		case GUARD:		return DiverObject.DIVER_TYPE.GUARD;
		case SELF:		return type;
		default:		return type;
		}
	}

	public static DiverObject.STATUS_TYPE String2StatusType(string str)
	{
		switch (str)
		{
		case ATTACK:	return DiverObject.STATUS_TYPE.ATTACK;
		case HEAL:		return DiverObject.STATUS_TYPE.HEAL;
		case LIFE:		return DiverObject.STATUS_TYPE.LIFE;
		default:		return DiverObject.STATUS_TYPE.NONE;
		}
	}

	public static bool String2Flag(string str)
	{
		switch (str)
		{
		// Only the exact lowercase "true" gives true.
		case TRUE:		return true;
		case FALSE:		return false;
		default:		return false;	//ここには来ない筈
		}
	}

	private static string Parse(out string key, out string value, string str)
	{
		// Expects str to start with '[' and its first ':' to come before its first ']'. Example:
		// "[a:1][b:2]" gives index0 0, index1 2, index2 4, so key "a", value "1", and "[b:2]" is
		// returned for the next pass.
		int index0 = str.IndexOf('[');
		int index1 = str.IndexOf(':');
		int index2 = str.IndexOf(']');
		key = str.Substring(index0 + 1, index1 - 1);
		value = str.Substring(index1 + 1, index2 - index1 - 1);
		
		return str.Substring(index2 + 1);
	}
}
