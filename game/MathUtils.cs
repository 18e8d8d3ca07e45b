using System.Text;
using UnityEngine;

/// <summary>
/// Easing curves, unclamped interpolation, chances, ranges and the colour of a renderer, a light or a
/// GUIText, shared by the level devices and the UI.
/// </summary>
public static class MathUtils
{
	/// <summary>
	/// Where SetColor puts the colour: the material's colour, its main or emission colour, a light
	/// or a GUIText.
	/// </summary>
	public enum ColorChangeType
	{
		Default,
		MainColor,
		Emissive,
		Light,
		GuiText,
	}

	/// <summary>
	/// Quadratic ease in and out: slow at 0 and 1, 0.5 at 0.5.
	/// </summary>
	public static float Ease2(float t)
	{
		if (t < 0.5f)
		{
			return 2f * t * t;
		}
		float u = 1f - t;
		return 1f - 2f * u * u;
	}

	/// <summary>
	/// Cubic ease in and out: slower at the ends than Ease2, 0.5 at 0.5.
	/// </summary>
	public static float Ease3(float t)
	{
		if (t < 0.5f)
		{
			return 4f * t * t * t;
		}
		float u = 1f - t;
		return 1f - 4f * u * u * u;
	}

	/// <summary>
	/// Half a cosine wave from 0 to 1.
	/// </summary>
	public static float EaseSine(float t)
	{
		return 0.5f - Mathf.Cos(t * Mathf.PI) * 0.5f;
	}

	/// <summary>
	/// Like Lerp, but t outside 0..1 goes past the ends, so springs and bumps can overshoot.
	/// </summary>
	public static float LerpNoClamp(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	public static Vector3 LerpNoClamp(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}

	/// <summary>
	/// True with the given chance in percent: 0 never, 100 always.
	/// </summary>
	public static bool RandomChance(int chance)
	{
		return Random.Range(0, 100) < chance;
	}

	/// <summary>
	/// Whether value lies in the closed range min..max.
	/// </summary>
	public static bool InRange(int value, int min, int max)
	{
		return value >= min && value <= max;
	}

	/// <summary>
	/// Launch velocity of an arc from start to finish whose apex lies parabolaHeightPercent times the
	/// distance above the higher end. Mass and drag are not used.
	/// </summary>
	public static Vector3 GetParabolaVelocity(Vector3 start, Vector3 finish, float mass, float drag, float parabolaHeightPercent)
	{
		Vector3 delta = finish - start;
		Vector3 deltaXZ = delta;
		deltaXZ.y = 0f;
		float minHeight = delta.magnitude * parabolaHeightPercent;
		float heightUp = minHeight;
		float heightDown = minHeight;
		if (start.y < finish.y)
		{
			heightUp += Mathf.Abs(finish.y - start.y);
		}
		else
		{
			heightDown += Mathf.Abs(finish.y - start.y);
		}
		// Rise and fall times from rest over each height: sqrt(2h/g).
		float t1 = Mathf.Sqrt(Mathf.Abs(heightUp * 2f / Physics.gravity.y));
		float t2 = Mathf.Sqrt(Mathf.Abs(heightDown * 2f / Physics.gravity.y));
		float g = Mathf.Abs(Physics.gravity.y);
		float velocityY = (heightUp * 2f + g * t1 * t1) / (t1 * 2f);
		return Vector3.up * velocityY + deltaXZ / (t1 + t2);
	}

	/// <summary>
	/// Puts a space before each capital that follows a lower-case letter or a digit: "BigJump" gives
	/// "Big Jump".
	/// </summary>
	public static string ConvertCamelCase(string text)
	{
		StringBuilder sb = new StringBuilder(text.Length + 8);
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (i > 0 && char.IsUpper(c) && (char.IsLower(text[i - 1]) || char.IsDigit(text[i - 1])))
			{
				sb.Append(' ');
			}
			sb.Append(c);
		}
		return sb.ToString();
	}

	public static void SetColor(GameObject go, Color color)
	{
		SetColor(go, color, ColorChangeType.Default);
	}

	public static void SetColor(GameObject go, Color color, ColorChangeType type)
	{
		switch (type)
		{
		case ColorChangeType.MainColor:
			go.renderer.material.SetColor("_MainColor", color);
			break;
		case ColorChangeType.Emissive:
			go.renderer.material.SetColor("_Emission", color);
			break;
		case ColorChangeType.Light:
			go.light.color = color;
			break;
		case ColorChangeType.GuiText:
			SetColor(go.guiText, color);
			break;
		default:
			go.renderer.material.color = color;
			break;
		}
	}

	public static void SetColor(GUIText text, Color color)
	{
		text.material.color = color;
	}
}
