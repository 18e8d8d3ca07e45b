/*
 * Page that never allows flipping and shows its grabbed texture on both sides of the page model,
 * leaving the model untouched when none is set.
 */
using UnityEngine;

class TexturedPage : PageFlipper {
	
	public Texture grabbed;
	
	public override bool CanFlip(bool forward){
		return false;
	}
	
	public override void PrepareForFlip (ref PageModel pageModel, PageSideEnum side)
	{
		if(grabbed != null) {
			pageModel.leftPageTexture = grabbed;
			pageModel.rightPageTexture = grabbed;
		}
	}
}
