/*
 * Word-wraps TextMesh text by font glyph widths. SetText starts a coroutine that shows the raw
 * text, waits for the end of the frame, and measures glyphs, with one 'a' width as the unit.
 * Spaces that would let the next word overrun the line limit become newlines, and a newline is
 * added after break characters under the same test. Rich-text tags count as two 'a' widths. The
 * result replaces the text, and lineSpacing can be tuned to the line count. The helpers below the
 * coroutine handle tag detection, visible length and word merging.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

[RequireComponent(typeof(TextMesh))]
public class TextMeshFormatter : MonoBehaviour
{
	protected TextMesh textMesh;

	/// <summary>
	/// Reading text finds the TextMesh lazily, so it works before any other member has run.
	/// </summary>
	public string text { 
		get {
			FindTextMesh();
			return textMesh.text;
		}
	}

	public bool rowsFixer;
	public int charactersPerLine = 16;
	public int maxValueRows = 8;
	
	[ContextMenu("ReloadText")]
	public void ReloadText() {
		FindTextMesh();

		if (textMesh == null) {
			return;
		}

		SetText(textMesh.text);
	}

	/// <summary>
	/// A line may break right after these characters even when no space follows, for text without
	/// spaces between words.
	/// </summary>
	private static List<char> newlineAllowedAfter = new List<char>(new [] { '-', '。', '，', '！' });
	
	/// <summary>
	/// This runs as a coroutine, so it needs an active object, and the wrapped text appears only
	/// after the frame ends.
	/// </summary>
	public void SetText(string text) {
		StartCoroutine(SetTextCoroutine(text));
	}

	IEnumerator SetTextCoroutine(string text) {
		FindTextMesh();

		if (text == null) {
			textMesh.text = string.Empty;
			yield break;
		}
		
		textMesh.text = text;
		
		// The raw text is assigned and one frame is waited before measuring, so the mesh has shown
		// the text before glyph widths are read.
		yield return new WaitForEndOfFrame();
		
		Font font = textMesh.font;
		
		// If the font has no 'a', 32 units is the fallback width unit.
		float aLength = 32;
		CharacterInfo info;
		
		if (font.GetCharacterInfo('a', out info)) {
			aLength = info.width;
		}
		
		StringBuilder sb = new StringBuilder();
		
		int linecount = 1;
		float linelength = 0;
		// The limit is counted in characters and turned into width by multiplying by aLength. With
		// 16 characters and an 'a' width of 10, a line holds 160 units.
		int maxCurrLineLength = LineLenth(linecount - 1);
		bool insideRich = false;
		bool appendNewlineAfter = false;

		for (int i = 0; i < text.Length; i++) {
			char c = text[i];
			appendNewlineAfter = false;
			if (c == '<') {
				insideRich = true;
				// A whole tag costs two 'a' widths, and its inner characters add nothing.
				linelength += aLength * 2;
			}
			else if (c == '>') {
				insideRich = false;
			}
			else if (c == ' ' || c == '\t') {
				if (!insideRich) {
					float wordLength = NextWordLength(text.Substring(i + 1), font, aLength);
					// For example, with linelength 150, a next word of 30 and a limit of 160, the
					// space itself becomes the newline.
					if (linelength + wordLength > maxCurrLineLength * aLength) {
						c = '\n';
					}
				}
			}
			else if (newlineAllowedAfter.Contains(c)) {
				if (!insideRich) {
					float wordLength = NextWordLength(text.Substring(i + 1), font, aLength);
					if (linelength + wordLength > maxCurrLineLength * aLength) {
						// The break character stays on the current line and the newline is
						// appended after it.
						appendNewlineAfter = true;
					}
				}
			}
			else if (!insideRich) {
				// Each visible glyph adds one unit as spacing on top of its width. Spaces and tabs
				// add no length.
				linelength++;
				
				if (font.GetCharacterInfo(c, out info)) {
					linelength += info.width;
				}
				else {
					Debug.LogWarning("char '" + c + "' not found in font!");
					linelength += aLength;
				}
			}
			
			sb.Append(c);
			
			if (appendNewlineAfter) {
				sb.Append('\n');
			}
			
			// Newlines already in the input also start a new line and reset the width count.
			if (c == '\n' || appendNewlineAfter) {
				linecount++;
				linelength = 0;
				maxCurrLineLength = LineLenth(linecount - 1);
			}
		}
		
		textMesh.text = sb.ToString();
		
		if (rowsFixer) {
			// For example, 8 rows over 4 lines gives spacing 2, and over 10 lines it clamps to 1.
			float newLineSpacing = Mathf.Clamp((float)maxValueRows / (float)linecount, 1f, 2f);
			textMesh.lineSpacing = newLineSpacing;
		}
	}
	
	/// <summary>
	/// Sums the widths from the start of str up to the next space, tab or newline outside a tag,
	/// which is not counted. Stopping at a break character counts that character.
	/// </summary>
	private float NextWordLength(string str, Font font, float aLength) {		
		CharacterInfo info;
		float len = 0;
		bool insideRich = false;
		for (int i = 0; i < str.Length; i++) {
			char c = str[i];
			if (c == '<') {
				insideRich = true;
				len += aLength * 2;
			}
			else if (c == '>') {
				insideRich = false;
			}
			else if ((c == ' ' || c == '\t' || c == '\n') && !insideRich) {
				break;
			}
			
			if (!insideRich) {
				if (font.GetCharacterInfo(c, out info)) {
					len += info.width;
				}
				else {
					len += aLength;
				}
			}
			
			if (newlineAllowedAfter.Contains(c)) {
				break;
			}
		}
		
		return len;
	}
	
	/// <summary>
	/// Subclasses can give each line its own character limit. The line number starts at 0.
	/// </summary>
	protected virtual int LineLenth(int lineNumber) {
		return charactersPerLine;
	}
	
	protected void FindTextMesh() {
		if (textMesh == null)
			textMesh = GetComponent<TextMesh>();
	}
	
	/// <summary>
	/// Returns true as soon as the text contains any one of the quad or material tag openings.
	/// </summary>
	protected bool CheckRichText( string checkedText )
	{
		string[] separator = {"<quad", "<material", "</material"};
		bool result = false;
		foreach ( string key in separator )
		{
			result = checkedText.Contains( key );
			if ( result )
			{
				break;
			}
		}
		
		return result;
	}

	/// <summary>
	/// Counts only characters outside angle brackets, so "a&lt;b&gt;c" gives 2.
	/// </summary>
	protected int LengthOutRich( string text )
	{
		char[] tmpString = text.ToCharArray();
		char symbol1 = '<';
		char symbol2 = '>';
		int result = 0;
		bool readSymbol = true;
		for ( int i = 0; i < tmpString.Length; i ++ )
		{
			if ( tmpString[i]== symbol1 )
			{
				readSymbol = false;
			}
			if ( readSymbol )
			{
				result ++;
			}
			if( tmpString[i] == symbol2 )
			{
				readSymbol = true;
			}
		}
		
		return result;	
	}

	/// <summary>
	/// Joins each word that holds a rich-text tag with the word after it, and shortens the array by
	/// one per join. For example, x, &lt;quad, y, z becomes x, &lt;quad y, z.
	/// </summary>
	protected string[] RichFixed( string[] words )
	{
		string[] newWords = new string[words.Length]; 
		int wipeWord = 0;
		for ( int i = 0; i < words.Length; i ++ )
		{
			if ( i + wipeWord < words.Length )
			{
				if (CheckRichText( words [i + wipeWord] ))
				{
					if ( i + wipeWord + 1 < words.Length )
					{
						newWords[i] = words [i + wipeWord] + " " + words [i + wipeWord + 1];
						wipeWord ++;
					} 
					else 
					{
						newWords[i] = words [i + wipeWord];
					}
				}
				else if ( i + wipeWord < words.Length ) 
				{
					newWords [i] = words [i + wipeWord];	
				}
			}
		}
		int resultLength = Mathf.Clamp( words.Length - wipeWord, 0, words.Length);
		string[] result = new string[resultLength];
		for ( int i = 0; i < result.Length; i ++ )
		{
			result[i] = newWords[i]; 
		}
		
		return result;
	}
}
