/*
 * Page that cannot be flipped and that, after the base applies its grabbed texture, adds its
 * content object to the page model.
 */
using UnityEngine;

class StatsPage : TexturedPage {
	
	public GameObject content;
	
	public override bool CanFlip(bool forward){
		return false;
	}
	
	public override void PrepareForFlip(ref PageModel pageModel, PageSideEnum side) {
		base.PrepareForFlip(ref pageModel, side);
		pageModel.content = content;
	}

}
