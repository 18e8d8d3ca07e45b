/*
 * Captures what a set of cameras sees into a new Texture2D. Each camera is copied and rendered
 * once into a temporary 1024x512 render texture, on top of a given background texture. The result
 * is passed to a callback, and the copies are destroyed later.
 */
using UnityEngine;
using System.Collections.Generic;

// dont destoy components with this class!
[RequireComponent(typeof(Camera))]
class ScreenToTexture : MonoBehaviour
{
	Rect areaRect;
	Texture2D originalTexture;
	Camera[] camerasCopies;
	
	/// <summary>
	/// Blitting originalTexure first makes it the background. Each copy then renders into the
	/// areaRect viewport on top, in the order the cameras are given.
	/// </summary>
	public static void Grab(OnTextureRenderDelegate onTextureReady, Rect areaRect, Texture2D originalTexure, params Camera[] cameras) {
		const int textureWidth = 1024;
		const int textureHeight = 512;

		RenderTexture resultTexture = new RenderTexture(textureWidth, textureHeight, 24, RenderTextureFormat.ARGB32);
		
		SetName(resultTexture);
		
		Graphics.Blit(originalTexure, resultTexture);
		
		GameObject go = new GameObject("ScreenToTextureGrabber");
		// ReadPixels below reads from the active render texture, so this has to be set before the
		// read and cleared after it.
		RenderTexture.active = resultTexture;
		
		List<Camera> copiedCameras = new List<Camera>();
		foreach (var camera in cameras) {
			if (camera == null) {
				Debug.LogWarning("One of cameras is null on " + "ScreenToTextureGrabber");
				continue;
			}
			GameObject cameraCopy = new GameObject(camera.gameObject.name, new [] {typeof(Camera)});
			cameraCopy.transform.parent = go.transform;
			cameraCopy.transform.position = camera.transform.position;
			cameraCopy.transform.rotation = camera.transform.rotation;
			
			Camera newCamera = cameraCopy.GetComponent<Camera>();
			newCamera.CopyFrom(camera);
			
			// The copy is disabled so it does not render on its own each frame. It draws once,
			// through the explicit Render call.
			newCamera.enabled = false;
			newCamera.targetTexture = resultTexture;
			newCamera.rect = areaRect;
			Debug.Log("Area rect: " + areaRect.ToStringExact());
			newCamera.Render();
			
			copiedCameras.Add(newCamera);
		}
		
		Texture2D texture = new Texture2D(resultTexture.width, resultTexture.height, TextureFormat.ARGB32, false);
		texture.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0);
		texture.Apply();
		
		RenderTexture.active = null;
		
		// Camera targets are cleared before the render texture is released, so no copy still
		// points at it when it is destroyed.
		foreach (var camera in copiedCameras) {
			camera.targetTexture = null;
		}
		
		resultTexture.Release();
		Object.Destroy(resultTexture);
		
		// The texture is new and is handed to the callback.
		onTextureReady(texture);
		
		// The parent object and its camera copies are destroyed one second later rather than right
		// away.
		Object.Destroy(go, 1);
	}
	
	private static void SetName(Texture result) {
		result.name = "Grabbed at " + System.DateTime.Now.ToLongTimeString();
	}

	static int I(float value) {
		return Mathf.RoundToInt(value);
	}
}
