using System;
using System.Text;

internal static class MnemonicHelper
{
	/// <summary>
	/// Removes mnemonic symbols ('&') from the text strings
	/// </summary>
	/// <param name="text">input text</param>
	/// <returns>text with removed '&'</returns>
	public static string RemoveAccelerators(string text) {
		if(text==null) return text;
		int p=text.IndexOf('&');
		if(p<0) return text;
		StringBuilder sb=new StringBuilder(text.Substring(0,p));
		// "&&" gives a single literal '&'. A lone '&', including a trailing one, is dropped. For
		// example, "Save && E&xit" becomes "Save & Exit".
		for(int i=p;i<text.Length;i++)
			if(text[i]=='&') {
				if(i+1<text.Length) {
					if(text[i+1]=='&') {
						sb.Append('&');
						i++;
					}
				}
			} else
				sb.Append(text[i]);
		return sb.ToString();
	}

	/// <summary>
	/// Returns a letter that is the active one
	/// </summary>
	/// <param name="text">input text with '&' symbols</param>
	/// <returns>active letter</returns>
	public static char GetAccelerator(string text) {
		if(text==null) return '\0';
		int p=0;
		// Upper-casing means the result is always upper case. "e&xit" gives 'X'.
		text=text.ToUpper();
		while(true) {
			p=text.IndexOf('&',p);
			if(p < 0) return '\0';
			if(p+1 >= text.Length) return '\0'; // nothing after the ampersand
			// "&&" is an escaped ampersand, not a marker, so the search skips past it. "A&&B&c"
			// gives 'C'.
			if(text[p+1]!='&') break;
			p+=2;
		}
		return text[p+1];
	}
}
