using UnityEngine;
using System;
using System.Collections.Generic;
using System.Text;

public static class StringExtension
{
	/// <summary>
	/// Each pair is followed by ", ", the last one too. An empty dictionary gives only the header.
	/// </summary>
	public static string DumpDictionary<T1, T2>(Dictionary<T1, T2> dict) {
		var sb = new StringBuilder("Dictionary <" + typeof(T1).Name + ", " + typeof(T2).Name + "> = ");
		foreach (var kv in dict)
			sb.AppendFormat("({0}, {1}), ", kv.Key, kv.Value);
		return sb.ToString();
	}

	/// <summary>
	/// remove not allowed identifiers characters and digits in begin
	/// allowable words - _[a-z][A-Z][0-9]
	/// text inside {} wups to _
	/// </summary>
	public static string StripToIdentifier(string text) {
		// E.g. "hello world" gives "HelloWorld", and "{x} name" gives "EText_0_Name".
		StringBuilder sb = new StringBuilder();
		
		int len = text.Length;
		
		bool isEditbox = false;
		int editboxIndex = 0;
		bool wasNotIdentifier = true;
		
		for (int i = 0; i < len; ++i) {
			char b = text[i];
			
			bool isLetter =		b >= 'a' && b <= 'z' || b >= 'A' && b <= 'Z';
			bool isUnderscore =	b == '_';
			bool isDigit =		b >= '0' && b <= '9';
			
			// The next appended character, even a digit or underscore, is uppercased and clears
			// this flag, so "a_b" becomes "A_b".
			if (!isLetter)
				wasNotIdentifier = true;
			
			// replace {} with '_'
			if (b == '{') {
				// digit for '{' begin: EText_
				if (sb.Length > 0)
					sb.Append('_');
				else
					sb.Append("EText_");
				// Each brace group gets its own running number: 0, 1, 2...
				sb.Append(editboxIndex);
				editboxIndex++;
				isEditbox = true;
			}
			
			if (b == '}') {
				sb.Append('_');
				isEditbox = false;
			}
			
			bool append = false;
			
			// Inside braces only the number and the underscores survive.
			if (!isEditbox) {
				bool empty = sb.Length == 0;
				// Leading digits and underscores are dropped until a letter arrives.
				if (empty) {
					// identificator begins only with Latin letter
					if (isLetter)
						append = true;
				}
				else {
					// identificator cannot begin with digit, but can have inside
					if (isLetter || isUnderscore || isDigit)
						append = true;
				}
			}
			
			if (append) {
				// first letter after non-letter character should be upper letter
				if (wasNotIdentifier) {
					sb.Append(Char.ToUpperInvariant(b));
					wasNotIdentifier = false;
				}
				else {
					sb.Append(Char.ToLowerInvariant(b));
				}
			}
		}
		
		return sb.ToString();
	}
}
