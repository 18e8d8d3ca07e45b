/*
 * Wraps a locale string and converts to and from string implicitly. Equals needs an exact,
 * case-sensitive match with a Locale or a string, while == ignores case. LocaleComparer uses ==
 * together with a case-insensitive hash, so keys that differ only in case match.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Locale
{
	private string loc;
	
	public Locale(string str)
	{
		loc = str;
	}
	
	public override string ToString()
	{
		return loc;
	}
	
	public override bool Equals(object obj)
	{
		if ( obj == null ) {
			return false;
		}
		
		if ( !(obj is Locale) && !(obj is string) ) {
			return false;
		}
		
		if ( obj is string ) {
			return this.loc == (obj as string);
		}
		
		Locale l = (obj as Locale);
		return l.loc == this.loc;
	}
	
	public override int GetHashCode()
	{
		return loc.GetHashCode();
	}
	
	public bool Contains(string p)
	{
		return loc.Contains(p);
	}
	
	public static implicit operator string (Locale loc)
	{
		return loc.loc;
	}
	
	public static implicit operator Locale (string str)
	{
		return new Locale(str);
	}
	
	public static bool operator == (Locale l1, Locale l2)
	{
		// Comparing references first covers two nulls and the same instance.
		if ((object)l1 == (object)l2) {
			return true;
		}
		
		if ((object)l1 == null || (object)l2 == null) {
			return false;
		}
		
		int r = String.Compare(l1.loc, l2.loc, StringComparison.OrdinalIgnoreCase );
		return r == 0;
	}
	
	public static bool operator != (Locale l1, Locale l2)
	{
		return !(l1 == l2);
	}
}

class LocaleComparer : IEqualityComparer<Locale>
{
	public bool Equals(Locale x, Locale y)
	{
		return x == y;
	}
	public int GetHashCode(Locale obj)
	{
		// The hash ignores case to agree with ==, so "en-US" and "en-us" hash the same.
		return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.ToString());
	}
}
