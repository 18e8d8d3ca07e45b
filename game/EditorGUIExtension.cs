/*
 * Immediate-mode GUILayout helpers that take the current value and return the edited value, for
 * use during a GUI pass.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public static class EditorGUIExtension
{
   public static GameObject DrawPrefab(GameObject i) {
       return i;
   }

   public static AudioClip DrawSound(AudioClip i) {
       return i;
   }

   /// <summary>
   /// Shows the number as text. Text that does not parse, such as "12a" or an empty field, keeps
   /// the previous value.
   /// </summary>
   public static int DrawIntElement(int value) {
       string stringValue = GUILayout.TextField(value.ToString());

       int intValue;
       if(Int32.TryParse(stringValue,out intValue)) {
           return intValue;
       }else {
           return value;
       }
   }

   public static String DrawStringElement(String value) {
       // A null string is shown as an empty field, so the returned text is whatever the field
       // holds after this pass.
       if(value == null) {
           return GUILayout.TextField(String.Empty);
       }
       return GUILayout.TextField(value);
   }

   public static void DrawDictionary<K, V>(string title, Action addingGuiOverride, IDictionary<K, V> dict, Func<K, K> drawKey, Func<V, V> drawValue, ref K newKey, ref V newValue, Action<K> onRemove) { 
	}

	public static void DrawList<T>(string title, List<T> list, Func<T, T> drawElement) where T : new() { 
	}

	public static bool DrawListWithReorder<T>(string title, List<T> list, Func<T, T> drawElement) {
		bool recalculate = false;
	    return recalculate;
	}


    public static bool DrawListWithReorder<T>(string title, List<T> list, int groupCount, Func<T, T> drawElement) {
		bool recalculate = false;
	    return recalculate;
	}
}
