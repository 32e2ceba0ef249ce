/*
 * Reveals a UILabel's text a few characters at a time against RealTime, pausing longer after
 * sentence punctuation. NGUI color tags are revealed together with their neighbouring characters,
 * so no half tag is shown. Reset installs new text and clears the cached label, so the next Update
 * rereads the processed text; SetEnd jumps to the full text and IsEnd reports completion.
 */
using UnityEngine;

/// <summary> 
/// RealTimeを使用したタイプライター風のテキスト表示を行うスクリプト。(拡張版)
/// </summary> 
public class TypewriterEffectEx : MonoBehaviour
{
	UILabel mLabel;
	string mText;
	int	mOffset = 0;
	float mNextChar = 0f;

	// 1秒間に出力する文字数。
	public int charsPerSecond = 40;

	/// <summary> 
	/// テキストのリセットを行う関数。
	/// </summary> 
	/// <param name="text">セットするテキスト。</param>
	public void Reset(string text)
	{
		mText = GetComponent<UILabel>().text = text;
		mOffset = 0;
		mNextChar = 0f;
		mLabel = null;
	}

	/// <summary> 
	/// テキスト表示を即時終了させる処理。
	/// </summary> 
	public void SetEnd()
	{
		if (mText == null || mLabel == null) 
		{
			return;
		}

		mOffset = mText.Length;
		mLabel.text = mText;
	}

	/// <summary> 
	/// テキスト表示が終了したかどうかチェックする関数。
	/// </summary> 
	/// <returns> 表示終了かどうか。</returns>
	public bool IsEnd()
	{
		if (mText == null) {
			return true;
		}
		return (mOffset == mText.Length);
	}

	int nextPos( string text, int pos, int offset )
	{
		if (text.Length <= pos + offset) {
			return text.Length;
		}
		char c = text[pos + offset];
		if( c == '[' )
		{
			while( c != ']' )
			{
				offset ++;
				if( text.Length <= pos + offset )
				{
					return text.Length - 1;
				}
				c = text[ pos + offset ];
			}
			offset ++;
		}
		return pos + offset;
		
	}

	void Update ()
	{
		// mLabel が null の時は一回だけ取得を行う。
		if (mLabel == null) {
			mLabel = GetComponent<UILabel>();
			mLabel.symbolStyle = NGUIText.SymbolStyle.None;
			mText = mLabel.processedText;
		}

		// 終了判定でないとき。
		if (mOffset < mText.Length && mNextChar <= RealTime.time)
		{
			charsPerSecond = Mathf.Max (1, charsPerSecond);
			// At 40 characters per second the delay is 0.025 s; after '.', a line break, '!' or
			// '?' it becomes 0.1 s.
			float delay = 1f / charsPerSecond;
			char c = mText[mOffset];

			// 終了判定でないときは一文字ずつ出力文字数を伸ばす。
			if (c == '.' || c == '\n' || c == '!' || c == '?')
			{
				delay *= 4f;
			}
			mNextChar = RealTime.time + delay;

			// 二回行う事で次に文字色タグが始まるか終了するまでを取得して、テキスト全体との差分をとる。
			mOffset = nextPos (mText, mOffset, 0);
			// Example: for "[ff0000]Hi[-]" from offset 0, the first call skips the tag to 8 and
			// the second gives 9, showing "[ff0000]H"; the next step ends at 13, adding "i" and
			// the closing tag.
			mOffset = nextPos (mText, mOffset, 1);

			mLabel.text = mText.Substring(0, mOffset);
		}
	}
}
