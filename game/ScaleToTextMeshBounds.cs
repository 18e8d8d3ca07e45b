/*
 * Measures the width of a TextMesh string from font glyph widths, in units of fontCharSize.
 * Rich-text tags are skipped, but a quad tag adds its size value. The total is scaled per axis,
 * offset, and applied either to a GUITextureStretched on this object or to the transform's
 * localScale, in edit mode too.
 */
using UnityEngine;

/// Scale transform localScale due to TextMesh size
[ExecuteInEditMode]
class ScaleToTextMeshBounds : MonoBehaviour
{
	[SerializeField]
	TextMesh textMesh;
	GUITextureStretched gts;
	[SerializeField]
	Vector3 scaleScale = Vector3.one;
	[SerializeField]
	Vector3 scaleAdd = Vector3.zero;
	[SerializeField]
	float fontCharSize = 64;

	void Start() {
		gts = GetComponent<GUITextureStretched>();
	}

	void OnEnable() {
		gts = GetComponent<GUITextureStretched>();
	}

	void Update() {
		if (textMesh == null)
			return;

		// calculate text bounds

		float totalWidth = 0;
		// Set on '<' and cleared on '>', so characters inside a tag are not counted.
		bool insideRicjText = false;
		Font font = textMesh.font;
		for (int i = 0, len = textMesh.text.Length; i < len; i++) {
			var ch = textMesh.text[i];
			CharacterInfo cInfo;
			if (textMesh.richText && ch == '<' && !insideRicjText) {
				insideRicjText = true;
				// The i + 5 check keeps Substring(i + 1, 4) in range. For a quad tag with size=64
				// and fontCharSize 64, the width grows by 1.
				if (i + 5 <= len && textMesh.text.Substring(i + 1, 4) == "quad") {
					int indexStart = textMesh.text.IndexOf("size=", i + 1) + 5;
					int indexEnd = textMesh.text.IndexOf(' ', indexStart);
					string sizeStr = textMesh.text.Substring(indexStart, indexEnd - indexStart);
					Debug.Log("sizeStr = " + sizeStr);
					float sizeFloat = 0;
					if (float.TryParse(sizeStr, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sizeFloat)) {
						totalWidth += sizeFloat / fontCharSize;
					}
				}
			}
			// This is taken before the '>' test below, so the closing bracket itself is also not
			// measured.
			bool accumulating = !insideRicjText;
			if (textMesh.richText && ch == '>' && insideRicjText) {
				insideRicjText = false;
			}
			if (accumulating && font.GetCharacterInfo(ch, out cInfo)) {
				totalWidth += cInfo.width / fontCharSize;
			}
		}

		// For example, a width of 2.5 with scaleScale (1, 0.4, 1) and scaleAdd (0.2, 0, 0) gives
		// (2.7, 1, 2.5).
		Vector3 size = totalWidth * scaleScale + scaleAdd;

		if (gts != null) {
			Vector3 prevSize = gts.visibleSize;
			// Writing only on change avoids calling UpdateSize every frame while the text stays
			// the same.
			if (prevSize != size) {
				gts.visibleSize = size;
				gts.UpdateSize();
			}
		}
		else {
			Vector3 prevSize = transform.localScale;
			if (prevSize != size) {
				transform.localScale = size;
			}
		}
	}
}
