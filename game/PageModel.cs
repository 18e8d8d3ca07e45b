/*
 * Keeps one page's content object, its two page textures, and two lists of content controllers,
 * one for content to hide and one for content to show; the Add methods create a list on first use,
 * and the To methods copy a list's controllers into a caller's list.
 */
using System.Collections.Generic;
using UnityEngine;

[SerializeField]
public class PageModel
{
	public GameObject content;
	public List<IContentController> hidingContent;
	public List<IContentController> showingContent;

	public Texture leftPageTexture;
	public Texture rightPageTexture;

	public void AddHidingContent(IContentController content)
	{
		AddContent(content, ref hidingContent);
	}

	public void AddShowingContent(IContentController content)
	{
		AddContent(content, ref showingContent);
	}

	/// <summary>
	/// The field is passed by ref so that a null list can be replaced with a new one, which makes
	/// the first add create it.
	/// </summary>
	private void AddContent (IContentController content, ref List<IContentController> list)
	{
		if (list == null)
		{
			list = new List<IContentController>();
		}
		list.Add (content);
	}

	public void AddHidingContentTo(List<IContentController> list)
	{
		AddContent (list, hidingContent);
	}
	
	public void AddShowingContentTo(List<IContentController> list)
	{
		AddContent (list, showingContent);
	}

	private void AddContent(List<IContentController> list, List<IContentController> content)
	{
		// A list that was never added to stays null and so copies nothing; the target list itself
		// must not be null.
		if (content != null)
		{
			foreach (IContentController controller in content)
			{
				list.Add (controller);
			}
		}
	}
}
