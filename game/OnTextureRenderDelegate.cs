/*
 * Internal delegate type for callbacks that receive a grabbed Unity Texture.
 */
using UnityEngine;

internal delegate void OnTextureRenderDelegate(Texture grabbed);
