/*
 * Turns page GameObjects into a static texture: RenderWith moves the given pages onto the
 * MenuBookRenderTexture layer, activates them, renders the child camera into its RenderTexture and
 * copies the result into a new Texture2D. The camera and its target texture are looked up in
 * Awake, and both SetRenderTextureQuality and CreateNewTexture repeat that lookup if the texture
 * is still missing. UpdateBackgroundTexture separately puts a texture on the cover through a fresh
 * material. SetAspect keeps the camera and an optional CameraAspect component on it in step.
 */
using UnityEngine;

public class BookTextureRenderer : MonoBehaviour {

	public Renderer coverRenderer;
	[SerializeField]
	private Shader usedShader;
	
	private Camera renderCamera;
	private RenderTexture renderTexture;

	private void Awake(){
		Init();
	}

	private void Init(){
		renderCamera = GetComponentInChildren<Camera>();
		renderTexture = renderCamera.targetTexture;
	}

	public void UpdateBackgroundTexture(Texture texture){
		if(texture == null) return;

		// Each call builds a new material and replaces the cover renderer's whole material array
		// with just this one.
		Material cover = new Material(usedShader);
		cover.mainTexture = texture;
		coverRenderer.materials = new[] {cover};
	}
	
	public Texture RenderWith(params GameObject[] content){
		SetContent(content);
		return RenderToTexture();
	}
	
	private void SetContent(GameObject[] content){
		foreach(GameObject page in content){
			SetParamsForRenderingToTexture(page);
		}
	}

	private void SetParamsForRenderingToTexture(GameObject page){
		if(page == null) return;
		
		page.SetLayerRecursively("MenuBookRenderTexture");
		page.SetActive(true);
	}
	
	private Texture RenderToTexture(){
		renderCamera.targetTexture = renderTexture;

		// render to texture
		RenderTexture.active = renderTexture;
		renderCamera.Render();
		
		RenderTexture.active = renderCamera.targetTexture;
	
		Texture2D outputTexture = CreateNewTexture();

		// Read pixels from active render target
		outputTexture.ReadPixels(new Rect(0 , 0 , outputTexture.width , outputTexture.height), 0 , 0 , false);
		// Apply uploads the pixels just read from the active render texture to the GPU; the
		// returned Texture2D is a new object on every call.
		outputTexture.Apply();
			
		renderTexture.DiscardContents();
		
		return outputTexture;
	}
	
	private Texture2D CreateNewTexture(){
		if(renderTexture == null) Init();
			
		return new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false) {
			name = "Rendered at " + System.DateTime.Now.ToLongTimeString()
		};
	}

	internal void SetAspect(float aspect) {
		if(renderCamera.aspect != aspect){
			renderCamera.aspect = aspect;
		}
		
		var cameraAspect = renderCamera.GetComponent<CameraAspect>();
		if(cameraAspect != null){
			cameraAspect.aspect = aspect;
		}
	}

	internal void SetRenderTextureQuality(int renderTextureQuality) {
		if(renderTexture == null) Init();
		
		// Quality is a power-of-two exponent with a 2:1 width, so 9 gives height 1 << 9 = 512 and
		// width 1024, with a 16-bit depth buffer and the previous texture's format.
		int height = 1 << renderTextureQuality;
		int width = height * 2;
		
		RenderTexture newTexture = new RenderTexture(width, height, 16, renderTexture.format);
		newTexture.name = "RenderTexture " + width + "x" + height;
		renderTexture = null;
		
		renderTexture = newTexture;
		renderCamera.targetTexture = renderTexture;
	}

}
